/*
 * Drives the victory screen after a guild PVE battle. InitBattleResultUI resets the win tweens and
 * number labels, stores the counts, formats progress, fills the flipping cards, clones one bonus
 * item per drop under the grid and locks the confirm button. When the win-pattern scale tween
 * ends, the handler hooked in Awake reveals the bonus items and starts the number labels half a
 * second later. It also restarts both particle effects and raises OnWinPatternTweenFinishedEvent.
 * Touching a card flips it and locks all cards, and when that flip ends the others flip.
 * ShowBattleRecordUI opens a separate record popup, and ClearContext destroys the bonus items and
 * drops outside subscribers.
 */
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Protocol;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Quaterex.ProjectM.Core;
using System;
public class GuildPveBattleResultUIController : UIControllerBase
{
    /// <summary>
    /// Only one button type exists, and OnButtonTouched always reports it.
    /// </summary>
    public enum EButtonType
    {
        eConfirm = 0,
    };

    public delegate void CloseResultUIHandler(EButtonType _type);

    /// <summary>
    /// Effect prefab that Awake instantiates once; the clones, not these assets, are what play.
    /// </summary>
    [UnbindDependence]
    [AutoBind("Assets/ArtistAssets/Effects/UI/5240_flicker.prefab", BindRange.InProject)]
    public GameObject particleFlickerPrefab;
    [AutoBind("Assets/ArtistAssets/Effects/UI/5230_celebrate.prefab", BindRange.InProject)]
    [UnbindDependence]
    public GameObject particleCelebratePrefab;
    /// <summary>
    /// Cloned once per successfully looked-up drop item in InitBattleResultUI.
    /// </summary>
    [AutoBind("Assets/ArtistAssets/Prefabs/UI/Battle/PveBattleResultBonusItem.prefab", BindRange.InProject)]
    [UnbindDependence]
    public GameObject battleResultBonusItemPrefab;
    /// <summary>
    /// Created in Awake and restarted from the start each time the win-pattern tween finishes.
    /// </summary>
    protected ParticleSystem mParticleFlicker;
    protected ParticleSystem mParticleCelebrate;

    [AutoBind]
    public UIButton ButtonConfirm;

    [AutoBind]
    public ShiftingNumberLabel LabelDamageCount;
    [AutoBind]
    public ShiftingNumberLabel LabelGoldCount;
    [AutoBind]
    public ShiftingNumberLabel LabelLilianCount;

    /// <summary>
    /// Each child carries a DriftingSpriteController, and InitBattleResultUI moves every child back
    /// to that controller's from position.
    /// </summary>
    [AutoBind]
    public GameObject WinBlocksGroup;
    [AutoBind]
    public GameObject SpriteWinPatten;
    [AutoBind]
    public GameObject SpriteWinPattenBG;
    [AutoBind]
    public UILabel LabelAddPveInstanceProgress;
    [AutoBind]
    public UIProgressBar PveInstanceProgressBar;
    [AutoBind]
    public UILabel LabelCurrPveInstanceProgress;
    /// <summary>
    /// The four cards in this order form FlippingCards, whose index is what
    /// EventFlippingCardOnClick reports.
    /// </summary>
    [AutoBind]
    public FlippingCardController FlippingCard01;
    [AutoBind]
    public FlippingCardController FlippingCard02;
    [AutoBind]
    public FlippingCardController FlippingCard03;
    [AutoBind]
    public FlippingCardController FlippingCard04;

    [AutoBind]
    public UIGrid GridDropItems;

