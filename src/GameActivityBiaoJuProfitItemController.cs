using System;
using UnityEngine;

/// <summary>
/// One level reward of the escort agency: the level it needs, its gold, and its get button or taken mark.
/// </summary>
public class GameActivityBiaoJuProfitItemController : UIControllerBase
{
    public class ProfitItemData
    {
        public int Index;
        public int NeedLevel;
        public uint GoldMoneyNum;
    }

    [AutoBind] public UILabel NeedLevelLabel;
    [AutoBind] public UILabel GoldMoneyNumLabel;
    [AutoBind] public UIButton GetButton;
    [AutoBind] public GameObject GotSprite;

    public ProfitItemData ProfitData { get; private set; }
    public bool isGotReward { get; private set; }

    public event Action<GameActivityBiaoJuProfitItemController> EventOnGetButtonClick;

    private void Awake()
    {
        UIEventListener.Get(GetButton.gameObject).onClick += go => EventOnGetButtonClick?.Invoke(this);
    }

    public override void ClearContext()
    {
        EventOnGetButtonClick = null;
    }

    public void SetProfit(int index, int needLevel, uint goldMoneyNum, bool got, bool reachable)
    {
        ProfitData = new ProfitItemData { Index = index, NeedLevel = needLevel, GoldMoneyNum = goldMoneyNum };
        NeedLevelLabel.text = needLevel.ToString();
        GoldMoneyNumLabel.text = goldMoneyNum.ToString();
        SetRewardGetState(got ? 1 : 0);
        GetButton.isEnabled = reachable;
    }

    /// <summary>
    /// State 1 is taken: the get button gives way to the taken mark.
    /// </summary>
    public void SetRewardGetState(int state)
    {
        isGotReward = state == 1;
        GetButton.gameObject.SetActive(!isGotReward);
        GotSprite.SetActive(isGotReward);
    }
}
