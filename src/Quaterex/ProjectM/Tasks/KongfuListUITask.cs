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
    /// Every martial art the player has, of one sub type or all. A row's icon opens its detail; the
    /// decompose button chooses unworn ones to decompose.
    /// </summary>
    public class KongfuListUITask : UITaskBase
    {
        private KongfuSubType _subType;
        private Action _returnAction;
        private bool _decomposing;
        private List<ClientKongfuInfo> _kongfus = new List<ClientKongfuInfo>();
        private List<ulong> _selected = new List<ulong>();

        public KongfuListUITask() : base(typeof(KongfuListUITask).Name)
        {
        }

        public void SetupForStart(string mode, Action returnAction, KongfuSubType subType)
        {
            _subType = subType;
            _returnAction = returnAction;
            _decomposing = false;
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
                _uiCtrl = _uiLayer.GetComponentsInChildren<EquipKongfuListUIController>(true)[0];
                _listCtrl.EventOnReturnButtonClick += OnReturnButtonClick;
                _listCtrl.EventOnDecomposeButtonClick += () => SwitchMode(true);
                _listCtrl.EventOnCancelButtonClick += () => SwitchMode(false);
                _listCtrl.EventOnConfirmButtonClick += OnConfirmButtonClick;
                _listCtrl.EventOnItemIconClick += OnItemIconClick;
                _listCtrl.EventOnItemSelectButtonClick += OnItemSelectButtonClick;
            }
            UpdateDynamicDataToView();
            UnblockUIInput();
        }

        protected override bool IsNeedUpdateDynamicDataCache()
        {
            return true;
        }

        /// <summary>The martial arts of the sub type (the unworn ones while choosing), in the default order.</summary>
        protected override void UpdateDynamicDataCacheImpl()
        {
            PlayerContext ctx = GameClient.instance.playerContext;
            _kongfus = ctx.clientKongfuDict.Values.Where(k => _subType == KongfuSubType.KONGFU_SUBTYPE_NON || k.ConfKongfuInfo.SubType == _subType)
                .Where(k => !_decomposing || !k.IsEquiped()).ToList();
            ctx.SortKongfu(_kongfus, SortType.Default);
        }

        protected override bool IsNeedReloadDynamicRes()
        {
            return _kongfus.Any(k => !_spriteDict.ContainsKey(k.ConfKongfuInfo.IconRes));
        }

        protected override void CollectAllSpriteForLoadDynamicRes(Dictionary<string, SpriteInfo> spriteDict)
        {
            foreach (ClientKongfuInfo kongfu in _kongfus)
            {
                spriteDict[kongfu.ConfKongfuInfo.IconRes] = new SpriteInfo(kongfu.ConfKongfuInfo.IconRes);
            }
        }

        protected override void UpdateDynamicDataToViewImpl(string param = "")
        {
            string tip = _decomposing ? LogicDataHelper.ConfigDataLoader.GetStringTableInfo("KongfuList_TipDecompose", string.Empty).Value : string.Empty;
            _listCtrl.SetMode(_decomposing, true, tip, _listCtrl.SellButton, _listCtrl.SetButton, _listCtrl.FragmentButton);
            List<EquipKongfuListItemUIController> rows = _listCtrl.ShowRows(_kongfus.Count);
            for (int i = 0; i < _kongfus.Count; i++)
            {
                rows[i].InitWithKongfuInstance(_kongfus[i], _spriteDict, _decomposing ? "SelectButton" : string.Empty);
                rows[i].SetMark(_selected.Contains(_kongfus[i].InstanceId) ? "Selected" : string.Empty);
                EquipListUITask.ClearOwnerName(rows[i], _kongfus[i].GetOwner());
            }
        }

        private void SwitchMode(bool decomposing)
        {
            if (IsInputIgnored())
            {
                return;
            }
            PMCommonUtility.PlaySoundWithID("CommonButton");
            _decomposing = decomposing;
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
            ConfKongfu kongfu = GameClient.instance.playerContext.GetClientKongfuInfoById(row.InstanceId).ConfKongfuInfo;
            Pause();
            UITaskManager.Instance.StartUITask<EquipKongfuDetailUITask>(typeof(EquipKongfuDetailUITask).Name,
                task => task.SetupForStart(kongfu, string.Empty, this));
        }

        private void OnItemSelectButtonClick(EquipKongfuListItemUIController row)
        {
            if (IsInputIgnored())
            {
                return;
            }
            PMCommonUtility.PlaySoundWithID("CommonButton");
            if (!_selected.Remove(row.InstanceId))
            {
                _selected.Add(row.InstanceId);
            }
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
                TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("EquipList_NoneSelected", string.Empty).Value);
                return;
            }
            PMCommonUtility.PlaySoundWithID("CommonButton");
            BlockUIInput();
            var task = new KongfuDecomposeNetTask(new List<ulong>(_selected));
            task.onStop += t =>
            {
                UnblockUIInput();
                var netTask = (KongfuDecomposeNetTask)t;
                string key = netTask.isSuccess ? "KongfuList_DecomposeSucceed" : (netTask.isRelogin ? "NetTaskFailRelogin" : "NetTaskFail");
                TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(key, string.Empty).Value);
                if (netTask.isSuccess)
                {
                    _decomposing = false;
                    _selected.Clear();
                }
                if (state == TaskState.Running)
                {
                    UpdateDynamicDataAndView();
                }
            };
            task.Start();
        }
    }
}