    [AutoBind]
    public GameObject GuildBattleRecord;
    [AutoBind("GuildBattleRecord/GuildBattleRecordRoot")]
    public GameObject GuildBattleRecordRoot;
    [AutoBind("GuildBattleRecord/GuildBattleRecordRoot/TotalHistoryBest")]
    public GameObject TotalHistoryBest;
    [AutoBind("GuildBattleRecord/GuildBattleRecordRoot/FirstKill")]
    public GameObject FirstKill;
    [AutoBind("GuildBattleRecord/GuildBattleRecordRoot/PveLevelEnd")]
    public GameObject PveLevelEnd;
    [AutoBind("GuildBattleRecord/GuildBattleRecordRoot/BattleRecordRewardLabel")]
    public UILabel BattleRecordRewardLabel;
    [AutoBind("GuildBattleRecord/GuildBattleRecordRoot/BattleRecordInfoLabel")]
    public UILabel BattleRecordInfoLabel;
    [AutoBind("GuildBattleRecord/GuildBattleRecordRoot/BattleRecordConfirmButton")]
    public UIButton BattleRecordConfirmButton;
    [AutoBind("GuildBattleRecord/GuildBattleRecordRoot/BattleRecordGoldSprite")]
    public GameObject BattleRecordGoldSprite;
    [AutoBind("GuildBattleRecord/GuildBattleRecordRoot/BattleRecordBangGongSprite")]
    public GameObject BattleRecordBangGongSprite;
    /// <summary>
    /// Filled with the four bound cards on the first read of FlippingCards.
    /// </summary>
    private List<FlippingCardController> mFlippingCards = new List<FlippingCardController>();
    /// <summary>
    /// Bonus item clones added by InitBattleResultUI; they pile up across calls until ClearContext
    /// destroys them.
    /// </summary>
    private List<PveBattleResultBonusItem> mBonusItems = new List<PveBattleResultBonusItem>();
    /// <summary>
    /// Set by each ShowBattleRecordUI call, replacing the previous action, and invoked by the
    /// record popup's confirm button.
    /// </summary>
    private Action m_battleRecordComfirmButtonClickAction;
    /// <summary>
    /// Sprite lookup for the bottom drop list, keyed by item id. InitBattleResultUI reads this
    /// field rather than its own sprite parameter for those items, so it has to be set before that
    /// call.
    /// </summary>
    public Dictionary<string, SpriteInfo> dropItemsSpriteInfo;

    /// <summary>
    /// Stored per InitBattleResultUI call and handed to every card it initializes.
    /// </summary>
    private bool mIsReplayResult = false;

    public float blocksTweenDuration = 180;
    /// <summary>
    /// Seconds for the number labels to shift, and also the delay OnEnable waits before enabling
    /// the confirm button.
    /// </summary>
    public float labelShiftingDuration = 2f;

    public event CloseResultUIHandler CloseResultUIEvent;

    #region BattleRecordType
    /// <summary>
    /// Chooses which badge and currency sprite ShowBattleRecordUI displays.
    /// </summary>
    public enum BattleSpecialResultType
    {
        TotalHistoryBest = 0,
        FirstKill = 1,
        PveLevelEnd = 2,
    }
    #endregion

    /// <summary>
    /// Undoes one InitBattleResultUI round so the screen can be reused, and unhooks every event so
    /// earlier listeners are not called again.
    /// </summary>
    public override void ClearContext()
    {
        // destroy all bonus items
        while (mBonusItems.Count > 0)
        {
            GameObject itemObj = mBonusItems[0].gameObject;
            mBonusItems.RemoveAt(0);
            // Destroy takes effect at the end of the frame, so detaching first removes the item
            // from the grid's children at once.
            itemObj.transform.parent = null;
            UnityEngine.Object.Destroy(itemObj);
        }

        FlippingCards.ForEach((FlippingCardController elem) =>
        {
            elem.ClearContext();
        });

        CloseResultUIEvent = null;
        dropItemsSpriteInfo = null;
        OnWinPatternTweenFinishedEvent = null;
        EventFlippingCardOnClick = null;
        OnNextFlippingCardRotateFinished = null;
    }

    /// <summary>
    /// The Count check means the four cards are added only once. The list is never emptied, so
    /// later reads return the same four.
    /// </summary>
    public List<FlippingCardController> FlippingCards
    {
        get
        {
            // construct flipping cards on demand.
            if (mFlippingCards.Count == 0)
            {
                mFlippingCards.Add(FlippingCard01);
                mFlippingCards.Add(FlippingCard02);
                mFlippingCards.Add(FlippingCard03);
                mFlippingCards.Add(FlippingCard04);
            }

            return mFlippingCards;
        }
    }

