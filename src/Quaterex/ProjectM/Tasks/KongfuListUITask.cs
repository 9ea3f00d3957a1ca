/*
 * Lists the player's martial arts and fragments and runs actions on them, steered by a string
 * mode. The mode decides what the cache holds, which button each row shows, and what confirm and
 * select do. _target and _selected carry the chosen martial art and the chosen instance ids
 * between clicks. Each action blocks input and sends one net task. OnActionStop then unblocks
 * input, shows a tip, sets the next mode, and rebuilds the list if the task is still running. The
 * fragment mode first asks the server for the fragment list.
 */
using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.CommonUtility;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// Every martial art the player has, of one sub type or all. A row's icon opens its detail and its
    /// enhance button chooses the unworn martial arts to consume for it (or reforms it); the list's buttons
    /// choose unworn ones to decompose, set one on a card of the battle team, or show the fragments to combine.
    /// </summary>
    public class KongfuListUITask : UITaskBase
    {
        /// <summary>
        /// Outside enhance, a mode name also serves as the suffix of the KongfuList_Tip string key.
        /// </summary>
        private const string ModeList = "KongfuList";
        private const string ModeDecompose = "Decompose";
        private const string ModeEnhance = "Enhance";
        private const string ModeSet = "Set";
        private const string ModeFragment = "Fragment";

        private KongfuSubType _subType;
        private Action _returnAction;
        private string _mode = ModeList;
        private List<ClientKongfuInfo> _kongfus = new List<ClientKongfuInfo>();
        private List<ClientKongfuFragmentInfo> _fragments = new List<ClientKongfuFragmentInfo>();
        /// <summary>
        /// Instance ids chosen for decompose or enhance; every mode change clears them.
        /// </summary>
        private List<ulong> _selected = new List<ulong>();
        /// <summary>
        /// The martial art being enhanced or set. After an action it is kept only when the next
        /// mode is enhance.
        /// </summary>
        private ClientKongfuInfo _target;

        public KongfuListUITask() : base(typeof(KongfuListUITask).Name)
        {
        }

        public void SetupForStart(string mode, Action returnAction, KongfuSubType subType)
        {
            _subType = subType;
            _returnAction = returnAction;
            _mode = ModeList;
        }

        private EquipKongfuListUIController _listCtrl
        {
            get { return _uiCtrl as EquipKongfuListUIController; }
        }

        protected override void StartLoadLayerRes(ScreenLayerDelegate OnLayerLoadFinished)
        {
            _uiLayer = SceneManager.instance.FindOrCreateLayer("KongfuListUI", ScreenLayerType.UI, ResourcePathHelper.GetResPath("KongfuListUI"));
            _uiLayer.events += OnLayerLoadFinished;
        }

        protected override void OnLoadResComplete()
        {
            SceneManager.instance.PushStack(_uiLayer);
            if (_uiCtrl == null)
            {
                // Handlers are wired once per controller; a later load only refreshes the view.
                _uiCtrl = _uiLayer.GetComponentsInChildren<EquipKongfuListUIController>(true)[0];
                _listCtrl.EventOnReturnButtonClick += OnReturnButtonClick;
                // Decompose, set and cancel switch the mode directly; cancel goes back to the
                // list.
                _listCtrl.EventOnDecomposeButtonClick += () => SwitchMode(ModeDecompose);
                _listCtrl.EventOnSetButtonClick += () => SwitchMode(ModeSet);
                _listCtrl.EventOnFragmentButtonClick += OnFragmentButtonClick;
                _listCtrl.EventOnCancelButtonClick += () => SwitchMode(ModeList);
                _listCtrl.EventOnConfirmButtonClick += OnConfirmButtonClick;
                _listCtrl.EventOnReformButtonClick += OnReformButtonClick;
                _listCtrl.EventOnCardButtonClick += OnCardButtonClick;
                _listCtrl.EventOnItemIconClick += OnItemIconClick;
                _listCtrl.EventOnItemEnhanceButtonClick += OnItemEnhanceButtonClick;
                _listCtrl.EventOnItemEquipButtonClick += OnItemEquipButtonClick;
                _listCtrl.EventOnItemSelectButtonClick += OnItemSelectButtonClick;
            }
            UpdateDynamicDataToView();
            UnblockUIInput();
        }

        protected override bool IsNeedUpdateDynamicDataCache()
        {
            // Always true, so the cache is rebuilt from the context on each update.
            return true;
        }

        /// <summary>
        /// The martial arts of the sub type in the default order (the unworn ones while choosing what to
        /// decompose; while enhancing, the target first, then the unworn others), and the fragments held.
        /// </summary>
        protected override void UpdateDynamicDataCacheImpl()
        {
            PlayerContext ctx = GameClient.instance.playerContext;
            // KONGFU_SUBTYPE_NON lets every sub type through. The second filter drops worn martial
            // arts only in decompose and enhance, so, for example, a worn one still shows in set
            // mode.
            _kongfus = ctx.clientKongfuDict.Values.Where(k => _subType == KongfuSubType.KONGFU_SUBTYPE_NON || k.ConfKongfuInfo.SubType == _subType)
                .Where(k => (_mode != ModeDecompose && _mode != ModeEnhance) || !k.IsEquiped()).ToList();
            ctx.SortKongfu(_kongfus, SortType.Default);
            if (_mode == ModeEnhance)
            {
                // Moves the target to the top. If the filter dropped a worn target, Remove finds
                // nothing and Insert still adds it, so in enhance mode the target always heads the
                // list.
                _kongfus.Remove(_target);
                _kongfus.Insert(0, _target);
            }
            // Only fragments with a count above zero are kept.
            _fragments = ctx.clientKongfuFragmentList.Where(f => f.CurrCount > 0).ToList();
        }

        protected override bool IsNeedReloadDynamicRes()
        {
            // Reloads only when the icon of some listed martial art or fragment is missing from
            // the loaded sprites.
            return _kongfus.Select(k => k.ConfKongfuInfo).Concat(_fragments.Select(f => f.ConfKongfuInfo)).Any(k => !_spriteDict.ContainsKey(k.IconRes));
        }

        protected override void CollectAllSpriteForLoadDynamicRes(Dictionary<string, SpriteInfo> spriteDict)
        {
            foreach (ConfKongfu kongfu in _kongfus.Select(k => k.ConfKongfuInfo).Concat(_fragments.Select(f => f.ConfKongfuInfo)))
            {
                // Assigning through the indexer accepts duplicate paths, where Add would throw.
                spriteDict[kongfu.IconRes] = new SpriteInfo(kongfu.IconRes);
            }
        }

        protected override void UpdateDynamicDataToViewImpl(string param = "")
        {
            // The first flag is set in every mode except the list; the second only in decompose
            // and enhance, the modes that mark choices.
            _listCtrl.SetMode(_mode != ModeList, _mode == ModeDecompose || _mode == ModeEnhance, Tip(), _listCtrl.SellButton);
            _listCtrl.ReformButton.gameObject.SetActive(_mode == ModeEnhance);
            // Fragment rows reuse the martial art row. Properties, reform and mark are blanked,
            // SetLevel gets the count held and the combine count, and InstanceId holds the
            // fragment's KongfuId so clicks can find it again.
            if (_mode == ModeFragment)
            {
                List<EquipKongfuListItemUIController> fragmentRows = _listCtrl.ShowRows(_fragments.Count);
                for (int i = 0; i < _fragments.Count; i++)
                {
                    ClientKongfuFragmentInfo fragment = _fragments[i];
                    fragmentRows[i].SetTitle(fragment.ConfKongfuInfo.SubType.ToString());
                    fragmentRows[i].SetIconSprite(_spriteDict[fragment.ConfKongfuInfo.IconRes]);
                    fragmentRows[i].SetBackBoard(fragment.ConfKongfuInfo.Star);
                    fragmentRows[i].SetProperty1(string.Empty, string.Empty);
                    fragmentRows[i].SetProperty2(string.Empty, string.Empty);
                    fragmentRows[i].SetIsFragment(true);
                    fragmentRows[i].SetName(fragment.ConfKongfuInfo.Name);
                    fragmentRows[i].SetLevel(fragment.CurrCount, fragment.CombineCount);
                    fragmentRows[i].SetSubStar(fragment.SubStar);
                    fragmentRows[i].Reform.SetActive(false);
                    fragmentRows[i].SetMark(string.Empty);
                    EquipListUITask.ClearOwnerName(fragmentRows[i], null);
                    fragmentRows[i].InstanceId = (ulong)fragment.KongfuId;
                    fragmentRows[i].SetActiveButton("SelectButton");
                }
                return;
            }
            // List mode shows the enhance button, set mode the equip button, and decompose and
            // enhance the select button.
            string button = _mode == ModeList ? "KongfuEnhanceButton" : (_mode == ModeSet ? "EquipButton" : "SelectButton");
            List<EquipKongfuListItemUIController> rows = _listCtrl.ShowRows(_kongfus.Count);
            for (int i = 0; i < _kongfus.Count; i++)
            {
                // In enhance mode the target's own row gets no button, so it cannot be chosen to
                // consume itself.
                rows[i].InitWithKongfuInstance(_kongfus[i], _spriteDict, _mode == ModeEnhance && _kongfus[i] == _target ? string.Empty : button);
                rows[i].SetIsFragment(false);
                // Marks come from _selected, so chosen rows stay marked after a rebuild.
                rows[i].SetMark(_selected.Contains(_kongfus[i].InstanceId) ? "Selected" : string.Empty);
                EquipListUITask.ClearOwnerName(rows[i], _kongfus[i].GetOwner());
            }
        }

        /// <summary>The mode's tip; while enhancing, the target's experience to its next level and its next reform's cost (none at the top).</summary>
        private string Tip()
        {
            if (_mode != ModeEnhance)
            {
                // For example, decompose mode reads KongfuList_TipDecompose, with an empty
                // fallback.
                return Text("KongfuList_Tip" + _mode, string.Empty);
            }
            // When the needed experience is null, it shows as "-".
            uint? need = _target.GetCurrentEnhanceNeedExp();
            // If the target is at the top, or reformNeedMoney has no entry for its reform level,
            // the top text is shown. Otherwise the tip shows the next level and its silver; for
            // example, ReformLevel 2 shows +3.
            string reform = _target.IsReformTop || !_target.reformNeedMoney.ContainsKey((int)_target.ReformLevel)
                ? Text("KongfuList_ReformTop", "No further reform")
                : Text("KongfuList_TipReform", "Reform +{0}: {1} silver", _target.ReformLevel + 1, _target.GetCurrentReformNeedMoney());
            return Text("KongfuList_TipEnhance", "{0}: exp {1}/{2}; choose the martial arts to consume. {3}",
                _target.ConfKongfuInfo.Name, _target.CurrentExp, need.HasValue ? need.Value.ToString() : "-", reform);
        }

        private void SwitchMode(string mode)
        {
            if (IsInputIgnored())
            {
                return;
            }
            PMCommonUtility.PlaySoundWithID("CommonButton");
            // Every mode change drops the target and the choices before the cache is rebuilt.
            _mode = mode;
            _target = null;
            _selected.Clear();
            UpdateDynamicDataAndView();
        }

        /// <summary>The fragments mode, once the fragments' list has come from the server.</summary>
        private void OnFragmentButtonClick()
        {
            if (IsInputIgnored())
            {
                return;
            }
            // Stays blocked until the fragment list answer arrives.
            BlockUIInput();
            var task = new KongfuFragmentListReqNetTask();
            task.onStop += t =>
            {
                UnblockUIInput();
                if (task.isSuccess)
                {
                    // On success, the switch rebuilds the list from the fragments the context now
                    // holds.
                    SwitchMode(ModeFragment);
                }
                else
                {
                    TipsBoxTask.Show(Text(task.isRelogin ? "NetTaskFailRelogin" : "NetTaskFail", string.Empty));
                }
            };
            task.Start();
        }

        private void OnReturnButtonClick()
        {
            if (IsInputIgnored())
            {
                return;
            }
            PMCommonUtility.PlaySoundWithID("CancelButton");
            // Leaves through ReturnTo with the action given at setup.
            ReturnTo(_returnAction);
        }

        private void OnItemIconClick(EquipKongfuListItemUIController row)
        {
            if (IsInputIgnored())
            {
                return;
            }
            PMCommonUtility.PlaySoundWithID("PageButton");
            // In fragment mode InstanceId holds the KongfuId, so the config is looked up by it;
            // otherwise the martial art is found in the context by its instance id.
            ConfKongfu kongfu = _mode == ModeFragment ? LogicDataHelper.ConfigDataLoader.GetKongfuInfo((int)row.InstanceId)
                : GameClient.instance.playerContext.GetClientKongfuInfoById(row.InstanceId).ConfKongfuInfo;
            // Pauses this task and passes it to the detail screen.
            Pause();
            UITaskManager.Instance.StartUITask<EquipKongfuDetailUITask>(typeof(EquipKongfuDetailUITask).Name,
                task => task.SetupForStart(kongfu, string.Empty, this));
        }

        /// <summary>The row's martial art becomes the one to enhance: the others to consume are chosen next.</summary>
        private void OnItemEnhanceButtonClick(EquipKongfuListItemUIController row)
        {
            if (IsInputIgnored())
            {
                return;
            }
            PMCommonUtility.PlaySoundWithID("CommonButton");
            _mode = ModeEnhance;
            _target = GameClient.instance.playerContext.GetClientKongfuInfoById(row.InstanceId);
            _selected.Clear();
            UpdateDynamicDataAndView();
        }

        /// <summary>Setting a martial art: the team's cards to choose from.</summary>
        private void OnItemEquipButtonClick(EquipKongfuListItemUIController row)
        {
            if (IsInputIgnored())
            {
                return;
            }
            PMCommonUtility.PlaySoundWithID("CommonButton");
            _target = GameClient.instance.playerContext.GetClientKongfuInfoById(row.InstanceId);
            // Card names are listed in battle team order, so the clicked index maps straight back
            // into battleTeamCardList.
            _listCtrl.ShowCardChooser(GameClient.instance.playerContext.battleTeamCardList.ConvertAll(c => c.CardName));
        }

        /// <summary>The martial art goes in the card's slot of its sub type (NeiGong, WaiGong, QingGong, QiTaGong: 0 to 3).</summary>
        private void OnCardButtonClick(int index)
        {
            // A null target means no martial art was chosen, and the click is ignored.
            if (IsInputIgnored() || _target == null)
            {
                return;
            }
            PMCommonUtility.PlaySoundWithID("CommonButton");
            ClientCardInfo card = GameClient.instance.playerContext.battleTeamCardList[index];
            ClientKongfuInfo kongfu = _target;
            BlockUIInput();
            // The slot is the sub type's numeric value minus one; for example, a value of 1 goes
            // to slot 0.
            var task = new KongfuSetNetTask(card, (int)kongfu.ConfKongfuInfo.SubType - 1, kongfu.InstanceId);
            // With no mode given, OnActionStop goes back to the list.
            task.onStop += t => OnActionStop(task, Text("EquipList_SetSucceed", "{0}: {1}", card.CardName, kongfu.ConfKongfuInfo.Name));
            task.Start();
        }

        /// <summary>The target's next reform, when the table has one and the silver and items it costs are held.</summary>
        private void OnReformButtonClick()
        {
            if (IsInputIgnored() || _target == null)
            {
                return;
            }
            PlayerContext ctx = GameClient.instance.playerContext;
            Dictionary<int, uint> items;
            // A level may have no item costs; TryGetValue then leaves items null and the item
            // check below is skipped.
            _target.reformNeedItems.TryGetValue((int)_target.ReformLevel, out items);
            if (_target.IsReformTop || !_target.reformNeedMoney.ContainsKey((int)_target.ReformLevel))
            {
                TipsBoxTask.Show(Text("KongfuList_ReformTop", "No further reform"));
                return;
            }
            // Checks silver first, then each item; a single item held short stops the reform.
            if (ctx.gameMoney < _target.GetCurrentReformNeedMoney() || (items != null && items.Any(i => ctx.GetItemCountById(i.Key) < i.Value)))
            {
                TipsBoxTask.Show(Text("KongfuList_ReformNotEnough", "Not enough silver or items to reform"));
                return;
            }
            PMCommonUtility.PlaySoundWithID("CommonButton");
            ClientKongfuInfo kongfu = _target;
            BlockUIInput();
            var task = new KongfuReformNetTask(kongfu.InstanceId);
            // Stays in enhance mode with the same target. The tip reads kongfu.ReformLevel when
            // the answer arrives, so it shows whatever level that object holds then.
            task.onStop += t => OnActionStop(task, Text("KongfuList_ReformSucceed", "{0}: reform +{1}", kongfu.ConfKongfuInfo.Name, kongfu.ReformLevel), ModeEnhance);
            task.Start();
        }

        /// <summary>Decompose and enhance mark the martial art chosen or not; fragments are combined when enough are held.</summary>
        private void OnItemSelectButtonClick(EquipKongfuListItemUIController row)
        {
            if (IsInputIgnored())
            {
                return;
            }
            PMCommonUtility.PlaySoundWithID("CommonButton");
            if (_mode == ModeFragment)
            {
                ClientKongfuFragmentInfo fragment = _fragments.Find(f => f.KongfuId == (int)row.InstanceId);
                // For example, with 3 held and 5 needed, the tip reads 3/5 and no request is sent.
                if (fragment.CurrCount < fragment.CombineCount)
                {
                    TipsBoxTask.Show(Text("EquipList_FragmentNotEnough", "{0}/{1}", fragment.CurrCount, fragment.CombineCount));
                    return;
                }
                BlockUIInput();
                var combine = new KongfuFragmentCombineNetTask(fragment.KongfuId);
                combine.onStop += t => OnActionStop(combine, Text("EquipList_CombineSucceed", "{0}", fragment.ConfKongfuInfo.Name), ModeFragment);
                combine.Start();
                return;
            }
            // Remove also acts as the toggle: an id that was not chosen is added, and a second
            // click takes it out again.
            if (!_selected.Remove(row.InstanceId))
            {
                _selected.Add(row.InstanceId);
            }
            // Only this row's mark changes; the list is not rebuilt.
            row.SetMark(_selected.Contains(row.InstanceId) ? "Selected" : string.Empty);
        }

        private void OnConfirmButtonClick()
        {
            if (IsInputIgnored())
            {
                return;
            }
            if (_selected.Count == 0)
            {
                TipsBoxTask.Show(Text("EquipList_NoneSelected", string.Empty));
                return;
            }
            // The top-level check applies only when enhancing.
            if (_mode == ModeEnhance && _target.IsEnhanceTop)
            {
                TipsBoxTask.Show(Text("KongfuList_EnhanceTop", "Already at its top level"));
                return;
            }
            PMCommonUtility.PlaySoundWithID("CommonButton");
            BlockUIInput();
            if (_mode == ModeEnhance)
            {
                ClientKongfuInfo kongfu = _target;
                // new List copies the ids, so clearing _selected in OnActionStop leaves the
                // request's list unchanged.
                var enhance = new KongfuEnhanceNetTask(kongfu.InstanceId, new List<ulong>(_selected));
                // Stays in enhance mode with the same target, so further martial arts can be
                // consumed next.
                enhance.onStop += t => OnActionStop(enhance, Text("KongfuList_EnhanceSucceed", "{0}: Lv.{1}", kongfu.ConfKongfuInfo.Name, kongfu.EnhanceLevel), ModeEnhance);
                enhance.Start();
                return;
            }
            // Decompose returns to the list mode afterwards.
            var task = new KongfuDecomposeNetTask(new List<ulong>(_selected));
            task.onStop += t => OnActionStop(task, Text("KongfuList_DecomposeSucceed", string.Empty));
            task.Start();
        }

        /// <summary>After an action's request: its tip and the list again (in the mode given), or the failure's tip.</summary>
        private void OnActionStop(NetworkTransactionTask task, string successTip, string nextMode = ModeList)
        {
            UnblockUIInput();
            if (task.isSuccess)
            {
                TipsBoxTask.Show(successTip);
                _mode = nextMode;
                _selected.Clear();
                // The target is kept only when staying in enhance mode.
                _target = nextMode == ModeEnhance ? _target : null;
            }
            else
            {
                TipsBoxTask.Show(Text(task.isRelogin ? "NetTaskFailRelogin" : "NetTaskFail", string.Empty));
            }
            // The list is rebuilt only while the task is Running; in any other state, the view is
            // left alone.
            if (state == TaskState.Running)
            {
                UpdateDynamicDataAndView();
            }
        }
    }
}
