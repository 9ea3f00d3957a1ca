using System;
using System.Collections.Generic;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.Protocol;
using UnityEngine;

/// <summary>
/// One gift box of a recharge activity: the amount to reach, the progress towards it, the box's
/// items and the get button (or the taken mark). The get button reports the amount.
/// </summary>
public class AccumulatedRechargeRewardItemUIController : UIControllerBase
{
    [AutoBind] public UILabel AchieveNumLabel;
    [AutoBind] public UILabel ProgressLabel;
    [AutoBind] public UIButton GetButton;
    [AutoBind] public GameObject TakenSprite;
    [AutoBind] public CommonDropItemUIController RewardItemTemplate;

    public event Action<int> EventOnRewardItemButtonClick;
    public event Action<CommonDropItemUIController> EventOnRewardItemSpriteClick;

    private int _achieveNum;
    private List<CommonDropItemUIController> _items = new List<CommonDropItemUIController>();

    private void Awake()
    {
        UIEventListener.Get(GetButton.gameObject).onClick += go => EventOnRewardItemButtonClick?.Invoke(_achieveNum);
    }

    public override void ClearContext()
    {
        EventOnRewardItemButtonClick = null;
        EventOnRewardItemSpriteClick = null;
    }

    public void SetShortTermRechargeRewardItem(ShortTermRechargeActiveInfoAck.GiftBoxInfo info, Dictionary<string, SpriteInfo> sprites)
    {
        SetRewardItem(info.AchieveNum, info.BoxContent, sprites);
    }

    /// <summary>
    /// The other recharge and consume panels show their boxes through this row too.
    /// </summary>
    public void SetRewardItem(int achieveNum, List<ProDropItemInfo> content, Dictionary<string, SpriteInfo> sprites)
    {
        _achieveNum = achieveNum;
        AchieveNumLabel.text = achieveNum.ToString();
        int old = _items.Count;
        UIViewHelper.ShowDropItems(RewardItemTemplate, _items, content, sprites);
        for (int i = old; i < _items.Count; i++)
        {
            _items[i].EventOnDropItemClick += item => EventOnRewardItemSpriteClick?.Invoke(item);
        }
    }

    /// <summary>
    /// The button is clickable only while the box can be taken; a taken box shows its mark instead.
    /// </summary>
    public void SetGetButtonState(int state)
    {
        GetButton.gameObject.SetActive(state != RechargeActivityStatus.GiftBox_TAKEN);
        GetButton.isEnabled = state == RechargeActivityStatus.GiftBox_TAKE_ABLE;
        TakenSprite.SetActive(state == RechargeActivityStatus.GiftBox_TAKEN);
    }

    public void SetRechargeProgress(int total)
    {
        ProgressLabel.text = Math.Min(total, _achieveNum) + "/" + _achieveNum;
    }
}