    /// <summary>
    /// The three counts are stored by InitBattleResultUI and shown only later, when
    /// ShowLabelShiftingWithDelay starts the shifting labels.
    /// </summary>
    private int DamageCount
    {
        get;
        set;
    }
    private int GoldCount
    {
        get;
        set;
    }
    private int LegacyPoint
    {
        get;
        set;
    }

    /// <summary>
    /// 设置要显示的战果面板数据
    /// </summary>
    /// <param name="damageValue">角色伤害量</param>
    /// <param name="gameMoney">角色获取金币</param>
    /// <param name="processAdd">战斗后武神进度增加值</param>
    /// <param name="processCurrent">战斗后武神进度当前值</param>
    /// <param name="itemDropList">掉落物品 奖池物品</param>
    /// <param name="chooseDropInfoList">翻牌掉落物品</param>
    /// <param name="_itemSpInfos">掉落物品精灵信息</param>
    /// <param name="_isReplay">回放战斗</param>
    public void InitBattleResultUI(int damageValue, int gameMoney, int legacyPoint, int processAdd, int processCurrent, List<ProDropItemInfo> itemDropList, List<ProDropItemInfo> chooseDropInfoList, Dictionary<string, SpriteInfo> _itemSpInfos = null, bool _isReplay = false)
    {
        mIsReplayResult = _isReplay;
        // The record popup from an earlier battle is hidden on every init.
        GuildBattleRecord.SetActive(false);

        // 1. 重置动画
        // 1.1
        SpriteWinPatten.GetComponent<TweenScale>().ResetToBeginning();
        // Re-enabling after the reset restarts the scale tween; its finish on SpriteWinPatten is
        // what calls OnWinPatternTweenScaleFinished.
        SpriteWinPatten.GetComponent<TweenScale>().enabled = true;
        SpriteWinPattenBG.GetComponent<TweenScale>().ResetToBeginning();
        SpriteWinPattenBG.GetComponent<TweenScale>().enabled = true;

        // 1.2
        LabelDamageCount.ResetLabel();
        LabelGoldCount.ResetLabel();
        LabelLilianCount.ResetLabel();

        // 2. 重置结果数据
        // 2.1
        DamageCount = damageValue;
        GoldCount = gameMoney;
        LegacyPoint = legacyPoint;

        // 2.2
        LabelAddPveInstanceProgress.text = string.Format("{0:F2}%", processAdd / 100.0f);
        // Progress arrives in units of 0.01%. For example, processCurrent 4567 shows as 45.67% and
        // sets the bar to 0.4567 on its 0 to 1 scale, and processAdd is formatted the same way.
        LabelCurrPveInstanceProgress.text = string.Format("{0:F2}%", processCurrent / 100.0f);
        PveInstanceProgressBar.value = processCurrent / 10000.0f;

        // 3. 初始化翻牌
        if (chooseDropInfoList != null)
        {
            // The card index advances only when a lookup succeeds, so failed items leave no empty
            // card between filled ones.
            int nCurrIndex = 0;
            foreach (var item in chooseDropInfoList)
            {
                string itemId, itemName;
                bool isFragment = false;
                if (PlayerContext.GetDetailFromDropItemInfo(item, out itemId, out itemName, ref isFragment))
                {
                    SpriteInfo sprInfo = null;
                    // A null item id leaves the card's sprite null instead of looking it up.
                    if (itemId != null)
                    {
                        sprInfo = _itemSpInfos[itemId];
                    }

                    FlippingCards[nCurrIndex].InitFlippingCard(sprInfo, itemName, isFragment, (int)item.Num, 1f, mIsReplayResult);

                    ++nCurrIndex;
                }
            }
        }

        // 4. 初始化底部掉落列表
        if (itemDropList != null)
        {
            // Each drop whose lookup succeeds gets a fresh clone under the grid. Earlier clones
            // are not reused, so ClearContext belongs between battles.
            foreach (var item in itemDropList)
            {
                string itemId, itemName;
                bool isFragment = false;
                if (PlayerContext.GetDetailFromDropItemInfo(item, out itemId, out itemName, ref isFragment))
                {
                    GameObject item2 = NGUITools.AddChild(GridDropItems.gameObject, battleResultBonusItemPrefab);
                    PveBattleResultBonusItem bonusItemCtrl = item2.GetComponent<PveBattleResultBonusItem>();
                    bonusItemCtrl.InitBonusItem(dropItemsSpriteInfo[itemId].atlas, dropItemsSpriteInfo[itemId].spriteName, itemName, isFragment);

                    mBonusItems.Add(bonusItemCtrl);
                }
            }
        }

        // 5. 锁定确认按钮
        ButtonConfirm.isEnabled = false;

        // The confirm button stays locked until the coroutine started in OnEnable enables it. Each
        // win block is put back at its drift start, so every init starts the blocks from the same
        // place.
        for (int i = 0; i < WinBlocksGroup.transform.childCount; i++)
        {
            // cache initial position of each win blocks.
            GameObject blockObj = WinBlocksGroup.transform.GetChild(i).gameObject;
            DriftingSpriteController driftingCtrl = blockObj.GetComponent<DriftingSpriteController>();
            blockObj.transform.localPosition = driftingCtrl.from;
        }
    }

