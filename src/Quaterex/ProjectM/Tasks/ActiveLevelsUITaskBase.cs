/*
 * Drives one event-level screen. Subclasses supply the level, need-level and box lists in matching
 * order, plus the open flag and the challenge count, and this base turns them into the shared
 * controller's view. Loading finds or creates the layer and collects every box's drop icons. On
 * completion it pushes the layer, hooks the controller's buttons once and draws the view. Each
 * redraw locks levels, restores the remembered level id or falls back to the controller's default,
 * and lists that level's box. Play and sweep act on the remembered id, and a sweep blocks input
 * until its task stops, then redraws.
 */
using Quaterex.ProjectM.CommonUtility;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.ConfigDataLoader;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Protocol;
using System;
using System.Collections.Generic;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// The event screens of four levels on ChuangWangBaoZangBaseUIController: each level opens at a
    /// player level, shows its reward box, and is fought or swept while the day's challenges last.
    /// </summary>
    public abstract class ActiveLevelsUITaskBase : UITaskBase
    {
        /// <summary>
        /// When set, the return button calls this instead of PVEEventUITask.ReturnBack.
        /// </summary>
        protected Action _returnAction;
        /// <summary>
        /// Id of the level shown as selected, where 0 means none. It survives redraws so a refresh
        /// keeps the player's choice. A tab click resets it, so the next redraw takes the
        /// controller's default.
        /// </summary>
        private int _selectedLevelId;

        protected ActiveLevelsUITaskBase(string name) : base(name)
        {
        }

        /// <summary>
        /// Null until OnLoadResComplete finds the controller, and also null if _uiCtrl holds a
        /// controller of another type.
        /// </summary>
        private protected ChuangWangBaoZangBaseUIController _ctrl
        {
            get { return _uiCtrl as ChuangWangBaoZangBaseUIController; }
        }

        protected static ClientConfigDataLoader Loader
        {
            get { return (ClientConfigDataLoader)LogicDataHelper.ConfigDataLoader; }
        }

        protected abstract string LayerName { get; }
        /// <summary>
        /// LevelIds, NeedLevels and BoxIds are read by position together: entry i of each belongs
        /// to the same level, so the three must share order and length.
        /// </summary>
        protected abstract List<int> LevelIds { get; }
        protected abstract List<int> NeedLevels { get; }
        protected abstract List<int> BoxIds { get; }
        /// <summary>Every box either of the screen's instances shows, for their icons.</summary>
        protected abstract IEnumerable<int> AllBoxIds { get; }
        protected abstract string Desc { get; }
        /// <summary>
        /// False locks every level whatever the player's level, and makes a locked-level click show
        /// the closed tip instead of the need-level tip.
        /// </summary>
        protected abstract bool IsOpen { get; }
        /// <summary>
        /// Play and sweep both refuse while this is 0 or below; each redraw shows it as the
        /// remaining count.
        /// </summary>
        protected abstract int ChallengeCountLeft { get; }
        protected abstract void ShowTabs();
        protected abstract void StartBattle(ConfPveLevelInfo level, int index);
        protected abstract NetworkTransactionTask CreateSweepTask(ConfPveLevelInfo level);

        protected virtual void OnTabClick(bool money)
        {
        }

        /// <summary>Whether the screen offers a refresh of the day's challenges.</summary>
        protected virtual bool HasRefresh
        {
            get { return false; }
        }

        protected virtual void OnRefreshButtonClick()
        {
        }

        protected override void StartLoadLayerRes(ScreenLayerDelegate OnLayerLoadFinished)
        {
            // Finds the layer by name or creates it from that name's resource path; the
            // load-finished callback is attached to the layer's events.
            _uiLayer = SceneManager.instance.FindOrCreateLayer(LayerName, ScreenLayerType.UI, ResourcePathHelper.GetResPath(LayerName));
            _uiLayer.events += OnLayerLoadFinished;
        }

        protected override bool IsNeedReloadDynamicRes()
        {
            return true;
        }

        protected override void CollectAllSpriteForLoadDynamicRes(Dictionary<string, SpriteInfo> spriteDict)
        {
            // Covers every box in AllBoxIds, not only the current BoxIds. Drops without an icon
            // are skipped, and the ContainsKey check keeps Add from throwing when two boxes share
            // an item.
            foreach (int boxId in AllBoxIds)
            {
                foreach (ProDropItemInfo drop in BoxDrops(boxId))
                {
                    string icon, itemName;
                    bool isFragment = false;
                    PlayerContext.GetDetailFromDropItemInfo(drop, out icon, out itemName, ref isFragment);
                    if (!string.IsNullOrEmpty(icon) && !spriteDict.ContainsKey(icon))
                    {
                        spriteDict.Add(icon, new SpriteInfo(icon));
                    }
                }
            }
        }

        /// <summary>
        /// An unknown box id yields an empty list rather than null, so callers can loop without a
        /// check. Each content entry becomes a drop info with its type stored as the int value.
        /// </summary>
        protected static List<ProDropItemInfo> BoxDrops(int boxId)
        {
            ConfStaticBox box = LogicDataHelper.ConfigDataLoader.GetStaticBoxInfo(boxId);
            return box == null ? new List<ProDropItemInfo>() : box.Content.ConvertAll(c => new ProDropItemInfo { Type = (int)c.Type, Id = c.Id, Num = c.Num });
        }

        protected override void OnLoadResComplete()
        {
            // The layer is pushed on every completion. The controller lookup and event hooks below
            // run only the first time, while _uiCtrl is still null, so handlers are not attached
            // twice after a reload.
            SceneManager.instance.PushStack(_uiLayer);
            if (_uiCtrl == null)
            {
                // Searches inactive children too; indexing [0] throws if the layer holds no such
                // controller.
                _uiCtrl = _uiLayer.GetComponentsInChildren<ChuangWangBaoZangBaseUIController>(true)[0];
                _ctrl.eventOnPlayButtonClick += OnPlayButtonClick;
                _ctrl.eventOnReturnButtonClick += OnReturnButtonClick;
                _ctrl.eventOnMainUIButtonClick += OnUIMainUIButtonClick;
                _ctrl.eventOnPveMoneyTabClick += () => OnTab(true);
                _ctrl.eventOnPveEventTabClick += () => OnTab(false);
                _ctrl.Sweep.EventOnSweepButtonClick += OnSweepButtonClick;
                // The virtual refresh handler makes no input check of its own, so the check is
                // made here before it runs.
                _ctrl.Sweep.EventOnRefreshButtonClick += () => { if (!IsInputIgnored()) OnRefreshButtonClick(); };
                _ctrl.SetSweepEnable();
                // The refresh button is shown only for subclasses whose HasRefresh returns true.
                _ctrl.Sweep.RefreshButton.gameObject.SetActive(HasRefresh);
            }
            // The view is drawn before input is unblocked, so the first click already sees the
            // levels and the selection.
            UpdateDynamicDataToView();
            UnblockUIInput();
        }

        protected override void UpdateDynamicDataToViewImpl(string param = "")
        {
            ShowTabs();
            List<ConfPveLevelInfo> levels = LevelIds.ConvertAll(id => LogicDataHelper.ConfigDataLoader.GetPveLevelInfo(id));
            // A level is locked while the instance is closed or its need level exceeds the
            // player's bjLevel. For example, need 30 against bjLevel 25 locks it, but need 25
            // against 25 does not.
            List<bool> locked = NeedLevels.ConvertAll(need => !IsOpen || need > GameClient.instance.playerContext.bjLevel);
            _ctrl.SetPveLevels(levels, locked, NeedLevels);
            _ctrl.RegPveLevelItemClickEvent(OnLevelItemClick);
            _ctrl.SetRemainChallengeCount(ChallengeCountLeft);
            ChuangWangBaoZangLevelItemController selected = null;
            // The remembered level is kept only if a valid, unlocked slot still shows it.
            // Otherwise the controller's default is used, and a null default leaves Select with
            // nothing selected.
            foreach (ChuangWangBaoZangLevelItemController item in new[] { _ctrl.levelSelect_0, _ctrl.levelSelect_1, _ctrl.levelSelect_2, _ctrl.levelSelect_3 })
            {
                if (item.IsValid && !item.IsLocked && item.LevelInfo.LevelId == _selectedLevelId)
                {
                    selected = item;
                }
            }
            Select(selected ?? _ctrl.GetDefaultSelectedLevel());
        }

        private void Select(ChuangWangBaoZangLevelItemController item)
        {
            // Clearing first drops the old highlight and drop list, so a null item leaves the
            // panel empty with id 0.
            _ctrl.ClearDynamicState();
            _selectedLevelId = item == null ? 0 : item.LevelInfo.LevelId;
            if (item == null)
            {
                return;
            }
            item.SetSelectedState(true);
            _ctrl.SetLevelDescription(item.LevelInfo.Name + "\n" + Desc);
            var names = new List<string>();
            var sprites = new List<SpriteInfo>();
            var fragments = new List<bool>();
            // The box is found through the level's position in LevelIds, so BoxIds must be
            // parallel to it. IndexOf returns -1 for an id not in the list, and the indexer then
            // throws.
            foreach (ProDropItemInfo drop in BoxDrops(BoxIds[LevelIds.IndexOf(_selectedLevelId)]))
            {
                string icon, itemName;
                bool isFragment = false;
                PlayerContext.GetDetailFromDropItemInfo(drop, out icon, out itemName, ref isFragment);
                SpriteInfo sprite;
                names.Add(itemName + " x" + drop.Num);
                // Sprites come from the dictionary filled at load time. A null icon, or one not
                // loaded, gets a SpriteInfo with an empty name, so names, sprites and fragments
                // stay the same length. A drop of 3 is named as the item name followed by " x3".
                sprites.Add(icon != null && _spriteDict.TryGetValue(icon, out sprite) ? sprite : new SpriteInfo(string.Empty));
                fragments.Add(isFragment);
            }
            _ctrl.SetDropItems(names, sprites, fragments);
        }

        protected static void ShowTip(string key, params object[] args)
        {
            // The key doubles as the default text when the table lacks it; args then fill that
            // text's placeholders.
            TipsBoxTask.Show(string.Format(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(key, key).Value, args), 2);
        }

        private void OnTab(bool money)
        {
            if (!IsInputIgnored())
            {
                PMCommonUtility.PlaySoundWithID("CommonButton");
                // Resetting before the subclass switches tabs means the next redraw picks the new
                // tab's default level instead of an id left over from the old tab.
                _selectedLevelId = 0;
                OnTabClick(money);
            }
        }

        private void OnLevelItemClick(ChuangWangBaoZangLevelItemController item)
        {
            if (IsInputIgnored())
            {
                return;
            }
            PMCommonUtility.PlaySoundWithID("CommonButton");
            if (item.IsLocked)
            {
                // The closed tip takes precedence; the need-level tip is shown only while the
                // instance is open, with the item's need level as its format argument.
                ShowTip(IsOpen ? "ActiveLevel_NeedLevel" : "ActiveLevel_Closed", item.NeedBjLevel);
                return;
            }
            Select(item);
        }

        /// <summary>
        /// Fights the selected level while the instance is open and challenges are left.
        /// </summary>
        private void OnPlayButtonClick()
        {
            if (IsInputIgnored() || _selectedLevelId == 0)
            {
                return;
            }
            if (ChallengeCountLeft <= 0)
            {
                ShowTip("ActiveLevel_ChallengeCountMax");
                return;
            }
            PMCommonUtility.PlaySoundWithID("FunctionButton");
            // StartBattle receives both the level's config and its position in LevelIds, which
            // subclasses can use to address the parallel lists.
            StartBattle(LogicDataHelper.ConfigDataLoader.GetPveLevelInfo(_selectedLevelId), LevelIds.IndexOf(_selectedLevelId));
        }

        /// <summary>
        /// Sweeps the selected level, which gives its box for a challenge; the server refuses a
        /// level not yet won.
        /// </summary>
        private void OnSweepButtonClick()
        {
            if (IsInputIgnored() || _selectedLevelId == 0)
            {
                return;
            }
            if (ChallengeCountLeft <= 0)
            {
                ShowTip("ActiveLevel_ChallengeCountMax");
                return;
            }
            PMCommonUtility.PlaySoundWithID("CommonButton");
            // Input stays blocked until the task stops, whether it succeeded or failed, so a
            // second sweep cannot be started meanwhile.
            BlockUIInput();
            NetworkTransactionTask netTask = CreateSweepTask(LogicDataHelper.ConfigDataLoader.GetPveLevelInfo(_selectedLevelId));
            netTask.onStop += task =>
            {
                UnblockUIInput();
                // The tip is chosen in order: success, then relogin failure, then any other
                // failure. The redraw afterwards shows counts and locks as they stand after the
                // reply.
                ShowTip(netTask.isSuccess ? "ActiveLevel_SweepDone" : netTask.isRelogin ? "NetTaskFailRelogin" : "ActiveLevel_SweepFail");
                UpdateDynamicDataToView();
            };
            netTask.Start();
        }

        private void OnReturnButtonClick()
        {
            if (IsInputIgnored())
            {
                return;
            }
            PMCommonUtility.PlaySoundWithID("CancelButton");
            // A set _returnAction replaces the default way back entirely.
            if (_returnAction != null)
            {
                _returnAction();
            }
            else
            {
                PVEEventUITask.ReturnBack(this);
            }
        }
    }
}
