/*
 * Drives the PvP battle result screen. InitBattleResultUI switches between the win and fail
 * groups, replays their tweens and moves the drifting blocks back to their start positions; on a
 * win with drop info it stores the reward counts and fills the flip cards from the random drops.
 * Awake builds two particle effects, sets localized button and hint text, hooks the win-pattern
 * scale tween and registers click handlers. When that tween finishes, the particles replay and the
 * reward counters roll after half a second. Clicking a card flips it, locks every card and then
 * flips the rest, while events report the chosen button, the card index and the end of the
 * follow-up flip.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Quaterex.ProjectM.Protocol;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
/// <summary>
/// 胜利失败结算界面逻辑。
/// </summary>
public class PvpBattleResultUIController : UIControllerBase
{

    #region event

    /// <summary>
    /// OnButtonTouched supplies the value, using eConfirm for any sender it does not match.
    /// </summary>
    public delegate void CloseResultUIHandler(EButtonType _type);
    /// <summary>
    /// 关闭结算界面事件。
    /// </summary>
    public event CloseResultUIHandler CloseResultUIEvent;
    /// <summary>
    /// 胜利图旋转Tweener完成后事件。
    /// </summary>
    public event System.Action OnWinPatternTweenFinishedEvent;
    /// <summary>
    /// 玩家点击某张翻转卡片事件。
    /// </summary>
    public event System.Action<int> EventFlippingCardOnClick;
    /// <summary>
    /// 翻转卡片旋转完成后，让下一个翻转卡片旋转事件。
    /// </summary>
    public event System.Action OnNextFlippingCardRotateFinished;

    #endregion

    #region UIComponent

    [AutoBind("WinGroup", BindRange.InSamePrefab)]
    public GameObject winUIGroup = null;

    [AutoBind("FailGroup", BindRange.InSamePrefab)]
    public GameObject failUIGroup = null;

    /// <summary>
    /// These prefabs are instantiated once in Awake, and the ParticleSystem instances are kept in
    /// mParticleFlicker and mParticleCelebrate.
    /// </summary>
    [AutoBind("Assets/ArtistAssets/Effects/UI/5240_flicker.prefab", BindRange.InProject), UnbindDependence]
    public GameObject particleFlickerPrefab = null;
    [UnbindDependence, AutoBind("Assets/ArtistAssets/Effects/UI/5230_celebrate.prefab", BindRange.InProject)]
    public GameObject particleCelebratePrefab = null;
    /// <summary>
    /// Created in Awake and restarted by OnWinPatternTweenScaleFinished, so they must exist before
    /// the win tween can finish.
    /// </summary>
    protected ParticleSystem mParticleFlicker = null;
    protected ParticleSystem mParticleCelebrate = null;

    [AutoBind("ButtonConfirm")]
    public UIButton buttonConfirm = null;
    [AutoBind("ButtonUpgradeArmy")]
    public UIButton buttonUpgradeArmy = null;
    [AutoBind("ButtonUpgradeSkill")]
    public UIButton buttonUpgradeSkill = null;
    [AutoBind("ButtonEnhanceEquip")]
    public UIButton buttonEnhanceEquip = null;
    [AutoBind("ButtonRecruit")]
    public UIButton buttonRecruit = null;
    [AutoBind("ButtonReplay")]
    public UIButton buttonReplay = null;
    [AutoBind("ButtonCheckTeam")]
    public UIButton buttonCheckFormation = null;

    [AutoBind("FailGroup/LabelFailHint")]
    public UILabel labelFailHint = null;
    [AutoBind("WinGroup/LabelWinHint")]
    public UILabel labelWinHint = null;

    /// <summary>
    /// Rolling counters: on a win they are reset and later animated by ShowLabelShiftingWithDelay;
    /// on a loss they are set to 0 with no duration.
    /// </summary>
    [AutoBind("LabelExpCount", BindRange.InSamePrefab)]
    public ShiftingNumberLabel lblExpCount = null;
    [AutoBind("LabelGoldCount", BindRange.InSamePrefab)]
    public ShiftingNumberLabel lblGoldCount = null;
    [AutoBind("LabelLilianCount", BindRange.InSamePrefab)]
    public ShiftingNumberLabel lblLilianCount = null;

    [AutoBind("WinGroup/WinBlocksGroup", BindRange.InSamePrefab)]
    public GameObject winBlocksGroup = null;
    [AutoBind("FailGroup/FailBlocksGroup", BindRange.InSamePrefab)]
    public GameObject failBlocksGroup = null;

    [AutoBind("FailGroup/SpriteFailPatten", BindRange.InSamePrefab)]
    public GameObject spriteFailPattern = null;
    [AutoBind("FailGroup/SpriteFailPattenBG", BindRange.InSamePrefab)]
    public GameObject spriteFailPatternBG = null;
    [AutoBind("WinGroup/SpriteWinPatten", BindRange.InSamePrefab)]
    public GameObject spriteWinPattern = null;
    [AutoBind("WinGroup/SpriteWinPattenBG", BindRange.InSamePrefab)]
    public GameObject spriteWinPatternBG = null;


    [AutoBind("ItemCard1", BindRange.InSamePrefab)]
    public FlippingCardController flippingCard01 = null;
    [AutoBind("ItemCard2", BindRange.InSamePrefab)]
    public FlippingCardController flippingCard02 = null;
    [AutoBind("ItemCard3", BindRange.InSamePrefab)]
    public FlippingCardController flippingCard03 = null;
    [AutoBind("ItemCard4", BindRange.InSamePrefab)]
    public FlippingCardController flippingCard04 = null;


    /// <summary>
    /// Filled lazily on first access with the four bound cards in order, so indices 0 to 3 match
    /// ItemCard1 to ItemCard4; InitBattleResultUI and EventFlippingCardOnClick both rely on this
    /// order.
    /// </summary>
    private List<FlippingCardController> mFlippingCards = new List<FlippingCardController>();
    public List<FlippingCardController> FlippingCards
    {
        get
        {
            // Filled only while empty, so every later read returns the same four references.
            if (mFlippingCards.Count == 0)
            {
                mFlippingCards.Add(flippingCard01);
                mFlippingCards.Add(flippingCard02);
                mFlippingCards.Add(flippingCard03);
                mFlippingCards.Add(flippingCard04);
            }

            return mFlippingCards;
        }
    }

    #endregion

    /// <summary>
    /// 每种按钮类型
    /// </summary>
    public enum EButtonType
    {
        /// <summary>
        /// Values are passed to CloseResultUIEvent listeners.
        /// </summary>
        eConfirm,
        eUpgradeArmy,
        eUpgradeSkill,
        eEnhanceEquip,
        eRecruit,
        eReplay,
        eCheckFormation,
    }

    
    /// <summary>
    /// Clears each card and drops every subscriber of the four events, so handlers added for an
    /// earlier result are not called again.
    /// </summary>
    public override void ClearContext()
    {
        FlippingCards.ForEach((elem) =>
        {
            elem.ClearContext();
        });
        CloseResultUIEvent = null;
        OnWinPatternTweenFinishedEvent = null;
        EventFlippingCardOnClick = null;
        OnNextFlippingCardRotateFinished = null;
    }
    

    /// <summary>
    /// Defaults to true until InitBattleResultUI runs; EnableConfirmButtonWithDelay reads it after
    /// its wait.
    /// </summary>
    private bool mIsWin = true;
    private bool mIsReplayResult = false;
    /// <summary>
    /// Set from drop info on a win and shown later by ShowLabelShiftingWithDelay; when drop info is
    /// null they keep the values from the previous call.
    /// </summary>
    private int ExpCount { get; set; }
    private int GoldCount { get; set; }
    private int LegacyPoint { get; set; }

    public float blocksTweenDuration = 180f;
    /// <summary>
    /// Used both as the counter roll time and as the delay before OnEnable re-enables the buttons,
    /// for example 2 seconds for each.
    /// </summary>
    public float labelShiftingDuration = 2f;


    /// <summary>
    /// 初始化结算图。
    /// </summary>
    /// <param name="_bWin"></param>
    /// <param name="_dropInfo"></param>
    public void InitBattleResultUI(bool _bWin, ProPVPFightDropInfo _dropInfo = null, Dictionary<string, SpriteInfo> _itemSpInfos = null,bool _isReplay=false)
    {
        // Stored before activation, because the coroutine started by OnEnable reads mIsWin once
        // its delay ends.
        mIsWin = _bWin;
        mIsReplayResult = _isReplay;

        // If the object was inactive, this fires OnEnable, which schedules
        // EnableConfirmButtonWithDelay; if it was already active, no new schedule starts.
        NGUITools.SetActive(gameObject, true);

        NGUITools.SetActive(winUIGroup, _bWin);
        NGUITools.SetActive(failUIGroup, !_bWin);

        if (_bWin)
        {
            // ResetToBeginning followed by enabling replays each tween from its start on every
            // showing; the finish of the win pattern's scale tween calls
            // OnWinPatternTweenScaleFinished, registered in Awake.
            spriteWinPattern.GetComponent<TweenScale>().ResetToBeginning();
            spriteWinPattern.GetComponent<TweenScale>().enabled = true;
            spriteWinPatternBG.GetComponent<TweenScale>().ResetToBeginning();
            spriteWinPatternBG.GetComponent<TweenScale>().enabled = true;

            if (_dropInfo != null)
            {
                // The counters are reset here and animated only after the win pattern tween
                // finishes.
                lblExpCount.ResetLabel();
                lblGoldCount.ResetLabel();
                lblLilianCount.ResetLabel();

                ExpCount = _dropInfo.PlayerExp;
                GoldCount = _dropInfo.GameMoney;
                LegacyPoint = _dropInfo.LegacyPoint;
                if (_dropInfo.RandomDrop != null)
                {
                    // index advances only for drops the helper accepts, so cards fill in order
                    // without gaps; for example, drops A (rejected), B and C fill cards 0 and 1.
                    int index = 0;
                    foreach (ProDropItemInfo dropItem in _dropInfo.RandomDrop)
                    {
                        string outItemID, outItemNum;
                        // Starts false for each drop and is passed by ref, so the helper may set
                        // it.
                        bool isMtuli = false;
                        if (PlayerContext.GetDetailFromDropItemInfo(dropItem, out outItemID, out outItemNum, ref isMtuli))
                        {
                            SpriteInfo spInfo = null;
                            if (outItemID != null && _itemSpInfos != null)
                            {
                                // Throws if the sprite map is missing this item ID; when the ID
                                // or the map is null, the card gets a null sprite.
                                spInfo = _itemSpInfos[outItemID];
                            }
                            // Passes the item count string from the helper and the raw drop Num as
                            // an int, with a fixed 1.0f and the replay flag.
                            FlippingCards[index].InitFlippingCard(spInfo, outItemNum, isMtuli, (int)dropItem.Num, 1.0f, mIsReplayResult);
                            index++;
                        }
                    }
                }
            }

            // On a win, confirm stays disabled until EnableConfirmButtonWithDelay enables it,
            // while replay and formation can be used at once.
            buttonConfirm.isEnabled = false;
            buttonReplay.isEnabled = true;
            buttonCheckFormation.isEnabled = true;
            // Each block goes back to its DriftingSpriteController.from position so its drift
            // starts from the same place on every showing; every child needs that component.
            for (int i = 0; i < winBlocksGroup.transform.childCount; ++i)
            {
                GameObject cObj = winBlocksGroup.transform.GetChild(i).gameObject;

                DriftingSpriteController driftC = cObj.GetComponent<DriftingSpriteController>();
                cObj.transform.localPosition = driftC.from;
            }
        }
        else
        {
            // The fail path replays fade, slide and scale tweens; none of them has a finish
            // callback here, so the particles and counter roll happen only on a win.
            spriteFailPattern.GetComponent<TweenAlpha>().ResetToBeginning();
            spriteFailPattern.GetComponent<TweenAlpha>().enabled = true;
            spriteFailPattern.GetComponent<TweenPosition>().ResetToBeginning();
            spriteFailPattern.GetComponent<TweenPosition>().enabled = true;
            spriteFailPatternBG.GetComponent<TweenAlpha>().ResetToBeginning();
            spriteFailPatternBG.GetComponent<TweenAlpha>().enabled = true;
            spriteFailPatternBG.GetComponent<TweenScale>().ResetToBeginning();
            spriteFailPatternBG.GetComponent<TweenScale>().enabled = true;

            lblExpCount.InitiLabel(0, 0f);
            lblGoldCount.InitiLabel(0, 0f);
            lblLilianCount.InitiLabel(0, 0f);
            // On a loss, confirm is enabled at once; the OnEnable coroutine sets it again after
            // its delay.
            buttonConfirm.isEnabled = true;
            buttonCheckFormation.isEnabled = true;
            buttonReplay.isEnabled = true;
            for (int i = 0; i < failBlocksGroup.transform.childCount; ++i)
            {
                GameObject cObj = failBlocksGroup.transform.GetChild(i).gameObject;

                DriftingSpriteController driftC = cObj.GetComponent<DriftingSpriteController>();
                cObj.transform.localPosition = driftC.from;
            }
        }
    }

    /// <summary>
    /// 延迟使能确认按钮。
    /// </summary>
    /// <param name="_delay"></param>
    /// <returns></returns>
    private IEnumerator EnableConfirmButtonWithDelay(float _delay)
    {
        // The delay counts from when the object became enabled, not from the InitBattleResultUI
        // call.
        yield return new WaitForSeconds(_delay);
        buttonConfirm.isEnabled = true;
        // On a loss only confirm is touched here, because InitBattleResultUI has already enabled
        // replay and formation.
        if (mIsWin)
        {
            buttonReplay.isEnabled = true;
            buttonCheckFormation.isEnabled = true;
        }
    }

    /// <summary>
    /// 胜利图标TweenScale动画完成后。
    /// </summary>
    public void OnWinPatternTweenScaleFinished()
    {
        // The counters start rolling 0.5 seconds after the tween ends, while the particles start
        // right away.
        StartCoroutine(ShowLabelShiftingWithDelay(0.5f));

        // Stopping and then playing, including children, restarts each effect from the beginning
        // even if it is still playing from an earlier showing.
        mParticleFlicker.Stop(true);
        mParticleFlicker.Play(true);
        mParticleCelebrate.Stop(true);
        mParticleCelebrate.Play(true);

        if (OnWinPatternTweenFinishedEvent != null)
        {
            OnWinPatternTweenFinishedEvent();
        }
    }

    /// <summary>
    /// 延迟显示计数动画
    /// </summary>
    /// <param name="_delay"></param>
    private IEnumerator ShowLabelShiftingWithDelay(float _delay)
    {
        // Uses the counts stored by the last InitBattleResultUI, each rolling over
        // labelShiftingDuration seconds.
        yield return new WaitForSeconds(_delay);
        lblExpCount.InitiLabel(this.ExpCount, labelShiftingDuration);
        lblGoldCount.InitiLabel(this.GoldCount, labelShiftingDuration);
        lblLilianCount.InitiLabel(this.LegacyPoint, labelShiftingDuration);

    }

    #region Unity messages


    /// <summary>
    /// Runs once per instance, so the particles, the tween callback and the click listeners are
    /// added only once, however often InitBattleResultUI is called.
    /// </summary>
    void Awake()
    {
        //临时：初始化胜利失败界面buttons lables
        Transform winGroupTransform = base.gameObject.transform.Find("RootPanel/WinGroup");
        // The flicker effect is parented under RootPanel/WinGroup, so it shows and hides with the
        // win group; its position, rotation and scale are local to that group.
        mParticleFlicker = (Instantiate(particleFlickerPrefab) as GameObject).GetComponent<ParticleSystem>();
        mParticleFlicker.gameObject.transform.parent = winGroupTransform;
        mParticleFlicker.gameObject.transform.localPosition = new Vector3(279.5f, 177, -529f);
        mParticleFlicker.gameObject.transform.localRotation = Quaternion.Euler(-90, 0, 0);
        mParticleFlicker.gameObject.transform.localScale = new Vector3(320, 320, 320);
        mParticleCelebrate = (Instantiate(particleCelebratePrefab) as GameObject).GetComponent<ParticleSystem>();
        mParticleCelebrate.gameObject.transform.parent = winGroupTransform;
        mParticleCelebrate.gameObject.transform.localPosition = new Vector3(0, 321f, -529f);
        mParticleCelebrate.gameObject.transform.localRotation = Quaternion.Euler(90, 0, 0);
        mParticleCelebrate.gameObject.transform.localScale = new Vector3(320, 320, 320);
        // The celebrate effect is first placed relative to the win group and then reparented to
        // the root; setting transform.parent keeps the world pose, so it keeps that spot but no
        // longer hides with the win group.
        mParticleCelebrate.gameObject.transform.parent = base.gameObject.transform;

        // The first UILabel under each button, inactive ones included, gets its text from the
        // string table by key.
        buttonConfirm.gameObject.GetComponentsInChildren<UILabel>(true)[0].text = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("BattleResultUI_Confirm", string.Empty).Value;
        buttonUpgradeArmy.gameObject.GetComponentsInChildren<UILabel>(true)[0].text = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("BattleResultUI_UpgradeArmy", string.Empty).Value;
        buttonUpgradeSkill.gameObject.GetComponentsInChildren<UILabel>(true)[0].text = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("BattleResultUI_UpgradeSkill", string.Empty).Value;
        buttonEnhanceEquip.gameObject.GetComponentsInChildren<UILabel>(true)[0].text = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("BattleResultUI_EnhanceEquip", string.Empty).Value;
        buttonRecruit.gameObject.GetComponentsInChildren<UILabel>(true)[0].text = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("BattleResultUI_Recruit", string.Empty).Value;
        buttonReplay.gameObject.GetComponentsInChildren<UILabel>(true)[0].text = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("BattleResultUI_Replay", string.Empty).Value;
        buttonCheckFormation.gameObject.GetComponentsInChildren<UILabel>(true)[0].text = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("BattleResultUI_CheckFormation", string.Empty).Value;
        labelFailHint.text = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("BattleResultUI_GohomeAndPractice", string.Empty).Value;
        labelWinHint.text = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("BattleResultUI_WinHint", string.Empty).Value;
        // Links the end of the win pattern's scale tween to the particles and the counter roll;
        // the callback runs each time the tween completes.
        spriteWinPattern.GetComponent<TweenScale>().AddOnFinished(OnWinPatternTweenScaleFinished);

        RegAnyClickEvent();
    }

    /// <summary>
    /// All four cards share one click handler and all seven buttons share another; each handler
    /// tells the sender apart by the GameObject it receives.
    /// </summary>
    protected virtual void RegAnyClickEvent()
    {
        UIEventListener.Get(flippingCard01.gameObject).onClick += OnFlippingCardTouched;
        UIEventListener.Get(flippingCard02.gameObject).onClick += OnFlippingCardTouched;
        UIEventListener.Get(flippingCard03.gameObject).onClick += OnFlippingCardTouched;
        UIEventListener.Get(flippingCard04.gameObject).onClick += OnFlippingCardTouched;

        UIEventListener.Get(buttonConfirm.gameObject).onClick += OnButtonTouched;
        UIEventListener.Get(buttonUpgradeArmy.gameObject).onClick += OnButtonTouched;
        UIEventListener.Get(buttonUpgradeSkill.gameObject).onClick += OnButtonTouched;
        UIEventListener.Get(buttonEnhanceEquip.gameObject).onClick += OnButtonTouched;
        UIEventListener.Get(buttonRecruit.gameObject).onClick += OnButtonTouched;
        UIEventListener.Get(buttonReplay.gameObject).onClick += OnButtonTouched;
        UIEventListener.Get(buttonCheckFormation.gameObject).onClick += OnButtonTouched;
        
    }



    /// <summary>
    /// Runs on every activation, so each showing schedules its own delayed enable; Unity stops the
    /// coroutine if the object is deactivated first.
    /// </summary>
    void OnEnable()
    {
        StartCoroutine(EnableConfirmButtonWithDelay(labelShiftingDuration));
        
    }

    /// <summary>
    /// Compares the sender with each button's GameObject in turn; buttonConfirm and any unmatched
    /// object map to eConfirm.
    /// </summary>
    protected virtual void OnButtonTouched(GameObject _obj)
    {
        EButtonType eBtnType = EButtonType.eConfirm;
        if (_obj == buttonUpgradeArmy.gameObject)
        {
            eBtnType = EButtonType.eUpgradeArmy;
        }
        else if (_obj == buttonUpgradeSkill.gameObject)
        {
            eBtnType = EButtonType.eUpgradeSkill;
        }
        else if (_obj == buttonEnhanceEquip.gameObject)
        {
            eBtnType = EButtonType.eEnhanceEquip;
        }
        else if (_obj == buttonRecruit.gameObject)
        {
            eBtnType = EButtonType.eRecruit;
        }
        else if (_obj == buttonReplay.gameObject)
        {
            eBtnType = EButtonType.eReplay;
        }
        else if (_obj == buttonCheckFormation.gameObject)
        {
            eBtnType = EButtonType.eCheckFormation;
        }

        if (CloseResultUIEvent != null)
        {
            CloseResultUIEvent(eBtnType);
        }
        
    }

    public void OnFlippingCardTouched(GameObject _cardObj)
    {
        // Subscribes before starting the flip, so the other cards flip when this one finishes.
        FlippingCardController cardController = _cardObj.GetComponent<FlippingCardController>();
        cardController.OnFlippingEndedEvent += OnTouchedFlippingCardRotationEnded;
        cardController.StartFlip();
        // Stops each card's scale tween, resets its scale to 1 and disables its collider, so no
        // second card can be picked while the flips play.
        foreach (FlippingCardController elem in FlippingCards)
        {
            elem.GetComponent<TweenScale>().enabled = false;
            elem.transform.localScale = Vector3.one;
            elem.GetComponent<BoxCollider>().enabled = false;
        }

        if (EventFlippingCardOnClick != null)
        {
            // The index comes from the FlippingCards order, 0 to 3.
            EventFlippingCardOnClick(FlippingCards.IndexOf(cardController));
        }
    }

    private void OnTouchedFlippingCardRotationEnded(FlippingCardController _flippingCard)
    {
        // Unsubscribes first, so a later flip of this card cannot start the cascade again.
        _flippingCard.OnFlippingEndedEvent -= OnTouchedFlippingCardRotationEnded;
        // The other cards all start flipping together, but only the first one in list order is
        // hooked, so OnNextFlippingCardRotateFinished fires once; for example, touching card 0
        // hooks card 1, and touching card 1 hooks card 0.
        bool bFirstFlip = true;
        foreach (FlippingCardController elem in FlippingCards)
        {
            if (elem != _flippingCard)
            {
                elem.StartFlip();
                if (bFirstFlip)
                {
                    elem.OnFlippingEndedEvent += OnNextFlippingCardRotationEnded;
                    bFirstFlip = false;
                }
            }
        }
    }

    private void OnNextFlippingCardRotationEnded(FlippingCardController _flippingCard)
    {
        // Removes itself, so the event is raised only once for this cascade.
        _flippingCard.OnFlippingEndedEvent-=OnNextFlippingCardRotationEnded;
        if (OnNextFlippingCardRotateFinished != null)
        {
            OnNextFlippingCardRotateFinished();
        }
    }
    #endregion
}