    /// <summary>
    /// show all bonus items.
    /// </summary>
    public void ShowDropItems()
    {
        // Each bonus item is given its position in the list: 0, 1, 2 and so on.
        int currIndex = 0;
        foreach (PveBattleResultBonusItem ctrl in mBonusItems)
        {
            ctrl.ShowTheBonusItem(currIndex++);
        }
    }

    /// <summary>
    /// Runs from OnEnable; WaitForSeconds counts scaled game time, so a zero time scale delays the
    /// unlock.
    /// </summary>
    private IEnumerator EnableConfirmButtonWithDelay(float _delay)
    {
        yield return new WaitForSeconds(_delay);

        // Enable Confirm Button
        ButtonConfirm.isEnabled = true;
    }

    /// <summary>
    /// Called when the win pattern scale tween ends. It starts the reveal chain and
    /// restarts both particle effects from the beginning.
    /// </summary>
    public void OnWinPatternTweenScaleFinished()
    {
        // Show Bonus Items
        ShowDropItems();

        // Play Labels Shifting
        StartCoroutine(ShowLabelShiftingWithDelay(0.5f));

        // Stopping with children before playing restarts each effect from its beginning, even if
        // it was still running.
        mParticleFlicker.Stop(true);
        mParticleFlicker.Play(true);
        mParticleCelebrate.Stop(true);
        mParticleCelebrate.Play(true);

        // Raised once the reveal steps have been started, not after they finish.
        if (OnWinPatternTweenFinishedEvent != null)
        {
            OnWinPatternTweenFinishedEvent();
        }
    }

    /// <summary>
    /// After the delay, hands the stored counts and labelShiftingDuration to the three number
    /// labels.
    /// </summary>
    private IEnumerator ShowLabelShiftingWithDelay(float _delay)
    {
        yield return new WaitForSeconds(_delay);

        LabelDamageCount.InitiLabel(DamageCount, labelShiftingDuration);
        LabelGoldCount.InitiLabel(GoldCount, labelShiftingDuration);
        LabelLilianCount.InitiLabel(LegacyPoint, labelShiftingDuration);
    }

