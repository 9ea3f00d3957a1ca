/*
 * Drives the gold-for-money panel: the owner fills the start values, listens for the confirm
 * event, and after a purchase plays one of two result effects. Only confirm is reported outward;
 * close hides the panel locally, and the panel starts hidden.
 */
using System;
using UnityEngine;

/// <summary>
/// The main screen's gold-for-money panel: uses left today, its gold cost and the money it gives;
/// after a purchase, the normal or the critical (multiplied) result.
/// </summary>
public class GameMoneySupplementUIController : UIControllerBase
{
    [AutoBind]
    public GameObject ZhaoCaiJinBaoRoot;
    [AutoBind("ZhaoCaiJinBaoRoot/RemainTimesLabel")]
    public UILabel RemainTimesLabel;
    [AutoBind("ZhaoCaiJinBaoRoot/CostLabel")]
    public UILabel CostLabel;
    [AutoBind("ZhaoCaiJinBaoRoot/GameMoneyGetLabel")]
    public UILabel GameMoneyGetLabel;
    [AutoBind("ZhaoCaiJinBaoRoot/ButtonZhaoCaiJinBaoConfirm")]
    public UIButton ButtonZhaoCaiJinBaoConfirm;
    [AutoBind("ZhaoCaiJinBaoRoot/ButtonZhaoCaiJinBaoClose")]
    public UIButton ButtonZhaoCaiJinBaoClose;
    [AutoBind("ZhaoCaiJinBaoRoot/EffectNormal")]
    public PlayTweenEffect EffectNormal;
    [AutoBind("ZhaoCaiJinBaoRoot/EffectNormal/EffectNormalLabel")]
    public UILabel EffectNormalLabel;
    [AutoBind("ZhaoCaiJinBaoRoot/EffectSuper")]
    public PlayTweenEffect EffectSuper;
    [AutoBind("ZhaoCaiJinBaoRoot/EffectSuper/EffectSuperLabel")]
    public UILabel EffectSuperLabel;

    public event Action EventOnButtonZhaoCaiJinBaoConfirmClick;

    void Awake()
    {
        UIEventListener.Get(ButtonZhaoCaiJinBaoConfirm.gameObject).onClick += OnConfirmClick;
        UIEventListener.Get(ButtonZhaoCaiJinBaoClose.gameObject).onClick += OnCloseClick;
        ZhaoCaiJinBaoRoot.SetActive(false);
    }

    /// <summary>
    /// Only the confirm event has outside subscribers, so it is the only one cleared.
    /// </summary>
    public override void ClearContext()
    {
        EventOnButtonZhaoCaiJinBaoConfirmClick = null;
    }

    /// <summary>
    /// Opens the panel and resets both result effects, so the result of an earlier purchase isn't
    /// left on show when it reopens.
    /// </summary>
    public void SetActiveShowAni()
    {
        ZhaoCaiJinBaoRoot.SetActive(true);
        EffectNormal.Reset();
        EffectSuper.Reset();
    }

    public void UpdateForStartInfo(int remainTimes, int cost, int gameMoneyGet)
    {
        RemainTimesLabel.text = remainTimes.ToString();
        CostLabel.text = cost.ToString();
        GameMoneyGetLabel.text = gameMoneyGet.ToString();
    }

    /// <summary>
    /// The label shows the amount with a plus sign, e.g. 1500 becomes "+1500", and then the effect
    /// is replayed.
    /// </summary>
    public void ShowEffectNormal(int gameMoneyGet)
    {
        EffectNormalLabel.text = "+" + gameMoneyGet;
        EffectNormal.RePlay();
    }

    /// <summary>A critical purchase shows its multiplier and the money got, e.g. "x3 +3000".</summary>
    public void ShowEffectSuper(int criticalTimes, int gameMoneyGet)
    {
        EffectSuperLabel.text = string.Format("x{0} +{1}", criticalTimes, gameMoneyGet);
        EffectSuper.RePlay();
    }

    /// <summary>
    /// The purchase itself is left to the event's subscriber; if none is attached, the click does
    /// nothing.
    /// </summary>
    private void OnConfirmClick(GameObject go)
    {
        if (EventOnButtonZhaoCaiJinBaoConfirmClick != null)
        {
            EventOnButtonZhaoCaiJinBaoConfirmClick();
        }
    }

    /// <summary>
    /// Hides the panel without telling the owner, which gets no close event.
    /// </summary>
    private void OnCloseClick(GameObject go)
    {
        ZhaoCaiJinBaoRoot.SetActive(false);
    }
}
