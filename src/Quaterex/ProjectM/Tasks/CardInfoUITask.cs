/*
 * Runs the card detail screen for one card, either one the player owns (ClientCardInfo) or one
 * built from config data (ConfCardInfo). Loading goes through StartLoadLayerRes for five layers,
 * then UpdateDynamicDataCacheImpl to gather paths, then the Collect* overrides, which hand the
 * sprites and the body model to the loader. OnLoadResComplete runs once CheckLoadResComplete sees
 * everything loaded. The detail, link, passive skill, enhance, evolution, overfly and JingMai
 * views are filled from _cardInfo and from _spriteDict, keyed by the collected paths. Click
 * handlers guard on task state, check requirements locally, send a request task and refresh the
 * views in its onStop callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Protocol;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.CommonUtility;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// Overrides the loading hooks of UITaskBaseWithLoading: StartLoadLayerRes,
    /// UpdateDynamicDataCacheImpl, the two sprite collectors, OnLoadResComplete and
    /// UpdateDynamicDataToViewImpl. The _cardInfoUILayer and _baseController properties below read
    /// and write that base class's _uiLayer and _uiCtrl, so base code works on this screen's main
    /// layer and controller.
    /// </summary>
    public class CardInfoUITask : UITaskBaseWithLoading
    {
        /// <summary>
        /// Flipped by OnCardBGButtonClick. It is true while the card art is shown in place of the
        /// character model.
        /// </summary>
        bool isShowCardSprit = false;

        /// <summary>
        /// Whether the character model was active when the card art was brought up, so the next
        /// toggle restores that exact state instead of forcing the model on.
        /// </summary>
        bool characterActiveCache = false;

        /// <summary>
        /// Copied from _cardInfo.CardInstanceId at setup. It is sent with the lock, change and join
        /// requests, and SetVisibleButtons receives false as its second argument when it is 0.
        /// </summary>
        ulong _cardInstanceId;
        ClientCardInfo _cardInfo;

        /// <summary>
        /// The first passive skill, in list order, whose unlockEvolution is above the current
        /// evolution level, or null when none is left. UpdateCardEvolutionDataToView recomputes it
        /// on every evolution view update.
        /// </summary>
        CardPassiveSkillDataEntry _nextUnlockPassiveSkill;

        /// <summary>
        /// Results of the last UpdateCardEvolutionDataToView, read by OnStartEvolutionButtonClick,
        /// which refuses to send the request while either is false. Each flag is reassigned only
        /// when the requirement map has an entry for the current level. Otherwise it keeps its
        /// earlier value, which starts as false.
        /// </summary>
        bool _hasEnoughItemForEvolution;
        bool _hasEnoughCardForEvolution;

        /// <summary>
        /// Overfly counterparts of the evolution flags. UpdateOverflyDataToView sets them and
        /// OnStartOverflyButtonClick reads them, under the same keep-if-no-entry rule.
        /// </summary>
        bool _hasEnoughItemForOverfly;
        bool _hasEnoughCardForOverfly;


        /// <summary>
        /// Sprite paths read from _cardInfo in the cache step. Null or empty paths are skipped by
        /// the sprite collector and reach the views as null sprites.
        /// </summary>
        string _cardPicPath;
        string _cardLongPicPath;
        string _activeSkillIconPath;
        string _cutScenePath;

        /// <summary>
        /// The body model path is added to atlasPaths so the model loads with the sprites, and
        /// OnDynamicResLoadFinished looks it up by the same path. The accompany skill path is null
        /// when the card has no accompany skill.
        /// </summary>
        string _characterModelResPath;
        string _accompanySkillResPath;

        /// <summary>
        /// Written only after a catalogClear ChongXue result. UpdateJingMaiDataToView builds its
        /// own locals for the XueWei names straight from _cardInfo.
        /// </summary>
        string lastXueWeiName = string.Empty;
        string nextXueWeiName2 = string.Empty;
        string nextNextXueWeiName2 = string.Empty;

        /// <summary>
        /// The card's passive skills, replaced on every cache update. Their icon paths are
        /// registered as sprites, and their order decides which skill the evolution view reports as
        /// next to unlock.
        /// </summary>
        List<CardPassiveSkillDataEntry> _cardPassiveSkillInfoList = new List<CardPassiveSkillDataEntry>();
        /// <summary>
        /// Icon paths keyed by item or card id, for the requirements of the current level and the
        /// levels above it. Entries persist across cache updates, because each loop only fills ids
        /// that are not present yet. Card entries may hold null when the required card has no
        /// picture info.
        /// </summary>
        Dictionary<int, string> _evolutionNeedItemsPath = new Dictionary<int, string>();
        Dictionary<int, string> _evolutionNeedCardsPath = new Dictionary<int, string>();
        Dictionary<int, string> _overflyNeedItemsPath = new Dictionary<int, string>();
        Dictionary<int, string> _overflyNeedCardsPath = new Dictionary<int, string>();
        Dictionary<int, string> _jingMaiNeedItemsPath = new Dictionary<int, string>();
        /// <summary>
        /// The JingMai passive skills, turned into entries so that their icons go through the same
        /// sprite collection as the ordinary passive skills.
        /// </summary>
        List<CardPassiveSkillDataEntry> _cardJingMaiPassiveSkillInfoList = new List<CardPassiveSkillDataEntry>();

        /// <summary>
        /// All four layers are created in StartLoadLayerRes. The character show and enhance effect
        /// layers are pushed together with the main UI in OnLoadResComplete. The overfly and
        /// evolution success layers are pushed only when their effect plays and are removed when
        /// its touch area is tapped.
        /// </summary>
        QuaterexScreenLayer _enhanceEffectLayer;
        QuaterexScreenLayer _characterShowLayer;
        QuaterexScreenLayer _overflyEffectLayer;
        QuaterexScreenLayer _evolutionEffectLayer;

        /// <summary>
        /// An instance of the loaded body model asset. It is handed to _charShowController in a
        /// one-entry map keyed by BodyModelRes.
        /// </summary>
        GameObject _characterModel;

        /// <summary>
        /// Set only by SetupJoinBattleInfo and read only by the join-battle path. "ChangeCard" or
        /// "ChangeAccompany" picks the request to send. The slot index and source instance id
        /// describe the team card being replaced, or the card whose accompany slot changes.
        /// </summary>
        String _changeMode;
        Int32 _srcCardIndex;
        UInt64 _srcCardInstanceId;

        /// <summary>
        /// Each sub-controller is looked up in OnLoadResComplete only while its field is null, and
        /// ClearContext is called on it in OnStop. Events are attached only at that first lookup,
        /// so a repeated OnLoadResComplete does not subscribe the handlers twice.
        /// </summary>
        CardInfoUIDetailSubController _detailController;
        CardInfoUIPassiveSkillSubController _passiveSkillController;
        CardInfoUIEnhanceSubController _enhanceController;
        CardInfoUIEvolutionSubController _evolutionController;
        CardInfoUILinkInfoSubController _linkInfoController;

        CardInfoOverflyUIController _overflyController;
        CharacterShowController _charShowController;

        CardInfoJingMaiUIController _jingMaiController;

        /// <summary>
        /// The tween on the enhance effect layer. It is replayed after a single enhance and reset
        /// when the back button leaves the screen.
        /// </summary>
        PlayTweenEffect _enhanceEffectController;

        CardOverflySuccessUIController _overflyEffectController;
        CardEvolutionSuccessUIController _evolutionEffectController;

        /// <summary>
        /// One-shot callbacks: each runs at most once and is then set to null. The back button runs
        /// _returnAction and the main-scene button runs _beforeReturnMainUIAction. When
        /// _returnAction is null, the back button opens the card list instead.
        /// </summary>
        System.Action _returnAction;
        System.Action _beforeReturnMainUIAction;

        /// <summary>
        /// Passed unchanged to SetVisibleButtons on every base view update to pick which buttons
        /// the header shows.
        /// </summary>
        String _loadButtons;

        /// <summary>
        /// The tab that a full view refresh selects. Only the JingMai tab click and a successful
        /// ChongXue change it. Other tab clicks switch the visible frame, but a later full refresh
        /// returns to the tab stored here.
        /// </summary>
        String _mode; //"DetailInfo, LinkInfo, Enhance, Evolution, Overfly, JingMai";

        /// <summary>
        /// Registers under the class name. StartUITask calls and the user guide lookup use the same
        /// typeof(CardInfoUITask).Name string.
        /// </summary>
        public CardInfoUITask()
            : base(typeof(CardInfoUITask).Name)
        {

        }

        /// <summary>
        /// When non-null, the battle team screens opened after a change use
        /// SetupForStartByDaoChangChangeTeamSelfTeam instead of the normal setup. The value is also
        /// passed on to the card list task.
        /// </summary>
        String _specialSrcTaskName = null;

        /// <summary>
        /// Chooses the branch in OnChangeCardButtonClick. Any value other than the two listed
        /// leaves this task paused without opening another screen.
        /// </summary>
        String _changeCardButtonActionType; //"ChangeBattleTeamCard","ChangeAccompany"

        /// <summary>
        /// Setup for a card the player owns. It must be called before loading, because
        /// UpdateDynamicDataCacheImpl reads _cardInfo. It only stores the card, its instance id,
        /// the callbacks and the options; nothing is loaded or shown here.
        /// </summary>
        public void SetupOnStart(ClientCardInfo cardInfo, string loadButtons = null, System.Action returnAction = null, string mode = "DetailInfo", System.Action beforeReturnMainUIAction = null, String specialSrcTaskName = null, String changeCardButtonActionType = "ChangeBattleTeamCard")
        {
            _cardInfo = cardInfo;
            _cardInstanceId = cardInfo.CardInstanceId;
            _returnAction = returnAction;
            _beforeReturnMainUIAction = beforeReturnMainUIAction;
            _loadButtons = loadButtons;
            _mode = mode;
            _specialSrcTaskName = specialSrcTaskName;
            _changeCardButtonActionType = changeCardButtonActionType;
        }

        /// <summary>
        /// Setup for viewing a card from config data alone. It builds a ProCardInfo at level 1,
        /// evolution 0 and exp 0, unlocked and with InstanceId 0, and wraps it in a ClientCardInfo.
        /// The mode is always DetailInfo, and this overload does not assign
        /// _changeCardButtonActionType.
        /// </summary>
        public void SetupOnStart(ConfCardInfo cardInfo, string loadButtons = null, System.Action returnAction = null, System.Action beforeReturnMainUIAction = null, String specialSrcTaskName = null)
        {
            ProCardInfo proCardInfo = new ProCardInfo();
            proCardInfo.CardId = cardInfo.CardId;
            proCardInfo.EvolutionLevel = 0;
            proCardInfo.Exp = 0;
            proCardInfo.InstanceId = 0;
            proCardInfo.IsLock = false;
            proCardInfo.Level = 1;

            _cardInfo = new ClientCardInfo(proCardInfo);
            _cardInstanceId = _cardInfo.CardInstanceId;
            _returnAction = returnAction;
            _beforeReturnMainUIAction = beforeReturnMainUIAction;
            _loadButtons = loadButtons;
            _mode = "DetailInfo";
            _specialSrcTaskName = specialSrcTaskName;
        }

        /// <summary>
        /// Called in addition to SetupOnStart when the screen opens to pick a card for a team slot.
        /// Only the join-battle button reads these values.
        /// </summary>
        public void SetupJoinBattleInfo(int srcCardIndex, UInt64 srcCardInstanceId, string changeMode)
        {
            _srcCardIndex = srcCardIndex;
            _srcCardInstanceId = srcCardInstanceId;
            _changeMode = changeMode;
        }

        /// <summary>
        /// Teardown: every sub-controller that was found gets ClearContext and is dropped, then all
        /// five layers are destroyed. The controllers are cleared before their layers go. The
        /// queued guide action is dropped at the end, so it cannot fire after the task has stopped.
        /// </summary>
        protected override void OnStop()
        {
            // destroy controller
            if (_baseController != null)
            {
                _baseController.ClearContext();
                _baseController = null;
            }

            if (_detailController != null)
            {
                _detailController.ClearContext();
                _detailController = null;
            }

            if (_linkInfoController != null)
            {
                _linkInfoController.ClearContext();
                _linkInfoController = null;
            }

            if (_passiveSkillController != null)
            {
                _passiveSkillController.ClearContext();
                _passiveSkillController = null;
            }

            if (_enhanceController != null)
            {
                _enhanceController.ClearContext();
                _enhanceController = null;
            }

            if (_evolutionController != null)
            {
                _evolutionController.ClearContext();
                _evolutionController = null;
            }

            if (_charShowController != null)
            {
                _charShowController.ClearContext();
                _charShowController = null;
            }

            if (_overflyController != null)
            {
                _overflyController.ClearContext();
                _overflyController = null;
            }

            if (_jingMaiController != null)
            {
                _jingMaiController.ClearContext();
                _jingMaiController = null;
            }

            if (_overflyEffectController != null)
            {
                _overflyEffectController.ClearContext();
                _overflyEffectController = null;
            }


            if (_evolutionEffectController != null)
            {
                _evolutionEffectController.ClearContext();
                _evolutionEffectController = null;
            }

            SceneManager sceneManager = SceneManager.instance;

            // destroy layer
            sceneManager.DestroyLayer(_characterShowLayer);
            sceneManager.DestroyLayer(_enhanceEffectLayer);
            // _cardInfoUILayer is the base class _uiLayer, so this destroys the main UI layer that
            // the base class also refers to.
            sceneManager.DestroyLayer(_cardInfoUILayer);

            sceneManager.DestroyLayer(_overflyEffectLayer);
            sceneManager.DestroyLayer(_evolutionEffectLayer);

            // Drops any guide-end action queued by UpdateDynamicDataToViewImpl or OnUserGuideEnd,
            // so a later guide end cannot pause the guide task on this screen's behalf.
            eventOnUserGuideEnd = null;
        }

        /// <summary>
        /// Takes the four extra layers off the display stack while the task is paused, without
        /// destroying them. The main UI layer is not removed in this method before base.OnPause
        /// runs.
        /// </summary>
        protected override void OnPause()
        {
            // remove layer from stack
            SceneManager sceneManager = SceneManager.instance;
            sceneManager.RemoveFromStack(_characterShowLayer);
            sceneManager.RemoveFromStack(_enhanceEffectLayer);
            sceneManager.RemoveFromStack(_overflyEffectLayer);
            sceneManager.RemoveFromStack(_evolutionEffectLayer);

            // The guide-end action is cleared on pause as well as on stop, so a guide ending while
            // this screen is paused does not run the action queued for it.
            eventOnUserGuideEnd = null;

            base.OnPause();
        }

        /// <summary>
        /// Finds or creates the five layers by name, each with its prefab path from
        /// ResourcePathHelper, and subscribes OnLayerLoadFinished to each one. The main layer is
        /// assigned through _cardInfoUILayer, so it becomes the base class _uiLayer.
        /// </summary>
        protected override void StartLoadLayerRes(ScreenLayerDelegate OnLayerLoadFinished)
        {
            SceneManager sceneManager = SceneManager.instance;
            _cardInfoUILayer = sceneManager.FindOrCreateLayer("CardInfoDetailPrefab", ScreenLayerType.UI,
                ResourcePathHelper.GetResPath("CardInfoDetailPrefab"));
            _cardInfoUILayer.events += OnLayerLoadFinished;

            // The character show layer is created as a Scene layer; the other four are UI layers.
            _characterShowLayer = sceneManager.FindOrCreateLayer("CardInfoCharacterShow", ScreenLayerType.Scene,
                ResourcePathHelper.GetResPath("CardInfoCharacterShow"));
            _characterShowLayer.events += OnLayerLoadFinished;

            _enhanceEffectLayer = sceneManager.FindOrCreateLayer("CardInfoEnhanceEffecPrefab", ScreenLayerType.UI,
                ResourcePathHelper.GetResPath("CardInfoEnhanceEffecPrefab"));
            _enhanceEffectLayer.events += OnLayerLoadFinished;

            _overflyEffectLayer = sceneManager.FindOrCreateLayer("OverflySuccessUIPrefab", ScreenLayerType.UI,
                ResourcePathHelper.GetResPath("OverflySuccessUIPrefab"));
            _overflyEffectLayer.events += OnLayerLoadFinished;

            _evolutionEffectLayer = sceneManager.FindOrCreateLayer("EvolutionSuccessUIPrefab", ScreenLayerType.UI,
                ResourcePathHelper.GetResPath("EvolutionSuccessUIPrefab"));
            _evolutionEffectLayer.events += OnLayerLoadFinished;
        }

        /// <summary>
        /// Recomputes the data-dependent paths before resources load. Sprite paths and the passive
        /// skill list are replaced each time. The requirement icon maps are filled per id: for each
        /// level key at or above the card's current level, every required id not yet mapped gets
        /// its icon. For example, with EvolutionLevel 2, requirements listed under levels 2 and 3
        /// are mapped and those under level 1 are skipped.
        /// </summary>
        protected override void UpdateDynamicDataCacheImpl()
        {
            _cardPicPath = _cardInfo.GetCardNormalPicPath();
            _cardLongPicPath = _cardInfo.GetCardLongPicPath();
            _activeSkillIconPath = _cardInfo.GetSkillBallPicPath();
            _cutScenePath = _cardInfo.GetCardCutScenePath();

            _characterModelResPath = _cardInfo.ConfAvatarInfo.BodyModelRes;
            _cardPassiveSkillInfoList = _cardInfo.GetPassiveSkillList();

            // The accompany skill may be absent. Its icon path then stays null and the sprite
            // collector skips it.
            ConfPassiveSkillInfo temAccompanySkillInfo = _cardInfo.GetAccompanySkillInfo();
            _accompanySkillResPath = (temAccompanySkillInfo == null ? null : temAccompanySkillInfo.SkillUnlockIcon);

            foreach (KeyValuePair<int, Dictionary<int, uint>> pair in _cardInfo.evolutionNeedItems)
            {
                if (pair.Key >= _cardInfo.EvolutionLevel)
                {
                    foreach (KeyValuePair<int, uint> pair2 in pair.Value)
                    {
                        // The ContainsKey test keeps the first icon found for an id, so an id that
                        // is required at several levels is looked up only once.
                        if (!_evolutionNeedItemsPath.ContainsKey(pair2.Key))
                        {
                            // An id with no item config gets no entry. The view update leaves out
                            // requirements whose id is missing from this map.
                            ConfItem data = LogicDataHelper.ConfigDataLoader.GetItemInfo(pair2.Key);

                            if (data != null)
                            {
                                _evolutionNeedItemsPath[pair2.Key] = data.Icon;
                            }
                        }
                    }
                }
            }

            foreach (KeyValuePair<int, Dictionary<int, uint>> pair in _cardInfo.evolutionNeedCards)
            {
                if (pair.Key >= _cardInfo.EvolutionLevel)
                {
                    foreach (KeyValuePair<int, uint> pair2 in pair.Value)
                    {
                        if (!_evolutionNeedCardsPath.ContainsKey(pair2.Key))
                        {
                            ConfCardInfo data = LogicDataHelper.ConfigDataLoader.GetCardInfo(pair2.Key);

                            if (data != null)
                            {
                                // A card requirement shows the required card's picture icon, found
                                // through its CardPictureId. A missing picture stores null, so the
                                // id still counts as mapped and shows with a null sprite.
                                ConfCardPictureInfo data2 = LogicDataHelper.ConfigDataLoader.GetCardPictureInfo(data.CardPictureId);

                                if (data2 != null)
                                {
                                    _evolutionNeedCardsPath[pair2.Key] = data2.IconRes;
                                }
                                else
                                {
                                    _evolutionNeedCardsPath[pair2.Key] = null;
                                }
                            }
                        }
                    }
                }
            }

            // The same pass for overfly requirements, with level keys compared against
            // OverFlyLevel.
            foreach (KeyValuePair<int, Dictionary<int, uint>> pair in _cardInfo.overflyNeedItems)
            {
                if (pair.Key >= _cardInfo.OverFlyLevel)
                {
                    foreach (KeyValuePair<int, uint> pair2 in pair.Value)
                    {
                        if (!_overflyNeedItemsPath.ContainsKey(pair2.Key))
                        {
                            ConfItem data = LogicDataHelper.ConfigDataLoader.GetItemInfo(pair2.Key);

                            if (data != null)
                            {
                                _overflyNeedItemsPath[pair2.Key] = data.Icon;
                            }
                        }
                    }
                }
            }

            foreach (KeyValuePair<int, Dictionary<int, uint>> pair in _cardInfo.overflyNeedCards)
            {
                if (pair.Key >= _cardInfo.OverFlyLevel)
                {
                    foreach (KeyValuePair<int, uint> pair2 in pair.Value)
                    {
                        if (!_overflyNeedCardsPath.ContainsKey(pair2.Key))
                        {
                            ConfCardInfo data = LogicDataHelper.ConfigDataLoader.GetCardInfo(pair2.Key);

                            if (data != null)
                            {
                                ConfCardPictureInfo data2 = LogicDataHelper.ConfigDataLoader.GetCardPictureInfo(data.CardPictureId);

                                if (data2 != null)
                                {
                                    _overflyNeedCardsPath[pair2.Key] = data2.IconRes;
                                }
                                else
                                {
                                    _overflyNeedCardsPath[pair2.Key] = null;
                                }
                            }
                        }
                    }
                }
            }

            // The JingMai item requirements are keyed by XueweiId, with keys at or above the
            // card's XueweiId included.
            foreach (KeyValuePair<int, Dictionary<int, uint>> pair in _cardInfo.jingMaiNeedItems)
            {
                if (pair.Key >= _cardInfo.XueweiId)
                {
                    foreach (KeyValuePair<int, uint> pair2 in pair.Value)
                    {
                        if (!_jingMaiNeedItemsPath.ContainsKey(pair2.Key))
                        {
                            ConfItem data = LogicDataHelper.ConfigDataLoader.GetItemInfo(pair2.Key);

                            if (data != null)
                            {
                                _jingMaiNeedItemsPath[pair2.Key] = data.Icon;
                            }
                        }
                    }
                }
            }

            // Builds an entry with both lock and unlock icons for each JingMai passive skill, so
            // CollectAllSpriteForLoadDynamicRes registers them. SetJingMaiPropertyAdd later
            // indexes _spriteDict with the unlock icon of these same skills.
            List<ConfPassiveSkillInfo> tSkillList = _cardInfo.GetJingMaiPassiveSkillIDList();
            foreach (ConfPassiveSkillInfo tSi in tSkillList)
            {
                CardPassiveSkillDataEntry tEntry = new CardPassiveSkillDataEntry();
                tEntry.skillId = tSi.PassiveSkillId;
                tEntry.skilldescription = tSi.SkillDesc;
                tEntry.skillName = tSi.SkillName;
                tEntry.skillIconPath = tSi.SkillLockIcon;
                tEntry.skillIconPathUnLock = tSi.SkillUnlockIcon;

                _cardJingMaiPassiveSkillInfoList.Add(tEntry);

            }

            // Adds the catalog skill of the next ChongXue point, so its icons load too.
            // confNextCardJinMaiChongXueInfo is reassigned in UpdateJingMaiDataToView, which runs
            // in the view step after this cache step, so this reads the value the field holds at
            // this moment.
            if (_cardInfo.confNextCardJinMaiChongXueInfo != null)
            {
                ConfPassiveSkillInfo tSkillInfo = LogicDataHelper.ConfigDataLoader.GetPassiveSkillInfo(_cardInfo.confNextCardJinMaiChongXueInfo.CatalogSkillId);
                CardPassiveSkillDataEntry tEntry = new CardPassiveSkillDataEntry();
                tEntry.skillId = tSkillInfo.PassiveSkillId;
                tEntry.skilldescription = tSkillInfo.SkillDesc;
                tEntry.skillName = tSkillInfo.SkillName;
                tEntry.skillIconPath = tSkillInfo.SkillLockIcon;
                tEntry.skillIconPathUnLock = tSkillInfo.SkillUnlockIcon;

                _cardJingMaiPassiveSkillInfoList.Add(tEntry);
            }

        }

        /// <summary>
        /// Registers every sprite path the views will read, once per distinct path. A candidate is
        /// skipped when it is null, empty or already a key, so an icon needed for both evolution
        /// and overfly loads once. View code indexes _spriteDict directly with many of these paths,
        /// so each such path has to be registered here, because the Dictionary indexer throws
        /// KeyNotFoundException on a missing key.
        /// </summary>
        protected override void CollectAllSpriteForLoadDynamicRes(Dictionary<string, SpriteInfo> spriteDict)
        {
            if (!string.IsNullOrEmpty(_cardPicPath) && !spriteDict.ContainsKey(_cardPicPath))
            {
                spriteDict.Add(_cardPicPath, new SpriteInfo(_cardPicPath));
            }

            if (!string.IsNullOrEmpty(_cardLongPicPath) && !spriteDict.ContainsKey(_cardLongPicPath))
            {
                spriteDict.Add(_cardLongPicPath, new SpriteInfo(_cardLongPicPath));
            }

            if (!string.IsNullOrEmpty(_activeSkillIconPath) && !spriteDict.ContainsKey(_activeSkillIconPath))
            {
                spriteDict.Add(_activeSkillIconPath, new SpriteInfo(_activeSkillIconPath));
            }

            if (!string.IsNullOrEmpty(_cutScenePath) && !spriteDict.ContainsKey(_cutScenePath))
            {
                spriteDict.Add(_cutScenePath, new SpriteInfo(_cutScenePath));
            }

            if (!string.IsNullOrEmpty(_accompanySkillResPath) && !spriteDict.ContainsKey(_accompanySkillResPath))
            {
                spriteDict.Add(_accompanySkillResPath, new SpriteInfo(_accompanySkillResPath));
            }

            // Both icon variants are loaded: the passive skill view reads skillIconPath, and the
            // evolution view and effect read skillIconPathUnLock.
            foreach (CardPassiveSkillDataEntry cardPassiveSkillData in _cardPassiveSkillInfoList)
            {
                if (!string.IsNullOrEmpty(cardPassiveSkillData.skillIconPath) && !spriteDict.ContainsKey(cardPassiveSkillData.skillIconPath))
                {
                    spriteDict.Add(cardPassiveSkillData.skillIconPath, new SpriteInfo(cardPassiveSkillData.skillIconPath));
                }

                if (!string.IsNullOrEmpty(cardPassiveSkillData.skillIconPathUnLock) && !spriteDict.ContainsKey(cardPassiveSkillData.skillIconPathUnLock))
                {
                    spriteDict.Add(cardPassiveSkillData.skillIconPathUnLock, new SpriteInfo(cardPassiveSkillData.skillIconPathUnLock));
                }
            }

            foreach (KeyValuePair<int, string> pair in _evolutionNeedCardsPath)
            {
                if (!string.IsNullOrEmpty(pair.Value) && !spriteDict.ContainsKey(pair.Value))
                {
                    spriteDict.Add(pair.Value, new SpriteInfo(pair.Value));
                }
            }

            foreach (KeyValuePair<int, string> pair in _evolutionNeedItemsPath)
            {
                if (!string.IsNullOrEmpty(pair.Value) && !spriteDict.ContainsKey(pair.Value))
                {
                    spriteDict.Add(pair.Value, new SpriteInfo(pair.Value));
                }
            }

            foreach (KeyValuePair<int, string> pair in _overflyNeedCardsPath)
            {
                if (!string.IsNullOrEmpty(pair.Value) && !spriteDict.ContainsKey(pair.Value))
                {
                    spriteDict.Add(pair.Value, new SpriteInfo(pair.Value));
                }
            }

            foreach (KeyValuePair<int, string> pair in _overflyNeedItemsPath)
            {
                if (!string.IsNullOrEmpty(pair.Value) && !spriteDict.ContainsKey(pair.Value))
                {
                    spriteDict.Add(pair.Value, new SpriteInfo(pair.Value));
                }
            }

            foreach (KeyValuePair<int, string> pair in _jingMaiNeedItemsPath)
            {
                if (!string.IsNullOrEmpty(pair.Value) && !spriteDict.ContainsKey(pair.Value))
                {
                    spriteDict.Add(pair.Value, new SpriteInfo(pair.Value));
                }
            }

            foreach (CardPassiveSkillDataEntry cardPassiveSkillData in _cardJingMaiPassiveSkillInfoList)
            {
                if (!string.IsNullOrEmpty(cardPassiveSkillData.skillIconPath) && !spriteDict.ContainsKey(cardPassiveSkillData.skillIconPath))
                {
                    spriteDict.Add(cardPassiveSkillData.skillIconPath, new SpriteInfo(cardPassiveSkillData.skillIconPath));
                }

                if (!string.IsNullOrEmpty(cardPassiveSkillData.skillIconPathUnLock) && !spriteDict.ContainsKey(cardPassiveSkillData.skillIconPathUnLock))
                {
                    spriteDict.Add(cardPassiveSkillData.skillIconPathUnLock, new SpriteInfo(cardPassiveSkillData.skillIconPathUnLock));
                }
            }

            // JingMai cost items are resolved to sprite paths through
            // PlayerContext.GetDetailFromDropItemInfo, and only its first out path is registered
            // as a sprite. A null list skips this step.
            List<ProDropItemInfo> jingMaiNeedItemInfoList = _cardInfo.GetJingMaiNeedItemInforList();
            if (jingMaiNeedItemInfoList != null)
            {
                foreach (ProDropItemInfo info in _cardInfo.GetJingMaiNeedItemInforList())
                {
                    string tempPath = null;
                    string _tempPath = null;
                    bool istemp = false;
                    PlayerContext.GetDetailFromDropItemInfo(info, out tempPath, out _tempPath, ref istemp);
                    if (!string.IsNullOrEmpty(tempPath) && !spriteDict.ContainsKey(tempPath))
                    {
                        spriteDict.Add(tempPath, new SpriteInfo(tempPath));
                    }
                }
            }

        }

        /// <summary>
        /// Adds the body model path to atlasPaths before the base collector runs, so the model
        /// asset is requested in the same batch. OnDynamicResLoadFinished then takes it out of
        /// loadedAssets by the same path.
        /// </summary>
        protected override void CollectAllSpriteResPathForLoadDynamicRes(HashSet<string> atlasPaths,
            Dictionary<string, SpriteInfo> newDict, Dictionary<string, SpriteInfo> oldDict)
        {
            atlasPaths.Add(_characterModelResPath);
            base.CollectAllSpriteResPathForLoadDynamicRes(atlasPaths, newDict, oldDict);
        }

        /// <summary>
        /// Runs when the layers and dynamic resources are all loaded. It pushes the main UI,
        /// character show and enhance effect layers and finds each sub-controller that is still
        /// null, attaching events at that first lookup. It then fills the views with the stored
        /// update parameter and unblocks input. A missing controller throws, so the rest of the
        /// setup does not run.
        /// </summary>
        protected override void OnLoadResComplete()
        {
            Debug.Log("CardInfoUITask::OnLoadResComplete");
            SceneManager sceneManager = SceneManager.instance;
            sceneManager.PushStack(_cardInfoUILayer);
            sceneManager.PushStack(_characterShowLayer);
            sceneManager.PushStack(_enhanceEffectLayer);

            // The character show controller has to be found before the base controller, because
            // the base controller's drag and press events are wired straight to its methods.
            if (_charShowController == null)
            {
                CharacterShowController[] temControllers = _characterShowLayer.GetComponentsInChildren<CharacterShowController>(true);
                if (temControllers.Length == 0)
                {
                    throw new System.Exception("CharacterShowController can not find");
                }
                _charShowController = temControllers[0];
            }

            if (_baseController == null)
            {
                CardInfoUIBaseSubController[] temControllers = _cardInfoUILayer.GetComponentsInChildren<CardInfoUIBaseSubController>(true);
                if (temControllers.Length == 0)
                {
                    throw new System.Exception("CardInfoUIBaseSubController can not find");
                }

                _baseController = temControllers[0];
                // The base controller raises most of the screen's button events. Each maps to an
                // On*Click handler of this task, except character drag and press, which go
                // directly to _charShowController.
                _baseController.eventOnBackButtonClick += OnBackButtonClick;
                _baseController.eventOnCardInfoTabButtonClick += OnCardInfoTabButtonClick;
                _baseController.eventOnCultivationButtonClick += OnCultivationButtonClick;
                _baseController.eventOnLockButtonClick += OnLockButtonClick;
                _baseController.eventOnUnlockButtonClick += OnUnlockButtonClick;

                _baseController.EventOnCharacterShowDrag += _charShowController.OnCharacterDrag;
                _baseController.EventOnCharacterShowPress += _charShowController.OnCharacterShowPress;
                _baseController.EventOnCharacterShowClick += OnCharacterShowClick;

                _baseController.eventOnMainSceneButtonClick += OnMainSceneButtonClick;

                _baseController.eventOnCardBGButtonClick += OnCardBGButtonClick;

                _baseController.eventOnLinkInfoTabButtonClick += OnLinkInfoTabButtonClick;
                _baseController.eventOnPassiveSkillTabButtonClick += OnPassiveSkillTabButtonClick;

                _baseController.eventOnStartEvolutionButtonClick += OnStartEvolutionButtonClick;
                _baseController.eventOnStartEnhanceButtonClick += OnStartEnhanceButtonClick;
                _baseController.eventOnStartAutoEnhanceButtonClick += OnStartAutoEnhanceButtonClick;
                _baseController.eventOnStartOverflyButtonClick += OnStartOverflyButtonClick;

                _baseController.eventOnJingMaiChongXueButtonClick += OnJingMaiChongXueButtonClick;

                _baseController.eventOnEnhanceTabButtonClick += OnEnhanceTabButtonClick;
                _baseController.eventOnEvolutionTabButtonClick += OnEvolutionTabButtonClick;
                _baseController.eventOnOverflyTabButtonClick += OnOverflyTabButtonClick;
                _baseController.eventOnJingMaiTabButtonClick += OnJingMaiTabButtonClick;

                _baseController.eventOnChangeCardButtonClick += OnChangeCardButtonClick;

                // The into-battle button leads to the join-battle handler, which acts on the
                // SetupJoinBattleInfo values.
                _baseController.eventOnIntoBattleButtonClick += OnJoinBattleTeamButtonClick;

                _baseController.eventOnFindButtonClick += OnFindButtonClick;
            }

            if (_detailController == null)
            {
                CardInfoUIDetailSubController[] temControllers = _cardInfoUILayer.GetComponentsInChildren<CardInfoUIDetailSubController>(true);
                if (temControllers.Length == 0)
                {
                    throw new System.Exception("CardInfoUIDetailSubController can not find");
                }
                _detailController = temControllers[0];
            }

            if (_linkInfoController == null)
            {
                CardInfoUILinkInfoSubController[] temControllers = _cardInfoUILayer.GetComponentsInChildren<CardInfoUILinkInfoSubController>(true);
                if (temControllers.Length == 0)
                {
                    throw new System.Exception("CardInfoUILinkInfoSubController can not find");
                }
                _linkInfoController = temControllers[0];
            }

            if (_passiveSkillController == null)
            {
                CardInfoUIPassiveSkillSubController[] temControllers = _cardInfoUILayer.GetComponentsInChildren<CardInfoUIPassiveSkillSubController>(true);
                if (temControllers.Length == 0)
                {
                    throw new System.Exception("CardInfoUIPassiveSkillSubController can not find");
                }
                _passiveSkillController = temControllers[0];
            }

            if (_enhanceController == null)
            {
                CardInfoUIEnhanceSubController[] temControllers = _cardInfoUILayer.GetComponentsInChildren<CardInfoUIEnhanceSubController>(true);
                if (temControllers.Length == 0)
                {
                    throw new System.Exception("CardInfoUIEnhanceSubController can not find");
                }
                _enhanceController = temControllers[0];
            }

            if (_evolutionController == null)
            {
                CardInfoUIEvolutionSubController[] temControllers = _cardInfoUILayer.GetComponentsInChildren<CardInfoUIEvolutionSubController>(true);
                if (temControllers.Length == 0)
                {
                    throw new System.Exception("CardInfoUIEvolutionSubController can not find");
                }
                _evolutionController = temControllers[0];
            }

            // The enhance effect is a PlayTweenEffect on its own layer, not a sub-controller of
            // the main UI layer.
            if (_enhanceEffectController == null)
            {
                PlayTweenEffect[] temControllers = _enhanceEffectLayer.GetComponentsInChildren<PlayTweenEffect>(true);

                if (temControllers.Length == 0)
                {
                    throw new Exception("CardInfoUIEvolutionSubController can not find");
                }

                _enhanceEffectController = temControllers[0];

            }


            if (_overflyController == null)
            {
                CardInfoOverflyUIController[] temControllers = _cardInfoUILayer.GetComponentsInChildren<CardInfoOverflyUIController>(true);
                if (temControllers.Length == 0)
                {
                    throw new System.Exception("CardInfoOverflyUIController can not find");
                }
                _overflyController = temControllers[0];
            }


            // The success effects live on their own layers. Tapping an effect's touch area removes
            // that layer from the stack.
            if (_overflyEffectController == null)
            {
                CardOverflySuccessUIController[] temControllers = _overflyEffectLayer.GetComponentsInChildren<CardOverflySuccessUIController>(true);
                if (temControllers.Length == 0)
                {
                    throw new System.Exception("CardOverflySuccessUIController can not find");
                }
                _overflyEffectController = temControllers[0];

                _overflyEffectController.eventOnTouchAreaClick += OnOverflyEffectTouchAreaClick;

            }
            if (_evolutionEffectController == null)
            {
                CardEvolutionSuccessUIController[] temControllers = _evolutionEffectLayer.GetComponentsInChildren<CardEvolutionSuccessUIController>(true);
                if (temControllers.Length == 0)
                {
                    throw new System.Exception("CardEvolutionSuccessUIController can not find");
                }
                _evolutionEffectController = temControllers[0];

                _evolutionEffectController.eventOnTouchAreaClick += OnEvolutionEffectTouchAreaClick;
            }

            // The JingMai sub-windows report their button clicks back here. Each handler shows or
            // hides one window on the same controller.
            if (_jingMaiController == null)
            {
                CardInfoJingMaiUIController[] temControllers = _cardInfoUILayer.GetComponentsInChildren<CardInfoJingMaiUIController>(true);

                if (temControllers.Length == 0)
                {
                    throw new System.Exception("CardEvolutionSuccessUIController can not find");
                }
                _jingMaiController = temControllers[0];

                _jingMaiController.EventOnJingMaiInfoButtonClick += _jingMaiController_EventOnJingMaiInfoButtonClick;
                _jingMaiController.EventOnJingMaiPropretyAddButtonClick += _jingMaiController_EventOnJingMaiPropretyAddButtonClick;
                _jingMaiController.EventOnJingMaiRewardButtonClick += _jingMaiController_EventOnJingMaiRewardButtonClick;
                _jingMaiController.EventOnJinMaiRewardCloseButtonClick += _jingMaiController_EventOnJinMaiRewardCloseButtonClick;
                _jingMaiController.EventOnPropratyAddCloseButtonClick += _jingMaiController_EventOnPropratyAddCloseButtonClick;
                _jingMaiController.EventOnJingMaiConfirmButtonClick += _jingMaiController_EventOnJingMaiConfirmButtonClick;
                _jingMaiController.EventOnJingMaiAllClearCloseButtonClick += _jingMaiController_EventOnJingMaiAllClearCloseButtonClick;
                _jingMaiController.EventOnJinMaiInfoUICloseButtonClick += _jingMaiController_EventOnJinMaiInfoUICloseButtonClick;
            }

            // _storedUpdateViewParam carries extras such as the ChongXue marker added by
            // AddStoredUpdateViewParam in the catalogClear branch.
            UpdateDynamicDataToView(_storedUpdateViewParam);

            // Input is unblocked only after the views are filled, so clicks handled after this
            // point find every controller set.
            UnblockUIInput();
        }

        /// <summary>
        /// Takes the finished load task and finds the body model in loadedAssets by
        /// _characterModelResPath. It instantiates a copy and keeps it in _characterModel before
        /// handing the task to the base handler. Lookup and type problems are logged with the path.
        /// </summary>
        protected override void OnDynamicResLoadFinished(Task task)
        {
            LoadAssetsTask oAssetTask = task as LoadAssetsTask;
            if (oAssetTask == null)
            {
                Debug.LogError("Unexpected task.");
                return;
            }

            UnityEngine.Object asset = null;
            if (!oAssetTask.loadedAssets.TryGetValue(_characterModelResPath, out asset))
            {
                Debug.LogError(new object[] { "loadedAssets.TryGetValue fail", _cardInfo.ConfAvatarInfo.BodyModelRes });
            }

            GameObject model = asset as GameObject;

            if (model == null)
            {
                Debug.LogError(new object[] { "Can't get gameobject from asset ", _characterModelResPath });
            }

            model = UnityEngine.Object.Instantiate(model) as GameObject;

            if (model.GetComponent<PMCharacterController>() == null)
            {
                Debug.LogError(new object[] { "Can't get Model from gameobject ", _characterModelResPath });
            }

            // The instance, not the loaded asset, is what the character show controller displays.
            _characterModel = model;

            base.OnDynamicResLoadFinished(task);
        }

        /// <summary>
        /// When a layer reports LoadOk while the task is not stopped, this handler is detached from
        /// that layer so it does not receive its events again. Every layer event then ends in the
        /// same completeness check, so OnLoadResComplete runs only when CheckLoadResComplete sees
        /// all parts loaded.
        /// </summary>
        protected override void OnLayerLoadFinished(string layerName, string eventName, string param)
        {
            if (layerName == _cardInfoUILayer.name && eventName == ScreenLayerEvent.LoadOk
                && state != TaskState.Stopped)
            {
                _cardInfoUILayer.events -= OnLayerLoadFinished;
            }
            if (layerName == _characterShowLayer.name && eventName == ScreenLayerEvent.LoadOk
                && state != TaskState.Stopped)
            {
                _characterShowLayer.events -= OnLayerLoadFinished;
            }
            if (layerName == _enhanceEffectLayer.name && eventName == ScreenLayerEvent.LoadOk
                && state != TaskState.Stopped)
            {
                _enhanceEffectLayer.events -= OnLayerLoadFinished;
            }
            if (layerName == _overflyEffectLayer.name && eventName == ScreenLayerEvent.LoadOk
                && state != TaskState.Stopped)
            {
                _overflyEffectLayer.events -= OnLayerLoadFinished;
            }
            if (layerName == _evolutionEffectLayer.name && eventName == ScreenLayerEvent.LoadOk
                && state != TaskState.Stopped)
            {
                _evolutionEffectLayer.events -= OnLayerLoadFinished;
            }

            if (CheckLoadResComplete())
            {
                OnLoadResComplete();
            }
        }

        /// <summary>
        /// True only when all five layers report isLoaded and _isDynamicResLoaded is set.
        /// </summary>
        protected override bool CheckLoadResComplete()
        {
            return (_cardInfoUILayer.isLoaded && _characterShowLayer.isLoaded &&
                    _isDynamicResLoaded && _overflyEffectLayer.isLoaded && _enhanceEffectLayer.isLoaded && _evolutionEffectLayer.isLoaded);
        }

        /// <summary>
        /// Reads and writes the base class _uiLayer, so base code that works with _uiLayer operates
        /// on the card info layer.
        /// </summary>
        QuaterexScreenLayer _cardInfoUILayer
        {
            set
            {
                this._uiLayer = value;
            }
            get
            {
                return this._uiLayer;
            }
        }

        /// <summary>
        /// Reads and writes the base class _uiCtrl. The getter casts with as, so it yields null if
        /// _uiCtrl holds a controller of another type.
        /// </summary>
        CardInfoUIBaseSubController _baseController
        {
            get
            {
                return this._uiCtrl as CardInfoUIBaseSubController;
            }
            set
            {
                this._uiCtrl = value;
            }
        }

        /// <summary>
        /// Fills the always-visible header: attack, HP, level, evolution and overfly levels, name,
        /// lock state and card art. The visible button set comes from _loadButtons, and the second
        /// argument is false for a card with instance id 0.
        /// </summary>
        private void UpdateCardBaseDataToView()
        {
            _baseController.SetAttackValue(_cardInfo.Attack);
            // This pattern recurs throughout: an empty path becomes a null sprite, and any other
            // path is read from _spriteDict by indexer.
            _baseController.SetCardBackground(string.IsNullOrEmpty(_cardPicPath) ? null : _spriteDict[_cardPicPath]);
            _baseController.SetCardEvolutionInfo(_cardInfo.EvolutionLevel);
            _baseController.SetCardHPValue(_cardInfo.HPMax);
            _baseController.SetCardLVValue(_cardInfo.Level);
            _baseController.SetCardName(_cardInfo.CardName);
            _baseController.SetOverflyLevel(_cardInfo.OverFlyLevel);
            _baseController.SetCardLock(_cardInfo.IsLock);
            _baseController.SetVisibleButtons(_loadButtons, _cardInstanceId != 0);
        }

        /// <summary>
        /// Fills the detail tab from _cardInfo. When the card has no accompany skill, all three
        /// accompany fields are set to null. The accompany icon falls back to null if its path was
        /// not loaded.
        /// </summary>
        private void UpdateCardDetailDataToView()
        {
            _detailController.SetCardName(_cardInfo.CardName);
            _detailController.SetCardActiveSkillName(_cardInfo.GetActiveSkillName());
            _detailController.SetCharDesc(_cardInfo.GetCardDescription());
            _detailController.SetCardLevel(_cardInfo.Level);
            _detailController.SetCardCurrentExp(_cardInfo.Exp, _cardInfo.GetCurrentLevelMaxExp());
            _detailController.SetCardProfession(_cardInfo.GetCardProfessionName());
            _detailController.SetSubStar(_cardInfo.SubStar);
            _detailController.SetOverflyLevel(_cardInfo.OverFlyLevel);
            _detailController.SetEvolutionLevel(_cardInfo.EvolutionLevel);
            _detailController.SetCardSkillBallInfo(string.IsNullOrEmpty(_activeSkillIconPath) ? null : _spriteDict[_activeSkillIconPath]);
            _detailController.SetCardSkillCostInfo(_cardInfo.GetSkillBallCostCount());
            _detailController.SetCardSkillDescriptionInfo(_cardInfo.GetActiveSkillDesc());
            _detailController.SetIllustrationNameLabel(_cardInfo.ConfCardInfo.PainterName);

            ConfPassiveSkillInfo tempAccompanySkillInfo = _cardInfo.GetAccompanySkillInfo();
            if (tempAccompanySkillInfo == null)
            {
                _detailController.SetAccompanySkillFunction(null);
                _detailController.SetAccompanySkillName(null);
                _detailController.SetAccompanySkillIcon(null);
            }
            else
            {
                _detailController.SetAccompanySkillFunction(tempAccompanySkillInfo.SkillDesc);
                _detailController.SetAccompanySkillName(tempAccompanySkillInfo.SkillName);

                SpriteInfo tempSpriteInfo = null;
                if (_spriteDict.TryGetValue(_accompanySkillResPath, out tempSpriteInfo))
                {
                    _detailController.SetAccompanySkillIcon(tempSpriteInfo);
                }
                else
                {
                    _detailController.SetAccompanySkillIcon(null);
                }
            }
        }
        /// <summary>
        /// Builds lock flags for three kinds of link. Equip and kongfu links pair the config list
        /// with the card's runtime list by index, and a null runtime entry means locked. A card
        /// link is unlocked when the config link looked up by id is == to one in
        /// m_CardCardlinkList. Example: with three config equip links and m_EquiplinkList as [x,
        /// null, y], the lock flags are false, true, false.
        /// </summary>
        private void UpdateCardLinkDataToView()
        {
            List<KeyValuePair<CardInfoEquipLink, bool>> _cardEquipLinkLockState = new List<KeyValuePair<CardInfoEquipLink, bool>>();
            List<KeyValuePair<CardInfoKongfuLink, bool>> _cardKongfuLinkLockState = new List<KeyValuePair<CardInfoKongfuLink, bool>>();
            List<KeyValuePair<ConfCardLinkInfo, bool>> _cardCardLinkLockState = new List<KeyValuePair<ConfCardLinkInfo, bool>>();

            for (int i = 0; i < _cardInfo.ConfCardInfo.EquipLink.Count; i++)
            {
                CardInfoEquipLink temEquipLink = _cardInfo.ConfCardInfo.EquipLink[i];
                // Indexes m_EquiplinkList by the config position, so it must have at least as many
                // entries as the config EquipLink list. The kongfu loop has the same requirement.
                bool isLock = _cardInfo.m_EquiplinkList[i] == null ? true : false;
                _cardEquipLinkLockState.Add(
                    new KeyValuePair<CardInfoEquipLink, bool>(temEquipLink, isLock)
                    );
            }

            for (int i = 0; i < _cardInfo.ConfCardInfo.KongfuLink.Count; i++)
            {
                CardInfoKongfuLink temKongfulink = _cardInfo.ConfCardInfo.KongfuLink[i];
                bool isLock = _cardInfo.m_KongfulinkList[i] == null ? true : false;
                _cardKongfuLinkLockState.Add(
                    new KeyValuePair<CardInfoKongfuLink, bool>(temKongfulink, isLock)
                    );
            }

            for (int i = 0; i < _cardInfo.ConfCardInfo.CardLink.Count; i++)
            {
                ConfCardLinkInfo temLink = LogicDataHelper.ConfigDataLoader.GetCardLinkInfo(_cardInfo.ConfCardInfo.CardLink[i]);
                bool isLock = true;

                foreach (ConfCardLinkInfo _tempLink in _cardInfo.m_CardCardlinkList)
                {
                    if (_tempLink == temLink)
                    {
                        isLock = false;
                        break;
                    }
                }

                _cardCardLinkLockState.Add(
                    new KeyValuePair<ConfCardLinkInfo, bool>(temLink, isLock)
                    );
            }

            this._linkInfoController.SetCardLinkInfo(
                _cardEquipLinkLockState,
                _cardKongfuLinkLockState,
                _cardCardLinkLockState
                );
            this._linkInfoController.SetCardName(_cardInfo.CardName);
        }
        /// <summary>
        /// Maps each passive skill id to the sprite of its skillIconPath and passes the map, the
        /// list and the current evolution level to the view. Skill ids must be distinct, because
        /// Dictionary.Add throws on a repeated key.
        /// </summary>
        private void UpdateCardPassiveSkillDataToView()
        {
            Dictionary<int, SpriteInfo> _passiveSkillIconData = new Dictionary<int, SpriteInfo>();
            foreach (CardPassiveSkillDataEntry cardPassiveSkillData in _cardPassiveSkillInfoList)
            {
                _passiveSkillIconData.Add(
                    cardPassiveSkillData.skillId,
                    string.IsNullOrEmpty(cardPassiveSkillData.skillIconPath) ? null : _spriteDict[cardPassiveSkillData.skillIconPath]
                    );
            }

            this._passiveSkillController.UpdatePassiveSkills(_cardPassiveSkillInfoList, _passiveSkillIconData, _cardInfo.EvolutionLevel);
        }

        /// <summary>
        /// GetNextLevelProperties returns true at the top level. The next values are then passed as
        /// null, so only current values are shown. Otherwise the code feeds the first out value to
        /// HP and the second to attack, and the level preview is Level + 1.
        /// </summary>
        private void UpdateCardEnhanceDataToView()
        {
            int newValue, nextValue;
            bool isTopLevelProperty = _cardInfo.GetNextLevelProperties(out newValue, out nextValue);

            if (isTopLevelProperty)
            {
                _enhanceController.SetATKValue(_cardInfo.Attack, null);
                _enhanceController.SetHpValue(_cardInfo.HPMax, null);
                _enhanceController.SetEnhanceValue(_cardInfo.Level, null);
            }
            else
            {
                _enhanceController.SetATKValue(_cardInfo.Attack, nextValue);
                _enhanceController.SetHpValue(_cardInfo.HPMax, newValue);
                _enhanceController.SetEnhanceValue(_cardInfo.Level, _cardInfo.Level + 1);
            }

            _enhanceController.SetCardName(_cardInfo.CardName);
            // Shows the player's legacy points against the cost of the next level.
            // OnStartEnhanceButtonClick compares the same two numbers.
            _enhanceController.SetLiLianValue(GameClient.instance.playerContext.legacyPoint, _cardInfo.GetCurrentLevelUpNeedLegacy());
            _enhanceController.SetLevelInfo(_cardInfo.Level, _cardInfo.GetCurrentMaxLevel());
            _enhanceController.SetCurrentProgress(_cardInfo.Exp, _cardInfo.GetCurrentLevelMaxExp());
        }

        /// <summary>
        /// Fills the evolution tab and recomputes the two evolution flags. Item requirements come
        /// before card requirements in three parallel lists (sprite, owned-and-needed counts,
        /// type-and-id), so index i describes the same requirement in each list. A requirement is
        /// short when owned &lt; needed. For example, owning 3 of an item needed 5 times gives the
        /// pair (3, 5) and sets the item flag to false.
        /// </summary>
        private void UpdateCardEvolutionDataToView()
        {
            int newValue;
            int nextValue;

            bool isTopLevelProperty = _cardInfo.GetNextEvolutionLevelProperties(out newValue, out nextValue);
            _evolutionController.SetCardName(_cardInfo.CardName);
            ConfCardEvolutionCost evolveCostInfo = _cardInfo.GetEvolutionCostInfo();
            // A missing cost entry is passed as null money.
            _evolutionController.SetCostMoney(GameClient.instance.playerContext.gameMoney, evolveCostInfo == null ? (int?)null : evolveCostInfo.GameMoney);
            _evolutionController.SetEvolutionNeedLevel(_cardInfo.Level, _cardInfo.GetEvolutionNeedLevel());
            _evolutionController.SetRequireFlyLevel(_cardInfo.OverFlyLevel, _cardInfo.GetEvolutionNeedOverFlyLevel());

            List<SpriteInfo> spriteInfoList = new List<SpriteInfo>();
            List<KeyValuePair<uint, uint>> numberOfNeedList = new List<KeyValuePair<uint, uint>>();
            List<KeyValuePair<ItemType, int>> idOfNeedList = new List<KeyValuePair<ItemType, int>>();

            // Only the requirements for exactly the current evolution level are shown, although
            // the cache step mapped icons for this level and the levels above.
            if (_cardInfo.evolutionNeedItems.ContainsKey(_cardInfo.EvolutionLevel))
            {
                bool isEnoughItem = true;

                foreach (KeyValuePair<int, uint> pair in _cardInfo.evolutionNeedItems[_cardInfo.EvolutionLevel])
                {
                    // Ids that got no icon entry in the cache step are left out of the lists and
                    // out of the flag check.
                    if (_evolutionNeedItemsPath.ContainsKey(pair.Key))
                    {
                        spriteInfoList.Add(string.IsNullOrEmpty(_evolutionNeedItemsPath[pair.Key]) ? null : _spriteDict[_evolutionNeedItemsPath[pair.Key]]);

                        KeyValuePair<uint, uint> pair2 = new KeyValuePair<uint, uint>(
                            GameClient.instance.playerContext.GetItemCountById(pair.Key), pair.Value);

                        numberOfNeedList.Add(pair2);

                        KeyValuePair<ItemType, int> pair3 = new KeyValuePair<ItemType, int>(ItemType.ITEM_TYPE_ITEM, pair.Key);
                        idOfNeedList.Add(pair3);

                        if (pair2.Key < pair2.Value)
                        {
                            isEnoughItem = false;
                        }
                    }
                }
                _hasEnoughItemForEvolution = isEnoughItem;
            }

            if (_cardInfo.evolutionNeedCards.ContainsKey(_cardInfo.EvolutionLevel))
            {
                bool isEnoughCard = true;

                foreach (KeyValuePair<int, uint> pair in _cardInfo.evolutionNeedCards[_cardInfo.EvolutionLevel])
                {
                    if (_evolutionNeedCardsPath.ContainsKey(pair.Key))
                    {
                        spriteInfoList.Add(string.IsNullOrEmpty(_evolutionNeedCardsPath[pair.Key]) ? null : _spriteDict[_evolutionNeedCardsPath[pair.Key]]);
                        // The owned card count comes from GetUnEquipedAndUnlockCardCountById with
                        // this card passed in, while item counts come from GetItemCountById.
                        KeyValuePair<uint, uint> pair2 = new KeyValuePair<uint, uint>(
                            GameClient.instance.playerContext.GetUnEquipedAndUnlockCardCountById(pair.Key, _cardInfo), pair.Value);
                        numberOfNeedList.Add(pair2);

                        KeyValuePair<ItemType, int> pair3 = new KeyValuePair<ItemType, int>(ItemType.ITEM_TYPE_CARD, pair.Key);
                        idOfNeedList.Add(pair3);

                        if (pair2.Key < pair2.Value)
                        {
                            isEnoughCard = false;
                        }
                    }
                }
                _hasEnoughCardForEvolution = isEnoughCard;
            }

            // Picks the first skill in list order whose unlockEvolution is above the current
            // level. If it unlocks at the very next level, the next-evolution view is used;
            // otherwise the more-evolutions view gets its unlock level, and with none left the top
            // view is shown. Example: at level 2, with skills unlocking at 1, 4 and 5, the level 4
            // entry is chosen, and because 4 is not 3, SetMoreEvolutionsUnlockSkill receives 4.
            bool foundNextUnlockPassiveSkill = false;
            foreach (CardPassiveSkillDataEntry data in _cardPassiveSkillInfoList)
            {
                if (data.unlockEvolution > _cardInfo.EvolutionLevel)
                {
                    _nextUnlockPassiveSkill = data;
                    foundNextUnlockPassiveSkill = true;
                    break;
                }
            }
            if (!foundNextUnlockPassiveSkill)
            {
                _nextUnlockPassiveSkill = null;
            }

            _evolutionController.SetNeedItemsAndCards(spriteInfoList, numberOfNeedList, idOfNeedList);
            // The same click handler serves the evolution and the overfly requirement slots.
            _evolutionController.RegNeedItemButtonEvent(OnEvolutionNeedItemButtonClick);

            if (_nextUnlockPassiveSkill != null)
            {
                if (_nextUnlockPassiveSkill.unlockEvolution == _cardInfo.EvolutionLevel + 1)
                {
                    _evolutionController.SetNextEvolutionUnlockSkill(
                        string.IsNullOrEmpty(_nextUnlockPassiveSkill.skillIconPathUnLock) ? null : _spriteDict[_nextUnlockPassiveSkill.skillIconPathUnLock],
                        _nextUnlockPassiveSkill.skillName,
                        _nextUnlockPassiveSkill.skilldescription
                        );
                }
                else
                {
                    _evolutionController.SetMoreEvolutionsUnlockSkill(
                        string.IsNullOrEmpty(_nextUnlockPassiveSkill.skillIconPathUnLock) ? null : _spriteDict[_nextUnlockPassiveSkill.skillIconPathUnLock],
                        _nextUnlockPassiveSkill.skillName,
                        _nextUnlockPassiveSkill.unlockEvolution,
                        _nextUnlockPassiveSkill.skilldescription
                        );
                }
            }
            else
            {
                _evolutionController.SetTopEvolutionUnlockSkill();
            }
        }


        /// <summary>
        /// The overfly counterpart of the evolution update. It shows current and next attack and
        /// HP, the overfly level out of the template's cost list count, and the money cost. It also
        /// shows the item and card requirements for exactly the current overfly level and sets the
        /// two overfly flags by the same owned &lt; needed rule.
        /// </summary>
        private void UpdateOverflyDataToView()
        {
            _overflyController.SetCardName(_cardInfo.CardName);
            int newValue;
            int nextValue;
            bool isTopLevelOverflyProperty = _cardInfo.GetNextOverFlyLevelProperties(out newValue, out nextValue);
            if (isTopLevelOverflyProperty)
            {
                _overflyController.SetAttackValue(_cardInfo.Attack, null);
                _overflyController.SetHpValue(_cardInfo.HPMax, null);
            }
            else
            {
                _overflyController.SetAttackValue(_cardInfo.Attack, nextValue);
                _overflyController.SetHpValue(_cardInfo.HPMax, newValue);
            }
            // The maximum overfly level shown is the number of entries in EvolutionCostIdList. The
            // overfly success effect uses the same count.
            _overflyController.SetOverflyLevel(_cardInfo.OverFlyLevel, _cardInfo.confCardOverFlyTemplate.EvolutionCostIdList.Count);
            ConfCardEvolutionCost overflyCostInfo = _cardInfo.GetOverflyCostInfo();
            _overflyController.SetCostMoney(GameClient.instance.playerContext.gameMoney, overflyCostInfo == null ? (int?)null : overflyCostInfo.GameMoney);


            List<SpriteInfo> spriteInfoList = new List<SpriteInfo>();
            List<KeyValuePair<uint, uint>> numberOfNeedList = new List<KeyValuePair<uint, uint>>();
            List<KeyValuePair<ItemType, int>> idOfNeedList = new List<KeyValuePair<ItemType, int>>();
            if (_cardInfo.overflyNeedItems.ContainsKey(_cardInfo.OverFlyLevel))
            {
                bool isEnoughItem = true;
                foreach (KeyValuePair<int, uint> pair in _cardInfo.overflyNeedItems[_cardInfo.OverFlyLevel])
                {
                    if (_overflyNeedItemsPath.ContainsKey(pair.Key))
                    {
                        spriteInfoList.Add(string.IsNullOrEmpty(_overflyNeedItemsPath[pair.Key]) ? null : _spriteDict[_overflyNeedItemsPath[pair.Key]]);

                        KeyValuePair<uint, uint> pair2 = new KeyValuePair<uint, uint>(
                            GameClient.instance.playerContext.GetItemCountById(pair.Key), pair.Value);
                        numberOfNeedList.Add(pair2);

                        KeyValuePair<ItemType, int> pair3 = new KeyValuePair<ItemType, int>(ItemType.ITEM_TYPE_ITEM, pair.Key);
                        idOfNeedList.Add(pair3);

                        if (pair2.Key < pair2.Value)
                        {
                            isEnoughItem = false;
                        }
                    }
                }
                _hasEnoughItemForOverfly = isEnoughItem;
            }

            if (_cardInfo.overflyNeedCards.ContainsKey(_cardInfo.OverFlyLevel))
            {
                bool isEnoughCard = true;
                foreach (KeyValuePair<int, uint> pair in _cardInfo.overflyNeedCards[_cardInfo.OverFlyLevel])
                {
                    if (_overflyNeedCardsPath.ContainsKey(pair.Key))
                    {
                        spriteInfoList.Add(string.IsNullOrEmpty(_overflyNeedCardsPath[pair.Key]) ? null : _spriteDict[_overflyNeedCardsPath[pair.Key]]);
                        KeyValuePair<uint, uint> pair2 = new KeyValuePair<uint, uint>(
                            GameClient.instance.playerContext.GetUnEquipedAndUnlockCardCountById(pair.Key, _cardInfo), pair.Value);
                        numberOfNeedList.Add(pair2);

                        KeyValuePair<ItemType, int> pair3 = new KeyValuePair<ItemType, int>(ItemType.ITEM_TYPE_CARD, pair.Key);
                        idOfNeedList.Add(pair3);

                        if (pair2.Key < pair2.Value)
                        {
                            isEnoughCard = false;
                        }
                    }
                }
                _hasEnoughCardForOverfly = isEnoughCard;
            }

            // The overfly controller takes the lists in id, count, sprite order, while the
            // evolution controller takes sprite, count, id.
            _overflyController.SetNeedItems(idOfNeedList,numberOfNeedList, spriteInfoList);
            _overflyController.RegNeedItemButtonEvent(OnEvolutionNeedItemButtonClick);
        }

        /// <summary>
        /// Fills the JingMai property summary with four totals from CalcPropertiesFromXueWei and
        /// rebuilds its passive skill list: the list is cleared, set to the no-skill state, then
        /// given one row per skill. The unlock icon is read by indexer, which needs the path
        /// registered from _cardJingMaiPassiveSkillInfoList.
        /// </summary>
        private void SetJingMaiPropertyAdd()
        {
            _jingMaiController.SetJingMaiPropertyAddInfo(
                _cardInfo.CalcPropertiesFromXueWei(PropertiesId.ADDITION_SSPRITE_ATK_MAXVALUE),
                _cardInfo.CalcPropertiesFromXueWei(PropertiesId.ADDITION_SSPRITE_HP_MAXVALUE),
                _cardInfo.CalcPropertiesFromXueWei(PropertiesId.ADDITION_SSPRITE_LEGION_ATK_MAXVALUE),
                _cardInfo.CalcPropertiesFromXueWei(PropertiesId.ADDITION_SSPRITE_LEGION_HP_MAXVALUE)
                );

            List<ConfPassiveSkillInfo> tSkillList = _cardInfo.GetJingMaiPassiveSkillIDList();
            _jingMaiController.ClearPassiveSkill();

            _jingMaiController.SetPassiveSkillInfoNoHave();

            foreach (ConfPassiveSkillInfo tSi in tSkillList)
            {
                SpriteInfo tSpriteInfo = _spriteDict[tSi.SkillUnlockIcon];
                string skillNameStr = tSi.SkillName;
                string skillDescription = tSi.SkillDesc;

                _jingMaiController.SetPassiveSkillInfo(tSpriteInfo, skillNameStr, skillDescription);
            }

        }

        /// <summary>
        /// Builds the JingMai reward list. The reward point is confNextCardJinMaiChongXueInfo when
        /// it is set. Otherwise it is the point for XueweiId, or the next point on the map when
        /// XueweiId is 0. The lists filled by GetJingMaiCatalogReward are parallel, so row i takes
        /// its property, name and catalog id from index i, while every row gets the same ChongID.
        /// </summary>
        private void SetJingMaiReward()
        {
            ConfCardJinMaiChongXueInfo tCardJinMaiChongXueInfo;
            if (_cardInfo.XueweiId != 0)
            {
                tCardJinMaiChongXueInfo = LogicDataHelper.ConfigDataLoader.GetCardJinMaiChongXueInfo((int)_cardInfo.XueweiId);
            }
            else
            {
                tCardJinMaiChongXueInfo = LogicDataHelper.ConfigDataLoader.GetCardJinMaiChongXueInfo(_cardInfo.GetNextJingMaiChongXueIDOnMap());
            }
            ConfCardJinMaiChongXueInfo tRewardChongXueInfo = _cardInfo.confNextCardJinMaiChongXueInfo ?? tCardJinMaiChongXueInfo;



            List<PropertiesId> propertyIdsList = new List<PropertiesId>();
            List<Int32> propertyValueList = new List<int>();
            List<String> catalogNameList = new List<string>();
            List<Int32> catalogIdList = new List<int>();
            _cardInfo.GetJingMaiCatalogReward(ref propertyIdsList, ref propertyValueList, ref catalogNameList, ref catalogIdList);

            List<String> propertyStringList = new List<String>();
            List<jingMaiRewardInfo> tInfoList = new List<jingMaiRewardInfo>();

            for (int i = 0; i < propertyIdsList.Count; i++)
            {
                propertyStringList.Add(PlayerContext.GetPropertiesNameStr(propertyIdsList[i], propertyValueList[i]));

                jingMaiRewardInfo tInfo = new jingMaiRewardInfo();
                tInfo.propertyStr = PlayerContext.GetPropertiesNameStr(propertyIdsList[i], propertyValueList[i]);
                tInfo.Name = catalogNameList[i];
                tInfo.ChongID = tRewardChongXueInfo.CatalogId;
                tInfo.JingMaiID = catalogIdList[i];

                tInfoList.Add(tInfo);
            }


            _jingMaiController.SetJingMaiRewardListInfo(tInfoList, tRewardChongXueInfo.JinMaiId);

            ConfPassiveSkillInfo tSkillInfo = LogicDataHelper.ConfigDataLoader.
                GetPassiveSkillInfo(tRewardChongXueInfo.CatalogSkillId);
            // With no lock icon, the unlock icon is read by indexer. Otherwise TryGetValue leaves
            // the sprite null when that icon was not loaded.
            if (string.IsNullOrEmpty(tSkillInfo.SkillLockIcon))
            {
                _jingMaiController.SetJingMaiRewardSkillInfo(_spriteDict[tSkillInfo.SkillUnlockIcon],
                    tSkillInfo.SkillDesc, tSkillInfo.SkillName);
            }
            else
            {
                SpriteInfo temInfo = null;
                _spriteDict.TryGetValue(tSkillInfo.SkillUnlockIcon, out temInfo);
                _jingMaiController.SetJingMaiRewardSkillInfo(temInfo, tSkillInfo.SkillDesc, tSkillInfo.SkillName);
            }

            _jingMaiController.SetJingMarRewardChongNum(tRewardChongXueInfo.CatalogId);
        }


        /// <summary>
        /// Refreshes the JingMai tab. It first re-reads the next ChongXue point from the map into
        /// _cardInfo, because the name, requirement and label steps below and SetJingMaiReward all
        /// read it. When every point is cleared, the property window is hidden and renaming is
        /// disabled. Otherwise the requirements, XueWei names and property labels are shown. A
        /// param containing "[ChongXueOperation]" passes true to UpdateXueWeiInfo.
        /// </summary>
        private void UpdateJingMaiDataToView(string param = "")
        {
            _cardInfo.confNextCardJinMaiChongXueInfo = LogicDataHelper.ConfigDataLoader.
                GetCardJinMaiChongXueInfo(_cardInfo.GetNextJingMaiChongXueIDOnMap());

            _jingMaiController.SetJingMaiName(_cardInfo.confNextCardJinMaiChongXueInfo == null ? string.Empty : _cardInfo.confNextCardJinMaiChongXueInfo.JinMaiName);
            _jingMaiController.SetJingMaiZhenQiCount(GameClient.instance.playerContext.Zhenqi);

            if (_cardInfo.isAllClearJingMai())
            {
                _jingMaiController.SetJingMaiAllClear(true);
                SetJingMaiPropertyAdd();
                SetJingMaiReward();
                _jingMaiController.HideJingMaiPropertyAdd();
                _jingMaiController.SetXueweiChangeNameValid(false);
            }
            else
            {
                _jingMaiController.SetJingMaiAllClear(false);

                // The bool tells whether the card's evolution level already meets the point's
                // NeedEvolutionLevel.
                _jingMaiController.SetJingMaiNeddEvolutionLevel(_cardInfo.confNextCardJinMaiChongXueInfo.NeedEvolutionLevel, (_cardInfo.EvolutionLevel >= _cardInfo.confNextCardJinMaiChongXueInfo.NeedEvolutionLevel));

                _jingMaiController.SetJingMaiMaxNeedCount(_cardInfo.GetNextJingMaiChongXueCount());

                List<ProDropItemInfo> jingMaiNeedItemInfoList = _cardInfo.GetJingMaiNeedItemInforList();

                if (jingMaiNeedItemInfoList != null)
                {
                    _jingMaiController.SetXueWeiNeedItemList(jingMaiNeedItemInfoList, _spriteDict);
                }

                // Four names around the current point: the previous one, the current one, and the
                // next two.
                String lastXueWeiName = _cardInfo.GetLastXueWeiName();
                String currentXueWeiName = _cardInfo.GetCurrentJingMaiXueWeiName();
                String nextXueWeiName1 = _cardInfo.GetNextCountXueWeiName(1);
                String nextXueWeiName2 = _cardInfo.GetNextCountXueWeiName(2);

                _jingMaiController.UpdateXueWeiInfo(lastXueWeiName, currentXueWeiName, nextXueWeiName1, nextXueWeiName2, param.Contains("[ChongXueOperation]"));

                // One label shows the XueWei property gain and the other the JinMai property gain,
                // each formatted by PlayerContext.GetPropertiesNameStr.
                String propratyAddStr = PlayerContext.GetPropertiesNameStr(_cardInfo.confNextCardJinMaiChongXueInfo.XueWeiPropertiesId, _cardInfo.confNextCardJinMaiChongXueInfo.XueWeiPropertiesValue);
                _jingMaiController.SetJingMaiPropratyAddLabel(propratyAddStr);

                String MaxpropratyAddStr = PlayerContext.GetPropertiesNameStr(_cardInfo.confNextCardJinMaiChongXueInfo.JinMaiPropertiesId, _cardInfo.confNextCardJinMaiChongXueInfo.JinMaiPropertiesValue);
                _jingMaiController.SetJingMaiMaxPropratyAddLabel(MaxpropratyAddStr);

                SetJingMaiPropertyAdd();
                SetJingMaiReward();
            }
        }

        /// <summary>
        /// Full view refresh. All seven views are filled in a fixed order, with JingMai last
        /// because it alone receives param. The tab for _mode is then selected and the character
        /// shown or hidden to match. After that the model goes to the show controller, and a user
        /// guide bound to this screen may start. A _mode other than the six handled leaves the
        /// frames as they were.
        /// </summary>
        protected override void UpdateDynamicDataToViewImpl(string param = "")
        {
            // UpdateCardData
            UpdateCardBaseDataToView();
            UpdateCardDetailDataToView();
            UpdateCardLinkDataToView();
            UpdateCardPassiveSkillDataToView();
            UpdateCardEnhanceDataToView();
            UpdateCardEvolutionDataToView();
            UpdateOverflyDataToView();

            UpdateJingMaiDataToView(param);

            // DetailInfo, Enhance and Evolution show the 3D character; LinkInfo, Overfly and
            // JingMai hide it.
            if (_mode == "DetailInfo")
            {
                _baseController.SetFrameGroupForDetail();
                _baseController.SetCardInfoTabSelected();

                _charShowController.gameObject.SetActive(true);

            }
            else if (_mode == "LinkInfo")
            {
                _baseController.SetFrameGroupForLinkInfo();
                _baseController.SetLinkInfoTabSelected();

                _charShowController.gameObject.SetActive(false);
            }
            else if (_mode == "Enhance")
            {
                _baseController.SetFrameGroupForEnhance();
                _baseController.SetEnhanceTabSelected();

                _charShowController.gameObject.SetActive(true);
            }
            else if (_mode == "Evolution")
            {
                _baseController.SetFrameGroupForEvolution();
                _baseController.SetEvolutionTabSelected();

                _charShowController.gameObject.SetActive(true);
            }
            else if (_mode == "Overfly")
            {
                _baseController.SetFrameGroupForOverfly();
                _baseController.SetOverflyTabSelected();

                _charShowController.gameObject.SetActive(false);
            }
            else if (_mode == "JingMai")
            {
                _baseController.SetFrameGroupForJingMai();
                _baseController.SetJingMaiTabSelected();
                _charShowController.gameObject.SetActive(false);
            }

            // UpdateBody
            Dictionary<string, GameObject> charBodyDic = new Dictionary<string, GameObject>();
            // The show controller receives a one-entry map from BodyModelRes to the instanced
            // model, then shows that key.
            charBodyDic.Add(_cardInfo.ConfAvatarInfo.BodyModelRes, _characterModel);

            _charShowController.Init(charBodyDic);
            _charShowController.ShowCharacter(_cardInfo.ConfAvatarInfo.BodyModelRes);


            // User guide
            ConfUserGuideData guideData = null;

            // The guide is looked up by this task's name. A guide flagged IsActivateByUILoading
            // starts now, with callbacks that block and unblock input, and its end pauses the
            // guide task through eventOnUserGuideEnd.
            guideData = UserGuideUITask.QueryUserGuide(UserGuideUITask.GetLocationByUITaskName(typeof(CardInfoUITask).Name));

            if (guideData != null && guideData.IsActivateByUILoading)
            {

                UserGuideUITask.LaunchUserGuide(guideData, null, () =>
                {
                    BlockUIInput();
                }, () =>
                {
                    UnblockUIInput();
                }
                    );

                eventOnUserGuideEnd += () =>
                {
                    UITaskManager.Instance.PauseUITask(typeof(UserGuideUITask).Name);
                };
            }
        }

        /// <summary>
        /// Both hooks return true, so every data refresh rebuilds the path cache and reloads the
        /// dynamic resources.
        /// </summary>
        protected override bool IsNeedReloadDynamicRes()
        {
            return true;
        }

        protected override bool IsNeedUpdateDynamicDataCache()
        {
            return true;
        }

        /// <summary>
        /// Each click handler begins with the same guard and does nothing unless the task is
        /// Running and bpc is false. Back pauses this screen and clears the enhance effect. It then
        /// runs the one-shot return action or, when there is none, opens the card list.
        /// </summary>
        public void OnBackButtonClick()
        {
            Debug.Log("CardInfoUITask::OnBackButtonClick");
            if (state != TaskState.Running || bpc)
            {
                return;
            }

            PMCommonUtility.PlaySoundWithID("CommonButton");

            // stop user guide if necessary
            OnUserGuideEnd();

            Pause();

            // The enhance tween and the base view's enhance effect are cleared before the screen
            // is left.
            _enhanceEffectController.Reset();

            _baseController.HideEnhanceEffect();

            if (_returnAction != null)
            {
                _returnAction();
                _returnAction = null;
            }
            else
            {
                UITaskManager.Instance.StartUITask<CardListUITask>(typeof(CardListUITask).Name, (CardListUITask task) =>
                {
                    task.SetupForStart("CardList", 0, 0, false);
                });
            }
        }

        /// <summary>
        /// Tab clicks switch only the frame group, the tab highlight and the model's visibility;
        /// they do not change _mode.
        /// </summary>
        public void OnCardInfoTabButtonClick()
        {
            Debug.Log("CardInfoUITask::OnCardInfoTabButtonClick");
            if (state != TaskState.Running || bpc)
            {
                return;
            }

            PMCommonUtility.PlaySoundWithID("CommonButton");

            // stop user guide if necessary
            OnUserGuideEnd();

            _baseController.SetFrameGroupForDetail();
            _baseController.SetCardInfoTabSelected();
            _charShowController.gameObject.SetActive(true);
        }

        public void OnLinkInfoTabButtonClick()
        {
            Debug.Log("CardInfoUITask::OnLinkInfoTabButtonClick");
            if (state != TaskState.Running || bpc)
            {
                return;
            }

            PMCommonUtility.PlaySoundWithID("CommonButton");

            // stop user guide if necessary
            OnUserGuideEnd();

            _baseController.SetFrameGroupForLinkInfo();
            _baseController.SetLinkInfoTabSelected();
            _charShowController.gameObject.SetActive(false);
        }

        /// <summary>
        /// The passive skill tab has no matching _mode value, so only this click can select it.
        /// </summary>
        public void OnPassiveSkillTabButtonClick()
        {
            Debug.Log("CardInfoUITask::OnPassiveSkillTabButtonClick");
            if (state != TaskState.Running || bpc)
            {
                return;
            }

            PMCommonUtility.PlaySoundWithID("CommonButton");

            // stop user guide if necessary
            OnUserGuideEnd();

            _baseController.SetFrameGroupForPassiveSkill();
            _baseController.SetPassiveSkillTabSelected();
            _charShowController.gameObject.SetActive(false);
        }

        public void OnEnhanceTabButtonClick()
        {
            Debug.Log("CardInfoUITask::OnEnhanceTabButtonClick");
            if (state != TaskState.Running || bpc)
            {
                return;
            }

            PMCommonUtility.PlaySoundWithID("CommonButton");

            // stop user guide if necessary
            OnUserGuideEnd();

            _baseController.SetFrameGroupForEnhance();
            _baseController.SetEnhanceTabSelected();
            _charShowController.gameObject.SetActive(true);
        }

        public void OnEvolutionTabButtonClick()
        {
            Debug.Log("CardInfoUITask::OnEvolutionTabButtonClick");
            if (state != TaskState.Running || bpc)
            {
                return;
            }

            PMCommonUtility.PlaySoundWithID("CommonButton");

            // stop user guide if necessary
            OnUserGuideEnd();

            _baseController.SetFrameGroupForEvolution();
            _baseController.SetEvolutionTabSelected();
            _charShowController.gameObject.SetActive(true);
        }

        /// <summary>
        /// Overfly is gated by a player level requirement from config, as are JingMai, cultivation
        /// and change card. When bjLevel is below NeedLevel, a tip shows LowerLevelInfo and the tab
        /// stays as it was.
        /// </summary>
        public void OnOverflyTabButtonClick()
        {
            Debug.Log("CardInfoUITask::OnOverflyTabButtonClick");
            if (state != TaskState.Running || bpc)
            {
                return;
            }

            PMCommonUtility.PlaySoundWithID("CommonButton");

            // stop user guide if necessary
            OnUserGuideEnd();

            ConfMainSceneUIFunctionLevelRequirement checkData = LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement((UIFunctionType)MainSceneUITask.MainSceneButtonID.幻兽超凡按钮);

            if (GameClient.instance.playerContext.bjLevel < checkData.NeedLevel)
            {
                TipsBoxTask.Show(checkData.LowerLevelInfo, 2);
                return;
            }

            _baseController.SetFrameGroupForOverfly();
            _baseController.SetOverflyTabSelected();
            _charShowController.gameObject.SetActive(false);
        }

        /// <summary>
        /// Unlike the other tabs, this one sets _mode and runs UpdateDynamicDataAndView, so the
        /// JingMai data is recomputed before the tab is shown.
        /// </summary>
        public void OnJingMaiTabButtonClick()
        {
            Debug.Log("CardInfoUITask::OnJingMaiTabButtonClick");
            if (state != TaskState.Running || bpc)
            {
                return;
            }

            PMCommonUtility.PlaySoundWithID("CommonButton");

            // stop user guide if necessary
            OnUserGuideEnd();


            ConfMainSceneUIFunctionLevelRequirement checkData = LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement((UIFunctionType)MainSceneUITask.MainSceneButtonID.幻兽经脉按钮);
            if (GameClient.instance.playerContext.bjLevel < checkData.NeedLevel)
            {
                TipsBoxTask.Show(checkData.LowerLevelInfo, 2);
                return;
            }

            _mode = "JingMai";
            UpdateDynamicDataAndView();

            _baseController.SetFrameGroupForJingMai();
            _baseController.SetJingMaiTabSelected();
            _charShowController.gameObject.SetActive(false);
        }

        /// <summary>
        /// The cultivation button opens the Enhance frame once its level requirement passes.
        /// </summary>
        public void OnCultivationButtonClick()
        {
            Debug.Log("CardInfoUITask::OnCultivationButtonClick");
            if (state != TaskState.Running || bpc)
            {
                return;
            }

            PMCommonUtility.PlaySoundWithID("CommonButton");

            // stop user guide if necessary
            OnUserGuideEnd();

            ConfMainSceneUIFunctionLevelRequirement checkData = LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement((UIFunctionType)MainSceneUITask.MainSceneButtonID.仙侠修炼);

            if (GameClient.instance.playerContext.bjLevel < checkData.NeedLevel)
            {
                TipsBoxTask.Show(checkData.LowerLevelInfo, 2);
                return;
            }

            _baseController.SetFrameGroupForEnhance();
            _baseController.SetEnhanceTabSelected();
            _charShowController.gameObject.SetActive(true);
        }

        /// <summary>
        /// Opens the card list to pick a replacement. This task is paused before the switch. The
        /// card list gets a return callback that opens the battle team screen, using the DaoChang
        /// setup when _specialSrcTaskName is set. ChangeBattleTeamCard uses this card's slot index.
        /// ChangeAccompany uses the master card's slot, and the master card also becomes the battle
        /// team screen's focus.
        /// </summary>
        public void OnChangeCardButtonClick()
        {
            Debug.Log("CardInfoUITask::OnChangeCardButtonClick");
            if (state != TaskState.Running || bpc)
            {
                return;
            }

            PMCommonUtility.PlaySoundWithID("CommonButton");

            // stop user guide if necessary
            OnUserGuideEnd();


            ConfMainSceneUIFunctionLevelRequirement check = LogicDataHelper.ConfigDataLoader
                .GetMainSceneUIFunctionLevelRequirement(UIFunctionType.ChangeCard);
            if (GameClient.instance.playerContext.bjLevel < check.NeedLevel)
            {
                TipsBoxTask.Show(check.LowerLevelInfo, 2);
                return;
            }

            Pause();

            switch (_changeCardButtonActionType)
            {
                case "ChangeBattleTeamCard":

                    UITaskManager.Instance.StartUITask<CardListUITask>(typeof(CardListUITask).Name,
                        (CardListUITask task) =>
                        {
                            // The slot index is read from the player's card info when the card
                            // list runs this setup callback, not when the button was clicked.
                            task.SetupForStart("ChangeCard",
                                _cardInstanceId, GameClient.instance.playerContext.GetClientCardInfoById(_cardInstanceId).BattleTeamSlotIndex,
                                true, () =>
                                {
                                    if (_specialSrcTaskName != null)
                                    {
                                        UITaskManager.Instance.StartUITask<BattleTeamUITask>
                                                (typeof(BattleTeamUITask).Name, (BattleTeamUITask returnTask) =>
                                                {
                                                    returnTask.SetupForStartByDaoChangChangeTeamSelfTeam(_cardInstanceId);
                                                });
                                    }
                                    else
                                    {
                                        UITaskManager.Instance.StartUITask<BattleTeamUITask>
                                            (typeof(BattleTeamUITask).Name, (BattleTeamUITask returnTask) =>
                                            {
                                                returnTask.SetupForStartByNormalSelfTeam(_cardInstanceId);
                                            });
                                    }


                                }, _specialSrcTaskName);
                        });

                    break;
                case "ChangeAccompany":


                    UITaskManager.Instance.StartUITask<CardListUITask>(typeof(CardListUITask).Name,
                        (CardListUITask task) =>
                        {
                            task.SetupForStart("ChangeAccompany",
                                _cardInstanceId, GameClient.instance.playerContext.GetClientCardInfoById(_cardInfo.MasterCard.CardInstanceId).BattleTeamSlotIndex,
                                true, () =>
                                {
                                    if (_specialSrcTaskName != null)
                                    {
                                        UITaskManager.Instance.StartUITask<BattleTeamUITask>
                                                (typeof(BattleTeamUITask).Name, (BattleTeamUITask returnTask) =>
                                                {
                                                    returnTask.SetupForStartByDaoChangChangeTeamSelfTeam(_cardInfo.MasterCard.CardInstanceId);
                                                });
                                    }
                                    else
                                    {
                                        UITaskManager.Instance.StartUITask<BattleTeamUITask>
                                            (typeof(BattleTeamUITask).Name, (BattleTeamUITask returnTask) =>
                                            {
                                                returnTask.SetupForStartByNormalSelfTeam(_cardInfo.MasterCard.CardInstanceId);
                                            });
                                    }
                                }, _specialSrcTaskName);
                        });

                    break;
                default:
                    break;
            }



        }

        /// <summary>
        /// Requires the card to exist in the player context, then runs the change that matches
        /// _changeMode from SetupJoinBattleInfo. Any other mode does nothing.
        /// </summary>
        public void OnJoinBattleTeamButtonClick()
        {
            Debug.Log("CardInfoUITask::OnJoinBattleTeamButtonClick");
            if (state != TaskState.Running || bpc)
            {
                return;
            }

            PMCommonUtility.PlaySoundWithID("CommonButton");

            // stop user guide if necessary
            OnUserGuideEnd();

            ClientCardInfo tCardInfo = GameClient.instance.playerContext.GetClientCardInfoById(_cardInstanceId);
            if (tCardInfo == null)
            {
                Debug.LogError("GetClientCardInfoById null");
                return;
            }


            if (_changeMode == "ChangeCard")
            {
                DoChangeCardProcess();
            }
            else if (_changeMode == "ChangeAccompany")
            {
                DoChangAccompanyProcess();
            }

        }

        /// <summary>
        /// Checks the swap locally first: a non-zero code is turned into a tip and nothing is sent.
        /// Otherwise input stays blocked until the reply. On success this screen pauses and the
        /// battle team screen opens focused on the new card. A failure shows a relogin or generic
        /// tip and leaves this screen as it is.
        /// </summary>
        void DoChangeCardProcess()
        {
            Int32 tRetCode = GameClient.instance.playerContext.CheckBattleTeamCardChange(_srcCardIndex, _srcCardInstanceId, _cardInstanceId);
            if (tRetCode != 0)
            {
                TipsBoxTask.Show(GameClient.instance.playerContext.GetReasonForCheckBattleTeamCardChange(tRetCode), 2);
                return;
            }

            BlockUIInput();

            BattleTeamCardChangeNetTask tTask = new BattleTeamCardChangeNetTask(_srcCardIndex, _srcCardInstanceId, _cardInstanceId);
            tTask.onStop += delegate(Task task)
            {
                BattleTeamCardChangeNetTask tSubTask = task as BattleTeamCardChangeNetTask;

                UnblockUIInput();
                if (tSubTask.isSuccess)
                {
                    Pause();

                    if (_specialSrcTaskName != null)
                    {
                        UITaskManager.Instance.StartUITask<BattleTeamUITask>
                                (typeof(BattleTeamUITask).Name, (BattleTeamUITask btTask) =>
                                {
                                    btTask.SetupForStartByDaoChangChangeTeamSelfTeam(_cardInstanceId);
                                });
                    }
                    else
                    {
                        UITaskManager.Instance.StartUITask<BattleTeamUITask>
                            (typeof(BattleTeamUITask).Name, (BattleTeamUITask btTask) =>
                            {
                                btTask.SetupForStartByNormalSelfTeam(_cardInstanceId);
                            });
                    }
                }
                else if (tSubTask.isRelogin)
                {
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader
                        .GetStringTableInfo("NetTaskFailRelogin", string.Empty).Value, 2);
                }
                else
                {
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader
                        .GetStringTableInfo("NetTaskFail", string.Empty).Value, 2);
                }
            };
            tTask.Start();
        }

        /// <summary>
        /// Accompany counterpart of DoChangeCardProcess. After success, the master card id is read
        /// from the battle team list at _srcCardIndex, so the battle team screen focuses on the
        /// slot owner. The reason text for a failed local check comes from the same battle team
        /// lookup.
        /// </summary>
        void DoChangAccompanyProcess()
        {
            Int32 tRetCode = GameClient.instance.playerContext.CheckAccompanyCardChange(_srcCardInstanceId, _cardInstanceId);
            if (tRetCode != 0)
            {
                TipsBoxTask.Show(GameClient.instance.playerContext.GetReasonForCheckBattleTeamCardChange(tRetCode), 2);
                return;
            }

            BlockUIInput();

            BattleTeamChangeAccompanyCardNetTask tTask = new BattleTeamChangeAccompanyCardNetTask(_srcCardIndex, _srcCardInstanceId, _cardInstanceId);
            tTask.onStop += delegate(Task task)
            {
                BattleTeamChangeAccompanyCardNetTask tSubTask = task as BattleTeamChangeAccompanyCardNetTask;

                UnblockUIInput();
                if (tSubTask.isSuccess)
                {
                    UInt64 masterCardInsId = GameClient.instance.playerContext.battleTeamCardList[_srcCardIndex].CardInstanceId;
                    Pause();

                    if (_specialSrcTaskName != null)
                    {
                        UITaskManager.Instance.StartUITask<BattleTeamUITask>
                                (typeof(BattleTeamUITask).Name, (BattleTeamUITask btTask) =>
                                {
                                    btTask.SetupForStartByDaoChangChangeTeamSelfTeam(masterCardInsId);
                                });
                    }
                    else
                    {
                        UITaskManager.Instance.StartUITask<BattleTeamUITask>
                            (typeof(BattleTeamUITask).Name, (BattleTeamUITask btTask) =>
                            {
                                btTask.SetupForStartByNormalSelfTeam(masterCardInsId);
                            });
                    }
                }
                else if (tSubTask.isRelogin)
                {
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader
                        .GetStringTableInfo("NetTaskFailRelogin", string.Empty).Value, 2);
                }
                else
                {
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader
                        .GetStringTableInfo("NetTaskFail", string.Empty).Value, 2);
                }
            };
            tTask.Start();
        }


        /// <summary>
        /// Opens the drop finder for this card's fragments, creating a fragment info from config
        /// when the player has none. Its return callback starts a new CardInfoUITask with the same
        /// card, buttons, return action, mode and main-scene action, but with no special source and
        /// the battle team change type. The last argument is true for cards above 2 stars.
        /// </summary>
        public void OnFindButtonClick()
        {
            Debug.Log("CardInfoUITask::OnLockButtonClick");
            if (state != TaskState.Running || bpc)
            {
                return;
            }

            PMCommonUtility.PlaySoundWithID("CommonButton");

            // stop user guide if necessary
            OnUserGuideEnd();

            ClientCardFragmentInfo fragmentInfo = GameClient.instance.playerContext.GetClientCardFragmentInfoById(_cardInfo.CardId);
            if (fragmentInfo == null)
            {
                fragmentInfo = new ClientCardFragmentInfo(_cardInfo.ConfCardInfo);
            }
            UITaskManager.Instance.StartUITask<LookForDropUITask>(typeof(LookForDropUITask).Name,
                (LookForDropUITask task) =>
                {
                    task.SetupForStart(fragmentInfo, this, () =>
                    {
                        UITaskManager.Instance.StartUITask<CardInfoUITask>(typeof(CardInfoUITask).Name, (CardInfoUITask returnTask) =>
                        {
                            returnTask.SetupOnStart(_cardInfo, _loadButtons, _returnAction, _mode, _beforeReturnMainUIAction, null,
                                "ChangeBattleTeamCard");
                        });

                    }, null, _cardInfo.Star > 2);
                });

        }

        /// <summary>
        /// Lock and unlock both go through SetCardLockState, whose server reply decides the state
        /// that is finally shown.
        /// </summary>
        public void OnLockButtonClick()
        {
            Debug.Log("CardInfoUITask::OnLockButtonClick");
            if (state != TaskState.Running || bpc)
            {
                return;
            }

            PMCommonUtility.PlaySoundWithID("CommonButton");

            // stop user guide if necessary
            OnUserGuideEnd();

            SetCardLockState(true);
        }

        /// <summary>
        /// Same path as lock with false requested; SetCardLockState repeats the guard because it is
        /// also callable on its own.
        /// </summary>
        public void OnUnlockButtonClick()
        {
            Debug.Log("CardInfoUITask::OnUnlockButtonClick");
            if (state != TaskState.Running || bpc)
            {
                return;
            }

            PMCommonUtility.PlaySoundWithID("CommonButton");

            // stop user guide if necessary
            OnUserGuideEnd();

            SetCardLockState(false);
        }

        /// <summary>
        /// Hands the card to the show controller and plays the show animation chosen by
        /// GetCardFightProcessType with -1. It stops any playing sound before playing the card's
        /// talk sound.
        /// </summary>
        public void OnCharacterShowClick(bool b)
        {
            Debug.Log("CardInfoUITask::OnCharacterShowClick");
            if (state != TaskState.Running || bpc)
            {
                return;
            }

            _charShowController.CurrentClientCardInfo = _cardInfo;
            _charShowController.CharacterShowAnimation(PlayerContext.GetCardFightProcessType(_cardInfo, -1));

            AudioManager.Instance.StopSound();
            AudioManager.Instance.PlaySound(PlayerContext.GetCardTalkSound(_cardInfo));
        }

        /// <summary>
        /// An item requirement opens the item info screen for that item, passing this task's name.
        /// A card requirement does nothing on click.
        /// </summary>
        public void OnEvolutionNeedItemButtonClick(CardInfoUINeedItemSubController sender)
        {
            Debug.Log("CardInfoUITask::OnEvolutionNeedItemButtonClick");
            if (state != TaskState.Running || bpc)
            {
                return;
            }

            PMCommonUtility.PlaySoundWithID("CommonButton");

            // stop user guide if necessary
            OnUserGuideEnd();

            if (sender.ItemType == ItemType.ITEM_TYPE_CARD)
            {
            }
            else if (sender.ItemType == ItemType.ITEM_TYPE_ITEM)
            {
                UITaskManager.Instance.StartUITask<ItemInfoUITask>(typeof(ItemInfoUITask).Name, (ItemInfoUITask task) =>
                {
                    task.SetupForStart(LogicDataHelper.ConfigDataLoader.GetItemInfo(sender.ItemId), name);
                });
            }
        }

        /// <summary>
        /// Sends the lock request and keeps input blocked until the reply. The lock icon and the
        /// tip follow Msg.IsLock from the reply, not the requested value.
        /// </summary>
        protected void SetCardLockState(bool isLock)
        {
            Debug.Log("CardInfoUITask::SetCardLockState");
            if (state != TaskState.Running || bpc)
            {
                return;
            }

            BlockUIInput();

            CardSetLockReqTask task = new CardSetLockReqTask(_cardInstanceId, isLock);
            task.onStop += delegate (Task task1)
            {
                UnblockUIInput();

                CardSetLockReqTask subTask = task1 as CardSetLockReqTask;

                if (subTask.isSuccess)
                {
                    _baseController.SetCardLock(subTask.Msg.IsLock);

                    if (subTask.Msg.IsLock)
                    {
                        TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader
                        .GetStringTableInfo("CardInfoUI_LockCard", string.Empty).Value, 2);
                    }
                    else
                    {
                        TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader
                        .GetStringTableInfo("CardInfoUI_UnlockCard", string.Empty).Value, 2);
                    }
                }
                else if (subTask.isRelogin)
                {
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader
                        .GetStringTableInfo("NetTaskFailRelogin", string.Empty).Value, 2);
                }
                else
                {
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader
                        .GetStringTableInfo("NetTaskFail", string.Empty).Value, 2);
                }
            };
            task.Start();
        }

        /// <summary>
        /// Toggles between the card art and the model. Example: with the model visible, the first
        /// click caches true and hides it, and the second click shows it again. If the model was
        /// hidden at the first click, the second click keeps it hidden.
        /// </summary>
        public void OnCardBGButtonClick()
        {
            Debug.Log("CardInfoUITask :: OnCardBGSpriteClick");
            if (state != TaskState.Running || bpc)
            {
                return;
            }

            PMCommonUtility.PlaySoundWithID("CommonButton");

            // stop user guide if necessary
            OnUserGuideEnd();

            _baseController.ShowCardSprit();
            isShowCardSprit = !isShowCardSprit;
            if (isShowCardSprit)
            {
                characterActiveCache = _charShowController.GetCharacterModeActive();
                _charShowController.ShowAndHide(false);
            }
            else
            {
                _charShowController.ShowAndHide(characterActiveCache);
            }
        }

        /// <summary>
        /// Stops this task instead of pausing it. The one-shot main-UI action runs after Stop and
        /// before the main scene starts.
        /// </summary>
        public void OnMainSceneButtonClick()
        {
            Debug.Log("CardInfoUITask::OnMainSceneButtonClick");
            if (state != TaskState.Running || bpc)
            {
                return;
            }

            PMCommonUtility.PlaySoundWithID("CommonButton");

            // stop user guide if necessary
            OnUserGuideEnd();

            Stop();

            if (_beforeReturnMainUIAction != null)
            {
                _beforeReturnMainUIAction();
                _beforeReturnMainUIAction = null;
            }

            UITaskManager.Instance.StartUITask<MainSceneUITask>(typeof(MainSceneUITask).Name);
        }

        /// <summary>
        /// Evolution request. Input is blocked before the checks, and each failing check unblocks
        /// it and shows its tip, in this order: required card level, required overfly level,
        /// already at max evolution, money, items, cards. The item and card checks use the flags
        /// from the last evolution view update.
        /// </summary>
        public void OnStartEvolutionButtonClick()
        {
            Debug.Log("CardInfoUITask::OnStartEvolutionButtonClick");
            if (state != TaskState.Running || bpc)
            {
                return;
            }

            PMCommonUtility.PlaySoundWithID("CommonButton");

            // stop user guide if necessary
            OnUserGuideEnd();

            BlockUIInput();

            // check can do evolution or not
            int? evopreLevel = _cardInfo.GetEvolutionNeedLevel();
            if (evopreLevel != null && _cardInfo.Level < evopreLevel.Value)
            {
                UnblockUIInput();

                TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader
                    .GetStringTableInfo("CardInfoUI_NeedHigherEnhanceLevel", string.Empty).Value, 2);
                return;
            }

            int? priorOverflyLevel = _cardInfo.GetEvolutionNeedOverFlyLevel();
            if (priorOverflyLevel != null && _cardInfo.OverFlyLevel < priorOverflyLevel.Value)
            {
                UnblockUIInput();

                TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader
                    .GetStringTableInfo("CardInfoUI_NeedHigherOverFlyLevel", string.Empty).Value, 2);
                return;
            }

            // The top-level case is decided by equality with GetCurrentMaxEvolutionLevel.
            if (_cardInfo.EvolutionLevel == _cardInfo.GetCurrentMaxEvolutionLevel())
            {
                UnblockUIInput();

                TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader
                    .GetStringTableInfo("CardInfoUI_ReachTopEvolution", string.Empty).Value, 2);
                return;
            }
            if (GameClient.instance.playerContext.gameMoney < _cardInfo.GetEvolutionCostInfo().GameMoney)
            {
                TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader
                    .GetStringTableInfo("CardInfoUI_NeedMoreGameMoney", string.Empty).Value, 2);
                UnblockUIInput();
                return;
            }
            if (!_hasEnoughItemForEvolution)
            {
                TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader
                    .GetStringTableInfo("CardInfoUI_NeedMoreItems", string.Empty).Value, 2);
                UnblockUIInput();
                return;
            }
            if (!_hasEnoughCardForEvolution)
            {
                TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader
                    .GetStringTableInfo("CardInfoUI_NeedMoreCards", string.Empty).Value, 2);
                UnblockUIInput();
                return;
            }

            // On success the views are refreshed from _cardInfo without rebuilding the path cache,
            // and the skill unlocking at the new level is found. The evolution success layer is
            // then pushed and stays until its touch area is tapped.
            CardEvolutionReqTask task = new CardEvolutionReqTask(_cardInfo.CardInstanceId);
            task.onStop += delegate (Task task1)
            {
                UnblockUIInput();

                CardEvolutionReqTask subTask = task1 as CardEvolutionReqTask;

                if (subTask.isSuccess)
                {
                    PMCommonUtility.PlaySoundWithID("CardEvolution");

                    UpdateCardBaseDataToView();
                    UpdateCardDetailDataToView();
                    UpdateCardLinkDataToView();
                    UpdateCardPassiveSkillDataToView();
                    UpdateCardEnhanceDataToView();
                    UpdateCardEvolutionDataToView();
                    UpdateOverflyDataToView();

                    CardPassiveSkillDataEntry unlockSkillData = null;
                    // Looks for the skill whose unlockEvolution equals the new level. With none,
                    // null data and a null icon are passed to the effect.
                    foreach (CardPassiveSkillDataEntry entry in _cardInfo.GetPassiveSkillList())
                    {
                        if (entry.unlockEvolution == _cardInfo.EvolutionLevel)
                        {
                            unlockSkillData = entry;
                            break;
                        }
                    }

                    SpriteInfo iconSpriteInfo = null;
                    if (unlockSkillData != null && !string.IsNullOrEmpty(unlockSkillData.skillIconPathUnLock))
                    {
                        _spriteDict.TryGetValue(unlockSkillData.skillIconPathUnLock, out iconSpriteInfo);
                    }
                    SpriteInfo cutSceneSpriteInfo = null;
                    if (!string.IsNullOrEmpty(_cutScenePath))
                    {
                        _spriteDict.TryGetValue(_cutScenePath, out cutSceneSpriteInfo);
                    }
                    SceneManager.instance.PushStack(_evolutionEffectLayer);
                    _evolutionEffectController.StartUIEffect(unlockSkillData, iconSpriteInfo, cutSceneSpriteInfo);
                }
                else
                {
                    Debug.LogError("card evolution action failed!");
                    if (subTask.isRelogin)
                    {
                        TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader
                            .GetStringTableInfo("NetTaskFailRelogin", string.Empty).Value, 2);
                    }
                    else
                    {
                        TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader
                            .GetStringTableInfo("NetTaskFail", string.Empty).Value, 2);
                    }
                }
            };
            task.Start();
        }

        /// <summary>
        /// Single enhance request. It needs legacy points of at least the next level's cost, and
        /// bjLevel strictly above the card level. With bjLevel 20, a level 20 card is refused and a
        /// level 19 card may enhance.
        /// </summary>
        public void OnStartEnhanceButtonClick()
        {
            Debug.Log("CardInfoUITask::OnStartEnhanceButtonClick");
            if (state != TaskState.Running || bpc)
            {
                return;
            }

            PMCommonUtility.PlaySoundWithID("CommonButton");

            // stop user guide if necessary
            OnUserGuideEnd();

            BlockUIInput();

            // check can do enhance or not
            if (GameClient.instance.playerContext.legacyPoint < _cardInfo.GetCurrentLevelUpNeedLegacy())
            {
                TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader
                    .GetStringTableInfo("CardInfoUI_NeedMoreLegacy", string.Empty).Value, 2);

                UnblockUIInput();
                return;
            }
            if (GameClient.instance.playerContext.bjLevel <= _cardInfo.Level)
            {
                TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader
                    .GetStringTableInfo("CardInfoUI_NeedHigherBjLevel", string.Empty).Value, 2);

                UnblockUIInput();
                return;
            }

            // Captured before the request. The callback subtracts them from the values read after
            // success to show the gains.
            int lastHPMax = _cardInfo.HPMax;
            int lastAttact = _cardInfo.Attack;

            CardEnhanceReqTask task = new CardEnhanceReqTask(_cardInfo.CardInstanceId, false);
            task.onStop += delegate (Task task1)
            {
                UnblockUIInput();

                CardEnhanceReqTask subTask = task1 as CardEnhanceReqTask;

                if (subTask.isSuccess)
                {
                    PMCommonUtility.PlaySoundWithID("CardEnhance");

                    // The level gain is fixed at 1 for a single enhance, and only this path
                    // replays the tween on the enhance effect layer.
                    _baseController.SetEnhanceEffect(_cardInfo.Attack - lastAttact, _cardInfo.HPMax - lastHPMax, 1);
                    _charShowController.LevelUpEffect();

                    _enhanceEffectController.RePlay();

                    UpdateCardBaseDataToView();
                    UpdateCardDetailDataToView();
                    UpdateCardLinkDataToView();
                    UpdateCardPassiveSkillDataToView();
                    UpdateCardEnhanceDataToView();
                    UpdateCardEvolutionDataToView();
                    UpdateOverflyDataToView();
                }
                else
                {
                    Debug.LogError("card enhance action failed! ");
                    if (subTask.isRelogin)
                    {
                        TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader
                            .GetStringTableInfo("NetTaskFailRelogin", string.Empty).Value, 2);
                    }
                    else
                    {
                        TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader
                            .GetStringTableInfo("NetTaskFail", string.Empty).Value, 2);
                    }
                }
            };
            task.Start();
        }

        /// <summary>
        /// Auto enhance runs the same checks as a single enhance, but sends the request with true
        /// and measures the level gain. Example: level 10 to 13, attack 500 to 560 and HP 2000 to
        /// 2300 give SetEnhanceEffect(60, 300, 3).
        /// </summary>
        public void OnStartAutoEnhanceButtonClick()
        {
            Debug.Log("CardInfoUITask::OnStartAutoEnhanceButtonClick");
            if (state != TaskState.Running || bpc)
            {
                return;
            }

            PMCommonUtility.PlaySoundWithID("CommonButton");

            // stop user guide if necessary
            OnUserGuideEnd();

            BlockUIInput();

            // check can do enhance or not
            if (GameClient.instance.playerContext.legacyPoint < _cardInfo.GetCurrentLevelUpNeedLegacy())
            {
                TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader
                    .GetStringTableInfo("CardInfoUI_NeedMoreLegacy", string.Empty).Value, 2);
                UnblockUIInput();
                return;
            }
            if (GameClient.instance.playerContext.bjLevel <= _cardInfo.Level)
            {
                TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader
                    .GetStringTableInfo("CardInfoUI_NeedHigherBjLevel", string.Empty).Value, 2);
                UnblockUIInput();
                return;
            }

            int lastHPMax = _cardInfo.HPMax;
            int lastAttact = _cardInfo.Attack;
            int lastLevel = _cardInfo.Level;

            CardEnhanceReqTask task = new CardEnhanceReqTask(_cardInfo.CardInstanceId, true);
            task.onStop += delegate (Task task1)
            {
                UnblockUIInput();

                CardEnhanceReqTask subTask = task1 as CardEnhanceReqTask;

                if (subTask.isSuccess)
                {
                    PMCommonUtility.PlaySoundWithID("CardEnhance");

                    _baseController.SetEnhanceEffect(
                        _cardInfo.Attack - lastAttact,
                        _cardInfo.HPMax - lastHPMax,
                        _cardInfo.Level - lastLevel);
                    _charShowController.LevelUpEffect();

                    UpdateCardBaseDataToView();
                    UpdateCardDetailDataToView();
                    UpdateCardLinkDataToView();
                    UpdateCardPassiveSkillDataToView();
                    UpdateCardEnhanceDataToView();
                    UpdateCardEvolutionDataToView();
                    UpdateOverflyDataToView();
                }
                else
                {
                    Debug.LogError("card auto enhance action failed! ");
                    if (subTask.isRelogin)
                    {
                        TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader
                            .GetStringTableInfo("NetTaskFailRelogin", string.Empty).Value, 2);
                    }
                    else
                    {
                        TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader
                            .GetStringTableInfo("NetTaskFail", string.Empty).Value, 2);
                    }
                }
            };
            task.Start();
        }

        /// <summary>
        /// Overfly request. It repeats the tab's level gate, then blocks input and checks, in
        /// order: max overfly level, money, items, cards. Each failure unblocks input and shows its
        /// tip.
        /// </summary>
        public void OnStartOverflyButtonClick()
        {
            Debug.Log("CardInfoUITask::OnStartOverflyButtonClick");
            if (state != TaskState.Running || bpc)
            {
                return;
            }

            PMCommonUtility.PlaySoundWithID("CommonButton");

            // stop user guide if necessary
            OnUserGuideEnd();

            ConfMainSceneUIFunctionLevelRequirement checkData = LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement((UIFunctionType)MainSceneUITask.MainSceneButtonID.幻兽超凡按钮);

            if (GameClient.instance.playerContext.bjLevel < checkData.NeedLevel)
            {
                TipsBoxTask.Show(checkData.LowerLevelInfo, 2);
                return;
            }


            BlockUIInput();

            // check can do overfly or not

            if (_cardInfo.OverFlyLevel == _cardInfo.GetCurrentMaxOverFlyLevel())
            {
                UnblockUIInput();

                TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader
                    .GetStringTableInfo("CardInfoUI_ReachTopOverfly", string.Empty).Value, 2);
                return;
            }

            if (GameClient.instance.playerContext.gameMoney < _cardInfo.GetOverflyCostInfo().GameMoney)
            {
                TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader
                    .GetStringTableInfo("CardInfoUI_NeedMoreGameMoney", string.Empty).Value, 2);
                UnblockUIInput();
                return;
            }
            if (!_hasEnoughItemForOverfly)
            {
                TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader
                    .GetStringTableInfo("CardInfoUI_NeedMoreItems", string.Empty).Value, 2);
                UnblockUIInput();
                return;
            }
            if (!_hasEnoughCardForOverfly)
            {
                TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader
                    .GetStringTableInfo("CardInfoUI_NeedMoreCards", string.Empty).Value, 2);
                UnblockUIInput();
                return;
            }

            // The predicted next HP and attack are taken before sending, with HP as the first out
            // value. Example: HP 2000 predicted 2400 and attack 500 predicted 580 give
            // SetPropertiesInfo(2000, 400, 500, 80).
            int oldHp = _cardInfo.HPMax;
            int oldAttack = _cardInfo.Attack;
            int newHp = 0, newAttack = 0;
            _cardInfo.GetNextOverFlyLevelProperties(out newHp, out newAttack);

            CardOverflyReqTask task = new CardOverflyReqTask(_cardInfo.CardInstanceId);
            task.onStop += delegate (Task task1)
            {
                UnblockUIInput();

                CardOverflyReqTask subTask = task1 as CardOverflyReqTask;

                if (subTask.isSuccess)
                {
                    PMCommonUtility.PlaySoundWithID("OverFly");

                    UpdateCardBaseDataToView();
                    UpdateCardDetailDataToView();
                    UpdateCardLinkDataToView();
                    UpdateCardPassiveSkillDataToView();
                    UpdateCardEnhanceDataToView();
                    UpdateCardEvolutionDataToView();
                    UpdateOverflyDataToView();

                    SpriteInfo cutSceneSpriteInfo = null;
                    if (!string.IsNullOrEmpty(_cutScenePath))
                    {
                        _spriteDict.TryGetValue(_cutScenePath, out cutSceneSpriteInfo);
                    }
                    _overflyEffectController.SetPropertiesInfo(oldHp, newHp - oldHp, oldAttack, newAttack - oldAttack);
                    // Pushed only after success; OnOverflyEffectTouchAreaClick removes it from the
                    // stack.
                    SceneManager.instance.PushStack(_overflyEffectLayer);

                    _overflyEffectController.StartUIEffect(_cardInfo.OverFlyLevel, _cardInfo.confCardOverFlyTemplate.EvolutionCostIdList.Count, cutSceneSpriteInfo);
                }
                else
                {
                    Debug.LogError("card overfly action failed! ");
                    if (subTask.isRelogin)
                    {
                        TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader
                            .GetStringTableInfo("NetTaskFailRelogin", string.Empty).Value, 2);
                    }
                    else
                    {
                        TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader
                            .GetStringTableInfo("NetTaskFail", string.Empty).Value, 2);
                    }

                }
            };
            task.Start();
        }

        /// <summary>
        /// ChongXue request for the next point on the map. All checks run before input is blocked,
        /// so a failure needs no unblock. The order is: already all cleared, missing cost info or
        /// too little Zhenqi, each cost item, each cost card, copies of this card, then the point's
        /// NeedEvolutionLevel.
        /// </summary>
        public void OnJingMaiChongXueButtonClick()
        {
            Debug.Log("CardInfoUITask::OnJingMaiChongXueButtonClick");
            if (state != TaskState.Running || bpc)
            {
                return;
            }

            PMCommonUtility.PlaySoundWithID("CommonButton");

            // stop user guide if necessary
            OnUserGuideEnd();


            if (_cardInfo.isAllClearJingMai())
            {
                TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader
                    .GetStringTableInfo("CardJingMai_AllClear", "CardJingMai_AllClear").Value, 2);
                return;
            }

            ConfCardEvolutionCost tNeedCostInfo = _cardInfo.GetJingMaiConstInfo();

            if (tNeedCostInfo == null || GameClient.instance.playerContext.Zhenqi < tNeedCostInfo.ZhenQi)
            {
                TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.
                    GetStringTableInfo("CardInfoUI_NeedMoreZhenQi", "CardInfoUI_NeedMoreZhenQi").Value, 2);
                return;
            }

            foreach (CardEvolutionCostItemList tCosItemList in tNeedCostInfo.ItemList)
            {
                if (GameClient.instance.playerContext.GetItemCountById(tCosItemList.ItemId) < tCosItemList.Num)
                {
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader
                        .GetStringTableInfo("CardInfoUI_NeedMoreItems", "CardInfoUI_NeedMoreItems").Value, 2);
                    return;
                }
            }

            foreach (CardEvolutionCostCardList tCardItemList in tNeedCostInfo.CardList)
            {
                if (GameClient.instance.playerContext.GetUnEquipedAndUnlockCardCountById(tCardItemList.CardId) < tCardItemList.Num)
                {
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader
                           .GetStringTableInfo("CardInfoUI_NeedMoreCards", "CardInfoUI_NeedMoreCards").Value, 2);
                    return;
                }
            }

            // Usable copies of this same card id are compared with SelfCardNum. For example,
            // SelfCardNum 2 with 1 usable copy shows the need-more-cards tip.
            if (GameClient.instance.playerContext.GetUnEquipedAndUnlockCardCountById(_cardInfo.CardId) < tNeedCostInfo.SelfCardNum)
            {
                TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader
                       .GetStringTableInfo("CardInfoUI_NeedMoreCards", "CardInfoUI_NeedMoreCards").Value, 2);
                return;
            }


            if (_cardInfo.EvolutionLevel < _cardInfo.confNextCardJinMaiChongXueInfo.NeedEvolutionLevel)
            {
                TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader
                    .GetStringTableInfo("CardInfoUI_NeedHigherEnhanceLevel", "CardInfoUI_NeedHigherEnhanceLevel").Value, 2);
                return;
            }




            BlockUIInput();
            CardJinMaiChongXueReqTask task = new CardJinMaiChongXueReqTask(_cardInfo.CardInstanceId,
                    (uint)_cardInfo.GetNextJingMaiChongXueIDOnMap());

            task.onStop += delegate (Task tmpTask)
            {
                UnblockUIInput();
                CardJinMaiChongXueReqTask subTask = tmpTask as CardJinMaiChongXueReqTask;
                if (subTask.isSuccess)
                {
                    // After success, the info for the card's new XueweiId describes the point just
                    // passed.
                    ConfCardJinMaiChongXueInfo tCardJinMaiChongXueInfo = LogicDataHelper.ConfigDataLoader
                        .GetCardJinMaiChongXueInfo((int)_cardInfo.XueweiId);
                    // The previous point's gain effect goes; only a plain point shows its own again.
                    _baseController.HideEnhanceEffect();
                    // PassStatus picks the follow-up. passJinMai shows the success window with
                    // catalog name, JinMai name and JinMai gain. allClear shows the all-clear
                    // window. catalogClear records the XueWei names, adds the ChongXue marker and
                    // shows the XueWei gain on the base view. Each branch switches to JingMai mode
                    // and refreshes everything.
                    if (subTask.Msg.PassStatus == (uint)eCardJinMaiClearActionType.passJinMai)
                    {
                        _jingMaiController.ShowJingMaiSuccessTipWin(tCardJinMaiChongXueInfo.CatalogName,
                            tCardJinMaiChongXueInfo.JinMaiName, PlayerContext.GetPropertiesNameStr(
                                tCardJinMaiChongXueInfo.JinMaiPropertiesId,
                                tCardJinMaiChongXueInfo.JinMaiPropertiesValue));
                        _mode = "JingMai";
                        UpdateDynamicDataAndView();
                    }
                    else if (subTask.Msg.PassStatus == (uint)eCardJinMaiClearActionType.allClear)
                    {
                        ConfPassiveSkillInfo tSkillInfo = LogicDataHelper.ConfigDataLoader
                            .GetPassiveSkillInfo(tCardJinMaiChongXueInfo.CatalogSkillId);

                        SpriteInfo cutSceneSpriteInfo = null;
                        if (!string.IsNullOrEmpty(_cutScenePath))
                        {
                            _spriteDict.TryGetValue(_cutScenePath, out cutSceneSpriteInfo);
                        }

                        _jingMaiController.ShowJingMaiAllClear(_spriteDict[tSkillInfo.SkillUnlockIcon],
                                                               cutSceneSpriteInfo,
                                                               tSkillInfo.SkillDesc,
                                                               tCardJinMaiChongXueInfo.CatalogId);
                        _mode = "JingMai";
                        UpdateDynamicDataAndView();

                    }
                    else if (subTask.Msg.PassStatus == (uint)eCardJinMaiClearActionType.catalogClear)
                    {
                        ConfPropertiesNameInfo tNameInfo = LogicDataHelper.ConfigDataLoader.
                            GetPropertiesNameInfo(tCardJinMaiChongXueInfo.XueWeiPropertiesId);
                        nextXueWeiName2 = _cardInfo.GetNextCountXueWeiName(1);
                        nextNextXueWeiName2 = _cardInfo.GetNextCountXueWeiName(2);
                        lastXueWeiName = _cardInfo.GetCurrentJingMaiXueWeiName();

                        _mode = "JingMai";
                        // Added before the refresh, so that UpdateJingMaiDataToView can receive
                        // the marker in its param.
                        AddStoredUpdateViewParam("[ChongXueOperation]");
                        UpdateDynamicDataAndView();
                        _baseController.SetJingMaiPropertyAddEffect(tNameInfo.PropertiesName,
                                                                tCardJinMaiChongXueInfo.XueWeiPropertiesValue);

                    }

                }
                else if (subTask.isRelogin)
                {
                    // On failure, relogin gets its own tip. Otherwise Result decides: -2 shows the
                    // items tip, -3 the money tip, -1 only logs, -4 shows nothing, and any other
                    // code shows the generic failure tip.
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader
                           .GetStringTableInfo("NetTaskFailRelogin", "NetTaskFailRelogin").Value, 2);
                }
                else if (subTask.Result == -1)
                {
                    Debug.LogError("");
                }
                else if (subTask.Result == -2)
                {
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader
                            .GetStringTableInfo("CardInfoUI_NeedMoreItems", "CardInfoUI_NeedMoreItems").Value, 2);
                }
                else if (subTask.Result == -3)
                {
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader
                        .GetStringTableInfo("CardInfoUI_NeedMoreGameMoney", "CardInfoUI_NeedMoreGameMoney").Value, 2);
                }
                else if (subTask.Result == -4)
                {
                }
                else
                {
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader
                        .GetStringTableInfo("NetTaskFail", "NetTaskFail").Value, 2);
                }
            };
            task.Start();

        }

        /// <summary>
        /// Removes the overfly success layer that was pushed after a successful overfly.
        /// </summary>
        void OnOverflyEffectTouchAreaClick()
        {
            Debug.Log("CardInfoUITask::OnOverflyEffectTouchAreaClick");
            if (state != TaskState.Running || bpc)
            {
                return;
            }

            // stop user guide if necessary
            OnUserGuideEnd();

            SceneManager.instance.RemoveFromStack(_overflyEffectLayer);

        }
        /// <summary>
        /// Removes the evolution success layer that was pushed after a successful evolution.
        /// </summary>
        void OnEvolutionEffectTouchAreaClick()
        {
            Debug.Log("CardInfoUITask::OnEvolutionEffectTouchAreaClick");
            if (state != TaskState.Running || bpc)
            {
                return;
            }

            // stop user guide if necessary
            OnUserGuideEnd();

            SceneManager.instance.RemoveFromStack(_evolutionEffectLayer);
        }


        /// <summary>
        /// The JingMai window handlers each show or hide one window of _jingMaiController behind
        /// the usual guard.
        /// </summary>
        void _jingMaiController_EventOnJingMaiInfoButtonClick(CardInfoJingMaiUIController obj)
        {
            Debug.Log("CardInfoUITask::_jingMaiController_EventOnJingMaiInfoButtonClick");
            if (state != TaskState.Running || bpc)
            {
                return;
            }

            // stop user guide if necessary
            OnUserGuideEnd();

            _jingMaiController.ShowHideJingMaiInfoWin(true);
        }

        void _jingMaiController_EventOnJingMaiRewardButtonClick(CardInfoJingMaiUIController obj)
        {
            Debug.Log("CardInfoUITask::_jingMaiController_EventOnJingMaiRewardButtonClick");
            if (state != TaskState.Running || bpc)
            {
                return;
            }

            // stop user guide if necessary
            OnUserGuideEnd();

            _jingMaiController.ShowJingMaiReward(true);
        }

        void _jingMaiController_EventOnJingMaiPropretyAddButtonClick(CardInfoJingMaiUIController obj)
        {
            Debug.Log("CardInfoUITask::_jingMaiController_EventOnJingMaiPropretyAddButtonClick");
            if (state != TaskState.Running || bpc)
            {
                return;
            }

            // stop user guide if necessary
            OnUserGuideEnd();

            _jingMaiController.ShowJingMaiPropertyAdd(true);
        }

        void _jingMaiController_EventOnJinMaiRewardCloseButtonClick(CardInfoJingMaiUIController obj)
        {
            Debug.Log("CardInfoUITask::_jingMaiController_EventOnJinMaiRewardCloseButtonClick");
            if (state != TaskState.Running || bpc)
            {
                return;
            }

            // stop user guide if necessary
            OnUserGuideEnd();

            _jingMaiController.ShowJingMaiReward(false);
        }

        void _jingMaiController_EventOnJingMaiConfirmButtonClick(CardInfoJingMaiUIController obj)
        {
            Debug.Log("CardInfoUITask::_jingMaiController_EventOnJingMaiConfirmButtonClick");
            if (state != TaskState.Running || bpc)
            {
                return;
            }

            // stop user guide if necessary
            OnUserGuideEnd();

            _jingMaiController.HideSuccessful();
        }

        void _jingMaiController_EventOnJingMaiAllClearCloseButtonClick(CardInfoJingMaiUIController obj)
        {
            Debug.Log("CardInfoUITask::_jingMaiController_EventOnJingMaiConfirmButtonClick");
            if (state != TaskState.Running || bpc)
            {
                return;
            }

            // stop user guide if necessary
            OnUserGuideEnd();

            _jingMaiController.HideJingMaiAllClear();
        }

        void _jingMaiController_EventOnJinMaiInfoUICloseButtonClick(CardInfoJingMaiUIController obj)
        {
            Debug.Log("CardInfoUITask::_jingMaiController_EventOnJinMaiInfoUICloseButtonClick");
            if (state != TaskState.Running || bpc)
            {
                return;
            }

            // stop user guide if necessary
            OnUserGuideEnd();

            _jingMaiController.ShowHideJingMaiInfoWin(false);
        }
        void _jingMaiController_EventOnPropratyAddCloseButtonClick(CardInfoJingMaiUIController obj)
        {
            Debug.Log("CardInfoUITask::_jingMaiController_EventOnPropratyAddCloseButtonClick");
            if (state != TaskState.Running || bpc)
            {
                return;
            }

            // stop user guide if necessary
            OnUserGuideEnd();

            _jingMaiController.ShowJingMaiPropertyAdd(false);
        }

        /// <summary>
        /// Holds the guide-pause action queued when a guide starts. OnUserGuideEnd fires and clears
        /// it, and pause and stop drop it.
        /// </summary>
        private event System.Action eventOnUserGuideEnd;

        /// <summary>
        /// Most click handlers call this after their guard. It runs and clears any queued guide-end
        /// action. It then checks for a guide for this screen flagged IsActivateByUIClicked; if one
        /// exists, it launches it with input blocking callbacks and queues the pause of the guide
        /// task for its end.
        /// </summary>
        protected override void OnUserGuideEnd()
        {
            // execute event
            if (eventOnUserGuideEnd != null)
            {
                eventOnUserGuideEnd();
                eventOnUserGuideEnd = null;
            }

            // check new user guide
            ConfUserGuideData guideData = UserGuideUITask.QueryUserGuide(UserGuideUITask.GetLocationByUITaskName(typeof(CardInfoUITask).Name));
            if (guideData != null && guideData.IsActivateByUIClicked)
            {
                UserGuideUITask.LaunchUserGuide(guideData, null, () =>
                {
                    BlockUIInput();
                }, () =>
                {
                    UnblockUIInput();
                }
                );

                eventOnUserGuideEnd += () =>
                {
                    UITaskManager.Instance.PauseUITask(typeof(UserGuideUITask).Name);
                };
            }
        }
    }
}