    /// <summary>
    /// Runs once per instance. Both effects are cloned and placed under RootPanel/WinGroup with
    /// fixed offsets, rotations and a scale of 320.
    /// </summary>
    private void Awake()
    {
        Transform parentTrans = gameObject.transform.Find("RootPanel/WinGroup");

        // effect: flicker
        mParticleFlicker = (Instantiate(particleFlickerPrefab) as GameObject).GetComponent<ParticleSystem>();
        mParticleFlicker.gameObject.transform.parent = parentTrans;
        mParticleFlicker.gameObject.transform.localPosition = (new Vector3(279.5f, 177f, -529f));
        mParticleFlicker.gameObject.transform.localRotation = Quaternion.Euler(-90, 0, 0);
        mParticleFlicker.gameObject.transform.localScale = (new Vector3(320f, 320f, 320f));

        // effect: celebrate
        mParticleCelebrate = (Instantiate(particleCelebratePrefab) as GameObject).GetComponent<ParticleSystem>();
        mParticleCelebrate.gameObject.transform.parent = parentTrans;
        mParticleCelebrate.gameObject.transform.localPosition = (new Vector3(0f, 321f, -529f));
        mParticleCelebrate.gameObject.transform.localRotation = Quaternion.Euler(90, 0, 0);
        mParticleCelebrate.gameObject.transform.localScale = (new Vector3(320f, 320f, 320f));

        // Change effect roots, or we cannot see effects
        mParticleCelebrate.gameObject.transform.parent = gameObject.transform;

        // The confirm text comes from the string table; the first UILabel under the button,
        // inactive ones included, receives it.
        ButtonConfirm.gameObject.GetComponentsInChildren<UILabel>(true)[0].text = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("BattleResultUI_Confirm").Value;
        // This hook starts the whole reveal chain whenever the win-pattern tween completes.
        SpriteWinPatten.GetComponent<TweenScale>().AddOnFinished(OnWinPatternTweenScaleFinished);

        RegAnyClickEvent();
    }

    /// <summary>
    /// Handlers are added with +=, so each call adds another copy; an override replaces the whole
    /// set.
    /// </summary>
    protected virtual void RegAnyClickEvent()
    {
        UIEventListener.Get(FlippingCard01.gameObject).onClick += OnFlippingCardTouched;
        UIEventListener.Get(FlippingCard02.gameObject).onClick += OnFlippingCardTouched;
        UIEventListener.Get(FlippingCard03.gameObject).onClick += OnFlippingCardTouched;
        UIEventListener.Get(FlippingCard04.gameObject).onClick += OnFlippingCardTouched;
        UIEventListener.Get(ButtonConfirm.gameObject).onClick += OnButtonTouched;
        UIEventListener.Get(BattleRecordConfirmButton.gameObject).onClick += OnBattleRecordConfirmButtonClick;
    }

    /// <summary>
    /// Each activation starts the unlock timer, counted from activation rather than from
    /// InitBattleResultUI.
    /// </summary>
    private void OnEnable()
    {
        StartCoroutine(EnableConfirmButtonWithDelay(labelShiftingDuration));
    }

    /// <summary>
    /// Always reports eConfirm, and raises nothing when no one has subscribed.
    /// </summary>
    protected virtual void OnButtonTouched(GameObject _obj)
    {
        EButtonType buttonType = EButtonType.eConfirm;

        if (CloseResultUIEvent != null)
        {
            CloseResultUIEvent(buttonType);
        }
    }

    /// <summary>
    /// 翻开翻牌控制器
    /// </summary>
    /// <param name="_cardObj">翻牌控制器游戏对象</param>
    public void OnFlippingCardTouched(GameObject _cardObj)
    {
        FlippingCardController cardCtrl = _cardObj.GetComponent<FlippingCardController>();
        // The touched card's end handler is hooked before its flip starts, so its finish triggers
        // the flip of the remaining cards.
        cardCtrl.OnFlippingEndedEvent += OnTouchedFlippingCardRotationEnded;

        cardCtrl.StartFlip();
        // Every card, the touched one included, loses its scale tween, returns to scale 1 and has
        // its collider disabled, so no second card can be touched.
        foreach (var item in FlippingCards)
        {
            item.GetComponent<TweenScale>().enabled = false;
            item.transform.localScale = Vector3.one;
            item.GetComponent<BoxCollider>().enabled = false;
        }

        // invoke
        if (EventFlippingCardOnClick != null)
        {
            // The index follows FlippingCards order, 0 to 3.
            EventFlippingCardOnClick(FlippingCards.IndexOf(cardCtrl));
        }
    }

