/*
 * Lists the player's equipment or fragments in one of five modes held in _mode. The modes are the
 * plain list, choosing pieces to sell or to decompose, choosing a piece to set on a battle-team
 * card, and the fragment list. Each mode switch, and each request that stops while Running, goes
 * through UpdateDynamicDataAndView. That rebuilds the filtered, sorted lists and prunes the
 * selection before redrawing. Sell, decompose, combine and set each block input and start a net
 * task whose onStop calls OnActionStop, which unblocks input, shows a tip and resets the choice.
 * The icon and enhance buttons pause this task and start the detail or the enhance screen.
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
    /// Every piece of equipment the player has, of one sub type or all. A row's icon opens its detail and
    /// its enhance button the enhance and reform screen; the list's buttons choose pieces to sell or to
    /// decompose, set a piece on a card of the battle team, or show the fragments to combine.
    /// </summary>
    public class EquipListUITask : UITaskBase
    {
        /// <summary>
        /// Each mode name is also appended to the tip key, e.g. "EquipList_Tip" + ModeSell gives
        /// EquipList_TipSell.
        /// </summary>
        private const string ModeList = "EquipList";
        private const string ModeSell = "Sell";
        private const string ModeDecompose = "Decompose";
        private const string ModeSet = "Set";
        private const string ModeFragment = "Fragment";

        /// <summary>
        /// EQUIP_SUBTYPE_NON lists pieces of every sub type.
        /// </summary>
        private EquipSubType _subType;
        private Action _returnAction;
        private string _mode = ModeList;
        /// <summary>
        /// Rebuilt by UpdateDynamicDataCacheImpl. Row i on screen shows _equips[i].
        /// </summary>
        private List<ClientEquipInfo> _equips = new List<ClientEquipInfo>();
        private List<ClientEquipFragmentInfo> _fragments = new List<ClientEquipFragmentInfo>();
        /// <summary>
        /// Instance ids chosen for sell or decompose. The list is cleared on every mode switch and
        /// after a successful action, and pruned on every cache rebuild.
        /// </summary>
        private List<ulong> _selected = new List<ulong>();
        /// <summary>
        /// The piece whose equip button was pressed last. OnCardButtonClick does nothing while it
        /// is null.
        /// </summary>
        private ClientEquipInfo _equipToSet;

        public EquipListUITask() : base(typeof(EquipListUITask).Name)
        {
        }

        /// <summary>
        /// mode is not read, so after this setup the task opens in the plain list.
        /// </summary>
        public void SetupForStart(string mode, Action returnAction, EquipSubType subType)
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
            _uiLayer = SceneManager.instance.FindOrCreateLayer("EquipListUI", ScreenLayerType.UI, ResourcePathHelper.GetResPath("EquipListUI"));
            _uiLayer.events += OnLayerLoadFinished;
        }

        protected override void OnLoadResComplete()
        {
            SceneManager.instance.PushStack(_uiLayer);
            if (_uiCtrl == null)
            {
                _uiCtrl = _uiLayer.GetComponentsInChildren<EquipKongfuListUIController>(true)[0];
                _listCtrl.EventOnReturnButtonClick += OnReturnButtonClick;
                _listCtrl.EventOnSellButtonClick += () => SwitchMode(ModeSell);
                _listCtrl.EventOnDecomposeButtonClick += () => SwitchMode(ModeDecompose);
                _listCtrl.EventOnSetButtonClick += () => SwitchMode(ModeSet);
                _listCtrl.EventOnFragmentButtonClick += () => SwitchMode(ModeFragment);
                _listCtrl.EventOnCancelButtonClick += () => SwitchMode(ModeList);
                _listCtrl.EventOnConfirmButtonClick += OnConfirmButtonClick;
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
            // Always true, so the lists are rebuilt on every update and pick up sales, combines
            // and sets.
            return true;
        }

        /// <summary>
        /// The pieces of the sub type (the unworn ones while choosing what to sell or decompose), in the
        /// default order, and the fragments, combinable first.
        /// </summary>
        protected override void UpdateDynamicDataCacheImpl()
        {
            PlayerContext ctx = GameClient.instance.playerContext;
            // Sell and Decompose drop worn pieces, and the other modes keep them. For example, a
            // worn weapon appears in EquipList and Set but not in Sell.
            _equips = ctx.clientEquipDict.Values.Where(e => _subType == EquipSubType.EQUIP_SUBTYPE_NON || e.EquipType == _subType)
                .Where(e => !e.IsEquiped() || (_mode != ModeSell && _mode != ModeDecompose)).ToList();
            ctx.SortEquip(_equips, SortType.Default);
            // Fragments with a held count of zero are left out.
            _fragments = new List<ClientEquipFragmentInfo>(ctx.clientEquipFragmentList.Where(f => f.CurrCount > 0));
            ctx.SortEquipFragment(_fragments, SortType.Default);
            // Selected ids whose piece is no longer listed, e.g. one just sold, are removed, so
            // confirm sends only listed pieces.
            _selected.RemoveAll(id => !_equips.Any(e => e.InstanceId == id));
        }

        protected override bool IsNeedReloadDynamicRes()
        {
            // Resources reload when any equipment or fragment icon is not yet cached.
            return _equips.Any(e => !_spriteDict.ContainsKey(e.ConfEquipInfo.IconRes))
                || _fragments.Any(f => !_spriteDict.ContainsKey(f.ConfEquipInfo.IconRes));
        }

        protected override void CollectAllSpriteForLoadDynamicRes(Dictionary<string, SpriteInfo> spriteDict)
        {
            // Equipment and fragments that share an icon write one dictionary entry.
            foreach (string icon in _equips.Select(e => e.ConfEquipInfo.IconRes).Concat(_fragments.Select(f => f.ConfEquipInfo.IconRes)))
            {
                spriteDict[icon] = new SpriteInfo(icon);
            }
        }

        protected override void UpdateDynamicDataToViewImpl(string param = "")
        {
            // Every mode but the plain list counts as choosing. The second flag is set only for
            // Sell and Decompose, and the tip text falls back to empty.
            bool choosing = _mode != ModeList;
            _listCtrl.SetMode(choosing, _mode == ModeSell || _mode == ModeDecompose, Text("EquipList_Tip" + _mode, string.Empty));
            // Fragment mode draws only fragment rows and returns before the equipment rows.
            if (_mode == ModeFragment)
            {
                List<EquipKongfuListItemUIController> fragmentRows = _listCtrl.ShowRows(_fragments.Count);
                for (int i = 0; i < _fragments.Count; i++)
                {
                    ShowFragment(fragmentRows[i], _fragments[i]);
                }
                return;
            }
            // The row button depends on the mode: enhance in the list, equip in Set, and select in
            // Sell and Decompose.
            string button = _mode == ModeList ? "EquipEnhanceButton" : (_mode == ModeSet ? "EquipButton" : "SelectButton");
            List<EquipKongfuListItemUIController> rows = _listCtrl.ShowRows(_equips.Count);
            for (int i = 0; i < _equips.Count; i++)
            {
                rows[i].InitWithEquipInstance(_equips[i], _spriteDict, button);
                rows[i].SetIsFragment(false);
                ClearOwnerName(rows[i], _equips[i].GetOwner());
                // The mark is recomputed from _selected on every draw, so a reused row does not
                // keep an old mark.
                rows[i].SetMark(_selected.Contains(_equips[i].InstanceId) ? "Selected" : string.Empty);
            }
        }

        /// <summary>A fragment row: the equipment it makes, the fragments held of those needed, and the combine
        /// (select) button.</summary>
        private void ShowFragment(EquipKongfuListItemUIController row, ClientEquipFragmentInfo fragment)
        {
            // Any sub type other than Weapon and Armor is titled Jewelry.
            row.SetTitle(fragment.ConfEquipInfo.SubType == EquipSubType.Weapon ? "Weapon" : (fragment.ConfEquipInfo.SubType == EquipSubType.Armor ? "Armor" : "Jewelry"));
            row.SetIconSprite(_spriteDict[fragment.ConfEquipInfo.IconRes]);
            row.SetIsFragment(true);
            row.SetBackBoard(fragment.Star);
            row.SetName(fragment.ConfEquipInfo.Name);
            row.SetSubStar(fragment.SubStar);
            row.SetATK(fragment.ConfEquipInfo.InitPropertiesAttack);
            row.SetHP(fragment.ConfEquipInfo.InitPropertiesHP);
            // The level slot shows the held count against the count needed to combine.
            row.SetLevel((int)fragment.CurrCount, fragment.CombineCount);
            ClearOwnerName(row, null);
            row.SetMark(string.Empty);
            row.Reform.SetActive(false);
            // For a fragment row, InstanceId carries the equipment id. OnItemIconClick and
            // OnItemSelectButtonClick read it back as an int in fragment mode.
            row.InstanceId = (ulong)fragment.EquipId;
            row.SetActiveButton("SelectButton");
        }

        /// <summary>A row of no card's piece hides the owner mark and blanks its name from the row's last use.</summary>
        internal static void ClearOwnerName(EquipKongfuListItemUIController row, ClientCardInfo owner)
        {
            // A row with an owner is left as it is here.
            if (owner == null)
            {
                row.SetEquipedWithMark(null);
                row.EquipedWithCardNameLabel.text = string.Empty;
            }
        }

        private void SwitchMode(string mode)
        {
            if (IsInputIgnored())
            {
                return;
            }
            PMCommonUtility.PlaySoundWithID("CommonButton");
            _mode = mode;
            // Changing mode drops the selection, so choices made for selling never carry into
            // decomposing.
            _selected.Clear();
            UpdateDynamicDataAndView();
        }

        private void OnReturnButtonClick()
        {
            if (IsInputIgnored())
            {
                return;
            }
            PMCommonUtility.PlaySoundWithID("CancelButton");
            ReturnTo(_returnAction);
        }

        private void OnItemIconClick(EquipKongfuListItemUIController row)
        {
            if (IsInputIgnored())
            {
                return;
            }
            PMCommonUtility.PlaySoundWithID("PageButton");
            // In fragment mode the row id is a config equipment id. In every other mode it is an
            // instance id looked up in the player's equipment.
            ConfEquip equip = _mode == ModeFragment ? LogicDataHelper.ConfigDataLoader.GetEquipInfo((int)row.InstanceId)
                : GameClient.instance.playerContext.GetClientEquipInfoById(row.InstanceId).ConfEquipInfo;
            // This task is passed as the source task, so closing the detail resumes it.
            Pause();
            UITaskManager.Instance.StartUITask<EquipKongfuDetailUITask>(typeof(EquipKongfuDetailUITask).Name,
                task => task.SetupForStart(equip, string.Empty, this));
        }

        private void OnItemEnhanceButtonClick(EquipKongfuListItemUIController row)
        {
            if (IsInputIgnored())
            {
                return;
            }
            PMCommonUtility.PlaySoundWithID("CommonButton");
            ClientEquipInfo equip = GameClient.instance.playerContext.GetClientEquipInfoById(row.InstanceId);
            Pause();
            // The return action given to the enhance screen starts an EquipListUITask by name,
            // without calling SetupForStart.
            UITaskManager.Instance.StartUITask<EquipEnhanceReformUITask>(typeof(EquipEnhanceReformUITask).Name,
                task => task.SetupForStart(equip, () => UITaskManager.Instance.StartUITask<EquipListUITask>(typeof(EquipListUITask).Name)));
        }

        /// <summary>Sell and decompose mark the piece chosen or not; fragments are combined when enough are held.</summary>
        private void OnItemSelectButtonClick(EquipKongfuListItemUIController row)
        {
            if (IsInputIgnored())
            {
                return;
            }
            PMCommonUtility.PlaySoundWithID("CommonButton");
            if (_mode != ModeFragment)
            {
                // Remove returns false when the id was not chosen, so one click toggles the
                // choice.
                if (!_selected.Remove(row.InstanceId))
                {
                    _selected.Add(row.InstanceId);
                }
                // Only this row's mark changes, and no full redraw follows.
                row.SetMark(_selected.Contains(row.InstanceId) ? "Selected" : string.Empty);
                return;
            }
            ClientEquipFragmentInfo fragment = GameClient.instance.playerContext.GetClientEquipFragmentInfoById((int)row.InstanceId);
            // When too few fragments are held, a tip shows held over needed, e.g. 7/10, and
            // nothing is sent.
            if (!fragment.IsCombineable())
            {
                TipsBoxTask.Show(Text("EquipList_FragmentNotEnough", "{0}/{1}", fragment.CurrCount, fragment.CombineCount));
                return;
            }
            BlockUIInput();
            var task = new EquipFragmentCombineNetTask(fragment.EquipId);
            // The success tip is built when the request stops, from the fragment captured at click
            // time.
            task.onStop += t => OnActionStop(t as NetworkTransactionTask, Text("EquipList_CombineSucceed", "{0}", fragment.ConfEquipInfo.Name));
            task.Start();
        }

        /// <summary>Setting a piece: the team's cards to choose from.</summary>
        private void OnItemEquipButtonClick(EquipKongfuListItemUIController row)
        {
            if (IsInputIgnored())
            {
                return;
            }
            PMCommonUtility.PlaySoundWithID("CommonButton");
            _equipToSet = GameClient.instance.playerContext.GetClientEquipInfoById(row.InstanceId);
            // Names follow battleTeamCardList order, so the chooser's index maps straight back to
            // the card in OnCardButtonClick.
            _listCtrl.ShowCardChooser(GameClient.instance.playerContext.battleTeamCardList.ConvertAll(c => c.CardName));
        }

        /// <summary>The piece goes in the card's slot of its sub type (weapon, armor, jewelry: 0, 1, 2).</summary>
        private void OnCardButtonClick(int index)
        {
            if (IsInputIgnored() || _equipToSet == null)
            {
                return;
            }
            PMCommonUtility.PlaySoundWithID("CommonButton");
            ClientCardInfo card = GameClient.instance.playerContext.battleTeamCardList[index];
            BlockUIInput();
            // Subtracting one from the sub type gives the slot index in the summary.
            var task = new EquipSetNetTask(card, (int)_equipToSet.EquipType - 1, _equipToSet.InstanceId);
            // The tip argument is evaluated before OnActionStop runs, so _equipToSet is still set
            // when its name is read.
            task.onStop += t => OnActionStop(t as NetworkTransactionTask, Text("EquipList_SetSucceed", "{0}: {1}", card.CardName, _equipToSet.ConfEquipInfo.Name));
            task.Start();
        }

        private void OnConfirmButtonClick()
        {
            if (IsInputIgnored())
            {
                return;
            }
            // Confirm with nothing chosen shows a tip and sends nothing.
            if (_selected.Count == 0)
            {
                TipsBoxTask.Show(Text("EquipList_NoneSelected", string.Empty));
                return;
            }
            PMCommonUtility.PlaySoundWithID("CommonButton");
            BlockUIInput();
            // The request gets a copy, so later changes to _selected do not reach it.
            var chosen = new List<ulong>(_selected);
            if (_mode == ModeSell)
            {
                // The money is summed before the sale, while the pieces are still held. For
                // example, pieces selling for 100 and 250 give 350.
                int money = chosen.Sum(id => GameClient.instance.playerContext.GetClientEquipInfoById(id).SellMoney);
                var sell = new EquipSellNetTask(chosen);
                sell.onStop += t => OnActionStop(t as NetworkTransactionTask, Text("EquipList_SellSucceed", "{0}", money));
                sell.Start();
                return;
            }
            // Any confirm outside Sell is sent as a decompose.
            var decompose = new EquipDecomposeNetTask(chosen);
            decompose.onStop += t => OnActionStop(t as NetworkTransactionTask, Text("EquipList_DecomposeSucceed", string.Empty));
            decompose.Start();
        }

        /// <summary>After an action's request: its tip and the list again, or the failure's tip.</summary>
        private void OnActionStop(NetworkTransactionTask task, string successTip)
        {
            UnblockUIInput();
            if (task.isSuccess)
            {
                TipsBoxTask.Show(successTip);
                // A success keeps the fragment list open after a combine, and every other action
                // goes back to the plain list.
                _mode = _mode == ModeFragment ? ModeFragment : ModeList;
                _selected.Clear();
                _equipToSet = null;
            }
            else
            {
                TipsBoxTask.Show(Text(task.isRelogin ? "NetTaskFailRelogin" : "NetTaskFail", string.Empty));
            }
            // The cache and view are rebuilt after failures too, whenever the task is Running.
            if (state == TaskState.Running)
            {
                UpdateDynamicDataAndView();
            }
        }
    }
}
