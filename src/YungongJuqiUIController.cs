/*
 * Drives the YungongJuqi screen: it fills five action slots from config, shows labels, progress
 * bars, dialogs and a state panel, and plays tween and coroutine animations. Clicks and animation
 * ends leave through C# events, so subscribers decide what happens next. A Zhenqi gain goes
 * through ShowZhenqiAddAnimation, which counts the slot bar up and raises
 * EventOnZhenqiSlotIncreaseAnimationFinished. An overflow goes through ShowSlotOverflowAnimation,
 * whose collect tween starts the total counter and ends with EventOnZhenqiCollectCutInFinished.
 * SetSlotZhenqiValue and SetTotalZhenqiValue set the baselines these counters start from, and each
 * counter start cancels whatever coroutine was running.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Quaterex.ProjectM;
using Quaterex.ProjectM.Protocol;
using ProtoBuf;

public class YungongJuqiUIController : UIControllerBase
{
    /// <summary>
    /// Slot bar position in Zhenqi units, not a fraction; SetSlotZhenqiValue sets it and
    /// IncreaseSlotProgressBar advances it, dividing by _slotMaxValue for the bar.
    /// </summary>
    private float _slotCurrentValue;
    /// <summary>
    /// Slot counter target in Zhenqi units; ShowZhenqiAddAnimation computes it as a fraction times
    /// _slotMaxValue.
    /// </summary>
    private float _slotDstValue;
    private float _slotMaxValue;
    /// <summary>
    /// Per-frame increment, one sixtieth of the gap between current and target, so the bar takes
    /// about 60 frames.
    /// </summary>
    private float _slotStepValue;

    /// <summary>
    /// Total the counter is heading for; SetTotalZhenqiValue and ShowSlotOverflowAnimation set it.
    /// </summary>
    private int _totalZhenqiValue;
    /// <summary>
    /// Total currently shown in TotalZhenqiValueLabel while IncreaseTotalZhenqi counts up towards
    /// _totalZhenqiValue.
    /// </summary>
    private int _currentTotalZhenqiValue;
    /// <summary>
    /// One sixtieth of the total gap; IncreaseTotalZhenqi never adds less than 1 per frame.
    /// </summary>
    private float _totalZhenqiIncreaseStepValue;
    
    [AutoBind]
    public UIButton MainUIButton;

    [AutoBind]
    public UIButton ReturnButton;

    [AutoBind]
    public UIButton InfoButton;

    [AutoBind("YungongJuqiInfoRoot/YungongJuqiInfoUICloseButton")]
    public UIButton YungongJuqiInfoUICloseButton;

    [AutoBind]
    public GameObject YungongJuqiInfoRoot;

    [AutoBind]
    public UILabel MoneyValueLabel;

    [AutoBind]
    public UILabel TotalZhenqiValueLabel;

    [AutoBind]
    public UILabel RefreshCostLabel;

    [AutoBind]
    public UIProgressBar YungongJuqiProgressBar;

    [AutoBind]
    public UILabel YungongJuqiActionCountLabel;

    [AutoBind]
    public UIButton ActionCountAddButton;

    [AutoBind]
    public UIButton ContentRefreshButton;

    [AutoBind]
    public GameObject TipsContentRefreshUI;

    [AutoBind("TipsContentRefreshUI/ContentRefreshConfirmButton")]
    public UIButton ContentRefreshConfirmButton;

    [AutoBind("TipsContentRefreshUI/ContentRefreshCancelButton")]
    public UIButton ContentRefreshCancelButton;

    [AutoBind("TipsContentRefreshUI/ContentRefreshCostLabel")]
    public UILabel ContentRefreshCostLabel;

    [AutoBind("TipsContentRefreshUI/TodayRefreshCountLabel")]
    public UILabel TodayRefreshCountLabel;

    [AutoBind]
    public UIProgressBar ZhenqiSlotProgressBar;
    
    [AutoBind]
    public UILabel ZhenqiSlotValueLabel;

    [AutoBind]
    public GameObject StateInfoRoot;

    [AutoBind("StateInfoRoot/StateNameLabel")]
    public UILabel StateNameLabel;

    [AutoBind("StateInfoRoot/StateInfoLabel")]
    public UILabel StateInfoLabel;

    [AutoBind("StateInfoRoot/StateRemainingRoundLabel")]
    public UILabel StateRemainingRoundLabel;

    [AutoBind("StateInfoRoot/XiuLianDanGroup")]
    public GameObject XiuLianDanGroup;

    [AutoBind]
    public GameObject StateCutInRoot;

    [AutoBind("StateCutInRoot/CutInSprite")]
    public UISprite CutInSprite;

    [AutoBind("StateCutInRoot/CutInStateNameLabel")]
    public UILabel CutInStateNameLabel;

    [AutoBind("StateCutInRoot/CutInStateDescLabel")]
    public UILabel CutInStateDescLabel;

    [AutoBind]
    public GameObject TipsPurchaseActionCountUI;

    [AutoBind("TipsPurchaseActionCountUI/PurchaseActionCountConfirmButton")]
    public UIButton PurchaseActionCountConfirmButton;

    [AutoBind("TipsPurchaseActionCountUI/PurchaseActionCountCancelButton")]
    public UIButton PurchaseActionCountCancelButton;

    [AutoBind("TipsPurchaseActionCountUI/PurchaseCostLabel")]
    public UILabel PurchaseCostLabel;

    [AutoBind("TipsPurchaseActionCountUI/PurchaseCountLabel")]
    public UILabel PurchaseCountLabel;

    [AutoBind("TipsPurchaseActionCountUI/TodayPurchaseCountLabel")]
    public UILabel TodayPurchaseCountLabel;

    [AutoBind]
    public GameObject ZhenqiAddValueRoot;

    [AutoBind]
    public UILabel ZhenqiAddValueLabel;

    [AutoBind]
    public GameObject JuqiCriticalRoot;

    [AutoBind]
    public GameObject GetZhenqiAnimation;

    [AutoBind]
    public GameObject GetZhenqiAnimationRoot;

    [AutoBind]
    public GameObject CenterZhenqiAnimation;

    [AutoBind]
    public GameObject ZhenqiFullAnimation;
    
    /// <summary>
    /// Filled in Awake with YungongJuqiAction1 to 5 in that order; RefreshContents pairs entry i
    /// with contentInfoList[i] and isXiuLianDanList[i].
    /// </summary>
    public List<YungongJuqiActionUIController> YungongJuqiActionList = new List<YungongJuqiActionUIController>();

    [AutoBind]
    public YungongJuqiActionUIController YungongJuqiAction1;

    [AutoBind]
    public YungongJuqiActionUIController YungongJuqiAction2;

    [AutoBind]
    public YungongJuqiActionUIController YungongJuqiAction3;

    [AutoBind]
    public YungongJuqiActionUIController YungongJuqiAction4;

    [AutoBind]
    public YungongJuqiActionUIController YungongJuqiAction5;

    /// <summary>
    /// Filled in Awake in order 1 to 5; ShowZhenqiAddAnimation picks entry fromContentIdx, so valid
    /// indexes are 0 to 4.
    /// </summary>
    private List<YungongJuqiZhenqiAddAnimController> YungongJuqiZhenqiAddAnimList = new List<YungongJuqiZhenqiAddAnimController>();

    [AutoBind]
    public YungongJuqiZhenqiAddAnimController MianPianLiziAnimation1;

    [AutoBind]
    public YungongJuqiZhenqiAddAnimController MianPianLiziAnimation2;

    [AutoBind]
    public YungongJuqiZhenqiAddAnimController MianPianLiziAnimation3;

    [AutoBind]
    public YungongJuqiZhenqiAddAnimController MianPianLiziAnimation4;

    [AutoBind]
    public YungongJuqiZhenqiAddAnimController MianPianLiziAnimation5;

    /// <summary>
    /// Each event is raised only when it has subscribers, so an unsubscribed click or animation end
    /// is silently ignored.
    /// </summary>
    public event System.Action EventOnReturnButtonClick;
    public event System.Action EventOnMainMenuButtonClick;
    /// <summary>
    /// The argument is the clicked slot's ActionIndex, read in OnContentSelectClick, not its
    /// position in YungongJuqiActionList.
    /// </summary>
    public event System.Action<int> EventOnContentSelectClick;
    public event System.Action EventOnContentRefreshButtonClick;
    public event System.Action EventOnYungongJuqiInfoUpdateButtonClick;
    public event System.Action EventOnYungongJuqiInfoButtonClick;
    public event System.Action EventOnYungongJuqiInfoCloseButtonClick;
    public event System.Action EventOnPurchaseActionCountButtonClick;
    public event System.Action EventOnPurchaseActionCountConfirmClick;
    public event System.Action EventOnContentRefreshConfirmClick;

    /// <summary>
    /// Raised when the slot counter reaches its target, when the total counter reaches its target,
    /// and when the state cut-in scale tween ends, in that order of declaration.
    /// </summary>
    public event System.Action EventOnZhenqiSlotIncreaseAnimationFinished;
    public event System.Action EventOnZhenqiCollectCutInFinished;
    public event System.Action EventOnStateChangeCutInFinished;

    /// <summary>
    /// Wires clicks, builds the two lists and hooks tween ends; every field used here must already
    /// be assigned, or the first null reference stops the rest of the setup.
    /// </summary>
    void Awake()
    {
        UIEventListener.Get(MainUIButton.gameObject).onClick += OnMainButtonClick;
        UIEventListener.Get(ReturnButton.gameObject).onClick += OnReturnButtonClick;
        UIEventListener.Get(InfoButton.gameObject).onClick += OnYungongJuqiInfoButtonClick;
        UIEventListener.Get(YungongJuqiInfoUICloseButton.gameObject).onClick += OnYungongJuqiInfoCloseButtonClick;
        UIEventListener.Get(ActionCountAddButton.gameObject).onClick += OnActiveCountPurchaseButtonClick;
        UIEventListener.Get(PurchaseActionCountConfirmButton.gameObject).onClick += OnPurchaseActionCountConfirmClick;
        UIEventListener.Get(PurchaseActionCountCancelButton.gameObject).onClick += OnPurchaseActionCountCancelClick;
        UIEventListener.Get(ContentRefreshButton.gameObject).onClick += OnContentRefreshButtonClick;
        UIEventListener.Get(ContentRefreshConfirmButton.gameObject).onClick += OnContentRefreshConfirmClick;
        UIEventListener.Get(ContentRefreshCancelButton.gameObject).onClick += OnContentRefreshCancelClick;
        // The info page and both dialogs start hidden; their Show methods and click handlers
        // toggle them later.
        NGUITools.SetActive(YungongJuqiInfoRoot, false);
        NGUITools.SetActive(TipsContentRefreshUI, false);
        NGUITools.SetActive(TipsPurchaseActionCountUI, false);

        YungongJuqiActionList.Add(YungongJuqiAction1);
        YungongJuqiActionList.Add(YungongJuqiAction2);
        YungongJuqiActionList.Add(YungongJuqiAction3);
        YungongJuqiActionList.Add(YungongJuqiAction4);
        YungongJuqiActionList.Add(YungongJuqiAction5);
        // Every action slot routes to the same handler, which tells slots apart by ActionIndex on
        // the clicked object.
        foreach (var actionUi in YungongJuqiActionList)
        {
            // Bind it.
            UIEventListener.Get(actionUi.gameObject).onClick += OnContentSelectClick;
        }

        YungongJuqiZhenqiAddAnimList.Add(MianPianLiziAnimation1);
        YungongJuqiZhenqiAddAnimList.Add(MianPianLiziAnimation2);
        YungongJuqiZhenqiAddAnimList.Add(MianPianLiziAnimation3);
        YungongJuqiZhenqiAddAnimList.Add(MianPianLiziAnimation4);
        YungongJuqiZhenqiAddAnimList.Add(MianPianLiziAnimation5);

        // GetZhenqiAnimationRoot must carry a TweenPosition; when it ends,
        // OnZhenqiOverflowCollectFinished starts the total counter.
        var tweenPosition = GetZhenqiAnimationRoot.GetComponent<TweenPosition>();
        tweenPosition.AddOnFinished(OnZhenqiOverflowCollectFinished);

        // When the cut-in's scale tween ends, OnStateCutInAnimationFinished hides the cut-in and
        // raises EventOnStateChangeCutInFinished.
        var tweenScale = StateCutInRoot.GetComponent<TweenScale>();
        tweenScale.AddOnFinished(OnStateCutInAnimationFinished);

    }
    /// <summary>
    /// Clear event delegates here.
    /// </summary>
    public override void ClearContext()
    {
        // Child controllers drop their own subscribers first, then this controller's events are
        // set to null so no subscriber is held after the screen is done.
        foreach (var item in YungongJuqiActionList)
        {
            item.ClearContext();
        }
        foreach (var item in YungongJuqiZhenqiAddAnimList)
        {
            item.ClearContext();
        }

        this.EventOnReturnButtonClick = null;
        this.EventOnMainMenuButtonClick = null;
        this.EventOnContentSelectClick = null;
        this.EventOnContentRefreshButtonClick = null;
        this.EventOnYungongJuqiInfoUpdateButtonClick = null;
        this.EventOnYungongJuqiInfoButtonClick = null;
        this.EventOnYungongJuqiInfoCloseButtonClick = null;

        this.EventOnPurchaseActionCountButtonClick = null;
        this.EventOnPurchaseActionCountConfirmClick = null;

        this.EventOnZhenqiSlotIncreaseAnimationFinished = null;
        this.EventOnZhenqiCollectCutInFinished = null;
        this.EventOnStateChangeCutInFinished = null;
    }

    // 刷新五个内容
    public void RefreshContents(Dictionary<string, Quaterex.ProjectM.Core.SpriteInfo> spriteInfos, List<Quaterex.ProjectM.Config.ConfYungongJuqiContentInfo> contentInfoList, float scaleFactor, List<bool> isXiuLianDanList, int extraZhenqi = 0)
    {
        // Each slot gets an icon, a Zhenqi amount and the XiuLianDan flag; contentInfoList and
        // isXiuLianDanList need at least as many entries as slots, and spriteInfos must hold every
        // IconRes key, or the dictionary lookup throws KeyNotFoundException.
        for (int i = 0; i < YungongJuqiActionList.Count; i++)
        {
            if (i >= contentInfoList.Count)
            {
                Debug.Log(string.Format("index out of contentInfoList size -- : {0}", i));
            }

            var item = contentInfoList[i];
            var spInfo = spriteInfos[item.IconRes];
            YungongJuqiActionList[i].SetActionSprite(spInfo);
            // The scaled amount is truncated before the bonus: AddZhenqiCount 25 with scaleFactor
            // 1.1 gives 27.5, cast to 27; with the XiuLianDan flag and extraZhenqi 10 it becomes
            // 37.
            int total = (int)((float)item.AddZhenqiCount * scaleFactor);
            if (isXiuLianDanList[i] == true)
            {
                total += extraZhenqi;
            }
            YungongJuqiActionList[i].SetActionInfo(item.Name, total, item.Desc);
            YungongJuqiActionList[i].SetIsXiuLianDan(isXiuLianDanList[i]);
        }
    }

    /// <summary>
    /// Shows or hides the state panel; when show is true stateInfo must be non-null, and when false
    /// only the panel is hidden and nothing else is touched.
    /// </summary>
    public void ShowSpecialState(bool show, 
        Quaterex.ProjectM.Config.ConfYungongJuqiStateInfo stateInfo = null,
        int stateLeftRounds = 0, 
        bool isXiuLianDan = false,
        bool isStateChange = true)
    {
        NGUITools.SetActive(StateInfoRoot, show);
        if (show == true)
        {
            // There are two situation here
            // 1. selected state is xiu lian dan,
            // 2. selected state is special one
            StateNameLabel.text = stateInfo.Name;
            StateRemainingRoundLabel.text = stateLeftRounds.ToString();
            // XiuLianDan states show XiuLianDanGroup in place of the short description, so
            // ShortDesc is written only for other states.
            NGUITools.SetActive(StateInfoLabel.gameObject, !isXiuLianDan);
            NGUITools.SetActive(XiuLianDanGroup, isXiuLianDan);
            if (isXiuLianDan == false)
            {
                StateInfoLabel.text = stateInfo.ShortDesc;
            }

            // Replay the tween animation
            // NOTE: this root game node have to be a 
            // child of the parent node which also play tween animation.
            // This is to avoid conflicting with the animations positions.
            var tweener = StateInfoRoot.GetComponent<TweenPosition>();
            // On a state change the slide-in tween replays from its start pose; otherwise the
            // panel jumps straight to the tween's end pose with no animation.
            if (isStateChange == true)
            {
                tweener.ResetToBeginning();
                tweener.enabled = true;
                // Writing the start position right away places the panel at the beginning pose
                // without waiting for the tween's first update.
                StateInfoRoot.transform.localPosition = tweener.from;
            }
            else
            {
                StateInfoRoot.transform.localPosition = tweener.to;
            }
        }
    }

    /// <summary>
    /// Shows the cut-in with the given sprite, title and detail text and replays its tweens; the
    /// TweenScale end hooked in Awake hides it again.
    /// </summary>
    public void ShowSpecialStateCutIn(Quaterex.ProjectM.Core.SpriteInfo spInfo, Quaterex.ProjectM.Config.ConfYungongJuqiStateInfo stateInfo)
    {
        NGUITools.SetActive(StateCutInRoot, true);
        CutInSprite.atlas = spInfo.atlas;
        CutInSprite.spriteName = spInfo.spriteName;
        CutInStateNameLabel.text = stateInfo.ShowTitle;
        CutInStateDescLabel.text = stateInfo.DetailDesc;

        ResetTweenerInGameObject(StateCutInRoot);
    }

    /// <summary>
    /// Shows the gain number, the optional critical marker, the source slot's effect and the center
    /// effect, then counts the slot bar up to the new target.
    /// </summary>
    public void ShowZhenqiAddAnimation(int fromContentIdx, int zhenqiAddValue, float slotDstValue, YungongJuqiZhenqiAddAnimController.SizeType szType, bool isCritical)
    {
        // slotDstValue is a fraction of the slot maximum: with _slotMaxValue 200 and slotDstValue
        // 0.75 the target is 150, so SetSlotZhenqiValue must have set the maximum first.
        _slotDstValue = _slotMaxValue * slotDstValue;

        // add zhengqi value
        NGUITools.SetActive(ZhenqiAddValueRoot, true);
        ZhenqiAddValueLabel.text = zhenqiAddValue.ToString();
        ResetTweenerInGameObject(ZhenqiAddValueRoot);

        // The critical marker is activated and replayed only when isCritical is true; otherwise it
        // is hidden.
        NGUITools.SetActive(JuqiCriticalRoot, isCritical);
        if (isCritical == true)
        {
            ResetTweenerInGameObject(JuqiCriticalRoot);
        }
            

        // fromContentIdx picks the effect belonging to the slot the Zhenqi came from, and szType
        // picks its small, medium or big variant.
        NGUITools.SetActive(YungongJuqiZhenqiAddAnimList[fromContentIdx].gameObject, true);
        YungongJuqiZhenqiAddAnimList[fromContentIdx].ShowAnimationWithType(szType);

        NGUITools.SetActive(CenterZhenqiAnimation, true);
        ResetTweenerInGameObject(CenterZhenqiAnimation);

        // Example: current 90 and target 150 give a step of 1 per frame, about 60 frames in all.
        _slotStepValue = (float)(_slotDstValue - _slotCurrentValue) / 60f;
        // Stops any running counter or collect coroutine on this component, so the bar continues
        // from wherever _slotCurrentValue had reached.
        StopAllCoroutines();
        StartCoroutine(IncreaseSlotProgressBar());
    }

    /// <summary>
    /// Sets the total target and plays the full-slot effect; the collect animation follows after a
    /// delay, and the total label starts counting only when the collect tween ends.
    /// </summary>
    public void ShowSlotOverflowAnimation(int dstValue)
    {
        _totalZhenqiValue = dstValue;

        NGUITools.SetActive(ZhenqiFullAnimation, true);
        ResetTweenerInGameObject(ZhenqiFullAnimation);

        StopAllCoroutines();
        StartCoroutine(ZhenqiCollectAnimation());
    }

    /// <summary>
    /// Waits 1.5 seconds of scaled time so the full-slot effect plays first, then activates and
    /// replays GetZhenqiAnimation.
    /// </summary>
    IEnumerator ZhenqiCollectAnimation()
    {
        yield return new WaitForSeconds(1.5f);

        NGUITools.SetActive(GetZhenqiAnimation, true);
        ResetTweenerInGameObject(GetZhenqiAnimation);

        yield return null;
    }

    public void SetMoneyValue(int money)
    {
        MoneyValueLabel.text = money.ToString();
    }

    public void SetRefreshCostMoney(int cost)
    {
        RefreshCostLabel.text = cost.ToString();
    }

    /// <summary>
    /// Sets target and shown total to the same value, so no count-up happens until a new target is
    /// set.
    /// </summary>
    public void SetTotalZhenqiValue(int zhenqi)
    {
        _totalZhenqiValue = zhenqi;
        _currentTotalZhenqiValue = zhenqi;

        TotalZhenqiValueLabel.text = zhenqi.ToString();
    }

    /// <summary>
    /// Sets the baseline and maximum that later slot animations use; the bar is clamped at 1 while
    /// the label shows raw numbers, so 120 of 100 gives a full bar and the text 120/100.
    /// </summary>
    public void SetSlotZhenqiValue(int zhenqi, int max)
    {
        _slotCurrentValue = 1f * zhenqi;
        _slotMaxValue = 1f * max;
        float value = _slotCurrentValue / _slotMaxValue;
        value = value > 1f ? 1f : value;
        ZhenqiSlotProgressBar.value = value;
        ZhenqiSlotValueLabel.text = string.Format("{0}/{1}", zhenqi, max);
    }

    /// <summary>
    /// 3 remaining of 5 gives 0.6; counts above the maximum are clamped to a full bar.
    /// </summary>
    public void SetRemainingActionValue(int remainingCount, int maxCount)
    {
        YungongJuqiActionCountLabel.text = string.Format("{0}/{1}", remainingCount, maxCount);
        float value = 1f * remainingCount / maxCount;
        value = value > 1f ? 1f : value;
        YungongJuqiProgressBar.value = value;
    }

    public void ShowYungongJuqiInfoPage(bool show)
    {
        NGUITools.SetActive(YungongJuqiInfoRoot, show);
    }

    /// <summary>
    /// Opens the purchase dialog with cost, amount and todayPurchaseCount/todayMaxPurchaseCount;
    /// its confirm and cancel handlers close it.
    /// </summary>
    public void ShowPurchaseActionCountsUI(int goldMoney, int purchaseCount, int todayPurchaseCount, int todayMaxPurchaseCount)
    {
        NGUITools.SetActive(TipsPurchaseActionCountUI, true);
        this.PurchaseCostLabel.text = goldMoney.ToString();
        this.PurchaseCountLabel.text = purchaseCount.ToString();
        this.TodayPurchaseCountLabel.text = string.Format("{0}/{1}", todayPurchaseCount, todayMaxPurchaseCount);
    }

    /// <summary>
    /// Opens the refresh dialog with cost and todayRefreshCount/todayMaxRefreshCount; its confirm
    /// and cancel handlers close it.
    /// </summary>
    public void ShowRefreshContentUI(int goldMoney, int todayRefreshCount, int todayMaxRefreshCount)
    {
        NGUITools.SetActive(TipsContentRefreshUI, true);
        this.ContentRefreshCostLabel.text = goldMoney.ToString();
        this.TodayRefreshCountLabel.text = string.Format("{0}/{1}", todayRefreshCount, todayMaxRefreshCount);
    }

    /// <summary>
    /// Restarts every TweenPosition, TweenAlpha and TweenScale on go and its active descendants,
    /// writing each start value at once.
    /// </summary>
    private void ResetTweenerInGameObject(GameObject go)
    {
        // GetComponentsInChildren includes go itself, and passing false skips inactive objects,
        // which is why callers activate go before calling this.
        var comps = go.GetComponentsInChildren<TweenPosition>(false);
        foreach (var tween in comps)
        {
            tween.ResetToBeginning();
            tween.enabled = true;
            tween.gameObject.transform.localPosition = tween.from;
        }

        var alpha = go.GetComponentsInChildren<TweenAlpha>(false);
        foreach (var tween in alpha)
        {
            tween.ResetToBeginning();
            tween.enabled = true;
            // Each object with a TweenAlpha needs a UIWidget, since its alpha is written directly.
            tween.gameObject.GetComponent<UIWidget>().alpha = tween.from;
        }

        var scales = go.GetComponentsInChildren<TweenScale>(false);
        foreach (var tween in scales)
        {
            tween.ResetToBeginning();
            tween.enabled = true;
            tween.gameObject.transform.localScale = tween.from;
        }
    }

    /// <summary>
    /// Advances one step per frame while a further full step stays below the target, then snaps to
    /// the exact target and raises EventOnZhenqiSlotIncreaseAnimationFinished; with a zero or
    /// negative step the loop never runs and the bar snaps at once.
    /// </summary>
    private IEnumerator IncreaseSlotProgressBar()
    {
        // Example: current 20, target 50, step 0.5; 59 frames bring it to 49.5, then 49.5 plus 0.5
        // is not below 50, so it exits and snaps to 50.
        while (_slotCurrentValue + _slotStepValue < _slotDstValue)
        {
            _slotCurrentValue = _slotCurrentValue + _slotStepValue;
            ZhenqiSlotProgressBar.value = _slotCurrentValue / _slotMaxValue;
            yield return null;
        }

        _slotCurrentValue = _slotDstValue;
        ZhenqiSlotProgressBar.value = _slotCurrentValue / _slotMaxValue;
        if (EventOnZhenqiSlotIncreaseAnimationFinished != null)
        {
            EventOnZhenqiSlotIncreaseAnimationFinished();
        }
        yield return null;
    }

    /// <summary>
    /// Hides the cut-in once its scale tween ends and passes the end on to subscribers.
    /// </summary>
    public void OnStateCutInAnimationFinished()
    {
        Debug.Log("YungongJuqiUIController -- OnStateCutInAnimationFinished");
        NGUITools.SetActive(StateCutInRoot, false);

        if(EventOnStateChangeCutInFinished != null)
        {
            EventOnStateChangeCutInFinished();
        }
    }

    /// <summary>
    /// Runs when the collect tween ends: hides the collect effect and starts counting the total
    /// label up.
    /// </summary>
    public void OnZhenqiOverflowCollectFinished()
    {
        Debug.Log("YungongJuqiUIController -- OnZhenqiOverflowCollectFinished");
        NGUITools.SetActive(GetZhenqiAnimation, false);
        this.ShowTotalZhenqiIncreaseAnimation();
    }

    /// <summary>
    /// Starting the count stops any other coroutine on this component, including a running slot
    /// counter.
    /// </summary>
    public void ShowTotalZhenqiIncreaseAnimation()
    {
        _totalZhenqiIncreaseStepValue = (_totalZhenqiValue - _currentTotalZhenqiValue) * 1f / 60;

        StopAllCoroutines();
        StartCoroutine(IncreaseTotalZhenqi());
    }

    IEnumerator IncreaseTotalZhenqi()
    {
        while(_currentTotalZhenqiValue < _totalZhenqiValue)
        {
            // Each frame adds max(step, 1) and truncates: from 100 to 400 the step is 5, taking 60
            // frames; from 100 to 130 a step of 0.5 is raised to 1, taking 30 frames; a step of
            // 5.7 adds only 5 after truncation.
            _currentTotalZhenqiValue = (int)(_currentTotalZhenqiValue + Mathf.Max(_totalZhenqiIncreaseStepValue, 1f));
            TotalZhenqiValueLabel.text = _currentTotalZhenqiValue.ToString();
            yield return null;
        }

        // The label is then set to the exact target, because the last increment can pass it: from
        // 100 to 442 at 5 per frame the count goes 440 then 445.
        TotalZhenqiValueLabel.text = _totalZhenqiValue.ToString();
        if (EventOnZhenqiCollectCutInFinished != null)
        {
            EventOnZhenqiCollectCutInFinished();
        }
        yield return null;
    }

    /// <summary>
    /// Click handlers like this one only forward to the matching event when it has subscribers.
    /// </summary>
    public void OnMainButtonClick(GameObject go)
    {
        if(EventOnMainMenuButtonClick != null)
        {
            EventOnMainMenuButtonClick();
        }
    }

    public void OnReturnButtonClick(GameObject go)
    {
        if (EventOnReturnButtonClick != null)
        {
            EventOnReturnButtonClick();
        }
    }

    /// <summary>
    /// The info page opens and closes locally; no event is raised for either click.
    /// </summary>
    public void OnYungongJuqiInfoButtonClick(GameObject go)
    {
        ShowYungongJuqiInfoPage(true);
    }

    public void OnYungongJuqiInfoCloseButtonClick(GameObject go)
    {
        ShowYungongJuqiInfoPage(false);
    }
    
    public void OnActiveCountPurchaseButtonClick(GameObject go)
    {
        if (EventOnPurchaseActionCountButtonClick != null)
        {
            EventOnPurchaseActionCountButtonClick();
        }
    }

    public void OnContentRefreshButtonClick(GameObject go)
    {
        if (EventOnContentRefreshButtonClick != null)
        {
            EventOnContentRefreshButtonClick();
        }
    }
    
    /// <summary>
    /// An object without a YungongJuqiActionUIController raises nothing.
    /// </summary>
    public void OnContentSelectClick(GameObject go)
    {
        var action = go.GetComponent<YungongJuqiActionUIController>();
        if (action != null)
        {
            if (EventOnContentSelectClick != null)
            {
                EventOnContentSelectClick(action.ActionIndex);
            }
        }
    }
    
    /// <summary>
    /// The dialog is hidden before the event is raised, so subscribers run with it already closed.
    /// </summary>
    public void OnPurchaseActionCountConfirmClick(GameObject go)
    {
        NGUITools.SetActive(TipsPurchaseActionCountUI, false);
        if (EventOnPurchaseActionCountConfirmClick != null)
        {
            EventOnPurchaseActionCountConfirmClick();
        }
    }

    /// <summary>
    /// Cancel plays the CancelButton sound and closes the dialog without raising any event.
    /// </summary>
    public void OnPurchaseActionCountCancelClick(GameObject go)
    {
        Quaterex.ProjectM.CommonUtility.PMCommonUtility.PlaySoundWithID("CancelButton");
        NGUITools.SetActive(TipsPurchaseActionCountUI, false);
    }

    public void OnContentRefreshConfirmClick(GameObject go)
    {
        NGUITools.SetActive(TipsContentRefreshUI, false);
        if (EventOnContentRefreshConfirmClick != null)
        {
            EventOnContentRefreshConfirmClick();
        }
    }

    public void OnContentRefreshCancelClick(GameObject go)
    {
        Quaterex.ProjectM.CommonUtility.PMCommonUtility.PlaySoundWithID("CancelButton");
        NGUITools.SetActive(TipsContentRefreshUI, false);
    }
}