    /// <summary>
    /// 显示战绩面板
    /// </summary>
    /// <param name="resultType">模态  包含    打败最高人类,首杀,打败boss,更新最高伤害</param>
    /// <param name="rewardMoney">玩家奖励的帮派贡献值值</param>
    public void ShowBattleRecordUI(BattleSpecialResultType resultType, int rewardMoney, string battleRecordInfo, Action onConfirmButtonClick)
    {
        /// 战绩描述
        BattleRecordInfoLabel.text = battleRecordInfo;
        /// 金币数值
        BattleRecordRewardLabel.text = rewardMoney.ToString();
        m_battleRecordComfirmButtonClickAction = onConfirmButtonClick;
        var tween = GuildBattleRecordRoot.GetComponent<TweenScale>();
        // The panel is set to the tween's start scale right away, so it does not appear at full
        // size before the tween restarts.
        GuildBattleRecordRoot.transform.localScale = tween.from;

        // Activation, badge choice and the tween restart are handed to ExcuteNextUpdate with
        // argument 1 rather than run inline.
        ExcuteNextUpdate(() =>
        {
            GuildBattleRecord.SetActive(true);

            // First kill shows the gold sprite, while level end and history best show the BangGong
            // sprite. Any other value leaves the badges as earlier calls set them.
            switch (resultType)
            {
                case BattleSpecialResultType.FirstKill:
                    TotalHistoryBest.SetActive(false);
                    PveLevelEnd.SetActive(false);
                    FirstKill.SetActive(true);
                    BattleRecordBangGongSprite.SetActive(false);
                    BattleRecordGoldSprite.SetActive(true);
                    break;
                case BattleSpecialResultType.PveLevelEnd:
                    TotalHistoryBest.SetActive(false);
                    PveLevelEnd.SetActive(true);
                    FirstKill.SetActive(false);
                    BattleRecordBangGongSprite.SetActive(true);
                    BattleRecordGoldSprite.SetActive(false);
                    break;
                case BattleSpecialResultType.TotalHistoryBest:
                    TotalHistoryBest.SetActive(true);
                    PveLevelEnd.SetActive(false);
                    FirstKill.SetActive(false);
                    BattleRecordBangGongSprite.SetActive(true);
                    BattleRecordGoldSprite.SetActive(false);
                    break;
                default:
                    break;
            }
            tween.ResetToBeginning();
            tween.enabled = true;
        }, 1);
        return;
    }

    public void HideBattleRecordUI()
    {
        GuildBattleRecord.SetActive(false);
    }

    /// <summary>
    /// 翻牌完成
    /// </summary>
    private void OnTouchedFlippingCardRotationEnded(FlippingCardController _flippingCard)
    {
        // Unhooking first keeps this handler from running again when the same card flips in a
        // later round.
        _flippingCard.OnFlippingEndedEvent -= OnTouchedFlippingCardRotationEnded;

        // Only the first remaining card in list order gets the end handler. For example, touching
        // card 2 flips cards 1, 3 and 4, and only card 1's finish raises
        // OnNextFlippingCardRotateFinished.
        bool hasReg = true;
        foreach (var item in FlippingCards)
        {
            // flip the rest cards.
            if (item != _flippingCard)
            {
                item.StartFlip();

                // regist ended delegate.for flipping the rest cards
                if (hasReg)
                {
                    item.OnFlippingEndedEvent += OnNextFlippingCardRotationEnded;
                    hasReg = false;
                }
            }
        }
    }

    public event System.Action OnWinPatternTweenFinishedEvent;

    /// <summary>
    /// 翻牌
    /// </summary>
    public event System.Action<int> EventFlippingCardOnClick;

    /// <summary>
    /// 翻牌完成
    /// </summary>
    public event System.Action OnNextFlippingCardRotateFinished;

    private void OnNextFlippingCardRotationEnded(FlippingCardController _flippingCard)
    {
        // Unhooked before raising, so the event fires once per touched-card round.
        _flippingCard.OnFlippingEndedEvent -= OnNextFlippingCardRotationEnded;

        if (OnNextFlippingCardRotateFinished != null)
        {
            OnNextFlippingCardRotateFinished();
        }
    }

    /// <summary>
    /// 战绩确认按钮响应事件
    /// </summary>
    /// <param name="go"></param>
    private void OnBattleRecordConfirmButtonClick(GameObject go)
    {
        // Does nothing until ShowBattleRecordUI has supplied an action.
        if (null != m_battleRecordComfirmButtonClickAction)
        {
            m_battleRecordComfirmButtonClickAction();
        }
    }
}
