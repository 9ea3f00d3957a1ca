/*
 * Runs the enhance and reform screen for one ClientEquipInfo, with a mode string ("Enhance",
 * "Reform" or "ReformResult") that decides what UpdateDynamicDataToViewImpl draws. Each button
 * handler runs a local check, blocks input and sends a request through PlayerContext. The matching
 * ack handler, subscribed in OnStart and removed in OnStop, unblocks input and redraws. A
 * successful reform roll is held in _reformResult and the mode becomes ReformResult until accept
 * (a save request and its ack) or give up returns it to Reform. SetupForStart must run before the
 * task starts, because sprites, checks and ack filters all read _equip.
 */
using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.CommonUtility;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Protocol;
using System;
using System.Collections.Generic;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// Enhances and reforms one piece of equipment through EquipEnhanceReformUIController: the enhance
    /// tab (one level or auto, with the result shown by EquipEnhanceResultUIController), the reform tab
    /// (one or five rolls, normal or advanced, then accept or give up the rolled values).
    /// </summary>
    public class EquipEnhanceReformUITask : UITaskBase
    {
        /// <summary>
        /// The piece on screen. SetupForStart sets it, and the sprite collection, every local check
        /// and the instance-id filters of the acks read it.
        /// </summary>
        private ClientEquipInfo _equip;
        private Action _returnAction;
        /// <summary>
        /// The tabs only switch between "Enhance" and "Reform". "ReformResult" is entered only by a
        /// successful reform ack.
        /// </summary>
        private string _mode = "Enhance";
        /// <summary>
        /// The rolled values awaiting accept or give up. They are set on a successful reform ack
        /// and cleared by the save ack, give up and SetupForStart.
        /// </summary>
        private EquipReformPropertyInfo _reformResult;

        public EquipEnhanceReformUITask() : base(typeof(EquipEnhanceReformUITask).Name)
        {
        }

        /// <summary>
        /// Resets the mode and drops any pending roll, so every setup opens on the enhance tab with
        /// nothing waiting.
        /// </summary>
        public void SetupForStart(ClientEquipInfo equip, Action returnAction)
        {
            _equip = equip;
            _returnAction = returnAction;
            _mode = "Enhance";
            _reformResult = null;
        }

        private EquipEnhanceReformUIController _enhanceCtrl
        {
            get { return _uiCtrl as EquipEnhanceReformUIController; }
        }

        /// <summary>
        /// The ack handlers test state before touching the view, because an ack can arrive while
        /// the task is not Running.
        /// </summary>
        protected override bool OnStart()
        {
            PlayerContext ctx = GameClient.instance.playerContext;
            ctx.EventOnEquipEnhanceAck += OnEquipEnhanceAck;
            ctx.EventOnEquipReformAck += OnEquipReformAck;
            ctx.EventOnEquipReformSaveResultAck += OnEquipReformSaveResultAck;
            return base.OnStart();
        }

        protected override void OnStop()
        {
            PlayerContext ctx = GameClient.instance.playerContext;
            ctx.EventOnEquipEnhanceAck -= OnEquipEnhanceAck;
            ctx.EventOnEquipReformAck -= OnEquipReformAck;
            ctx.EventOnEquipReformSaveResultAck -= OnEquipReformSaveResultAck;
            base.OnStop();
        }

        protected override void StartLoadLayerRes(ScreenLayerDelegate OnLayerLoadFinished)
        {
            _uiLayer = SceneManager.instance.FindOrCreateLayer("EquipEnhanceReformUI", ScreenLayerType.UI, ResourcePathHelper.GetResPath("EquipEnhanceReformUI"));
            _uiLayer.events += OnLayerLoadFinished;
        }

        /// <summary>
        /// Resources reload only when the piece's icon is not among the cached sprites, e.g. after
        /// a setup with a piece whose icon differs.
        /// </summary>
        protected override bool IsNeedReloadDynamicRes()
        {
            return !_spriteDict.ContainsKey(_equip.ConfEquipInfo.IconRes);
        }

        protected override void CollectAllSpriteForLoadDynamicRes(Dictionary<string, SpriteInfo> spriteDict)
        {
            spriteDict[_equip.ConfEquipInfo.IconRes] = new SpriteInfo(_equip.ConfEquipInfo.IconRes);
        }

        protected override void OnLoadResComplete()
        {
            SceneManager.instance.PushStack(_uiLayer);
            // The controller is found and its events are wired only once. Later loads reuse it, so
            // no handler is added twice.
            if (_uiCtrl == null)
            {
                _uiCtrl = _uiLayer.GetComponentsInChildren<EquipEnhanceReformUIController>(true)[0];
                _enhanceCtrl.EventOnMainUIButtonClick += OnUIMainUIButtonClick;
                _enhanceCtrl.EventOnReturnButtonClick += OnReturnButtonClick;
                // Each lambda binds a fixed argument, so one handler serves both tabs, both
                // enhance buttons and both reform buttons.
                _enhanceCtrl.EventOnEnhaceTabClick += () => OnTabClick("Enhance");
                _enhanceCtrl.EventOnReformTabClick += () => OnTabClick("Reform");
                _enhanceCtrl.EventOnEnhaceButtonClick += () => OnEnhanceButtonClick(false);
                _enhanceCtrl.EventOnAutoEnhaceButtonClick += () => OnEnhanceButtonClick(true);
                _enhanceCtrl.EventOnReform1ButtonClick += () => OnReformButtonClick(1);
                _enhanceCtrl.EventOnReform5ButtonClick += () => OnReformButtonClick(5);
                _enhanceCtrl.EventOnAcceptButtonClick += OnAcceptButtonClick;
                _enhanceCtrl.EventOnGiveUpButtonClick += OnGiveUpButtonClick;
            }
            UpdateDynamicDataToView();
            UnblockUIInput();
        }

        protected override void UpdateDynamicDataToViewImpl(string param = "")
        {
            PlayerContext ctx = GameClient.instance.playerContext;
            _enhanceCtrl.InitWithEquip(_equip, _spriteDict);
            _enhanceCtrl.SwitchMode(_mode);
            // Both result popups are hidden on every redraw. OnEquipEnhanceAck redraws first and
            // then shows one of them.
            _enhanceCtrl.EnhanceResultCritical.Hide();
            _enhanceCtrl.EnhanceResultNormal.Hide();
            // The enhance tab needs only game money. The reform branches below also need the stone
            // count and gold.
            if (_mode == "Enhance")
            {
                _enhanceCtrl.UpdateEnhanceInfo(ctx.gameMoney);
                return;
            }
            // The reform stone's item id comes from a configurable constant. Its held count is
            // cast to int for the view.
            int stoneId = LogicDataHelper.ConfigDataLoader.GetConfigableConst(ConfigableConstId.CONF_EQUIP_RESTORE_ITEM_ID).Value;
            _enhanceCtrl.UpdateReformDownPart((int)ctx.GetItemCountById(stoneId), ctx.goldMoney);
            // ReformResult shows the pending roll beside the current values, while plain Reform
            // shows only the current ones.
            if (_mode == "ReformResult")
            {
                _enhanceCtrl.SetReformResult(_reformResult);
            }
            else
            {
                _enhanceCtrl.UpdateReformProperty();
            }
        }

        /// <summary>
        /// The key itself is passed as the string table fallback before the text is shown as a tip.
        /// </summary>
        private static void ShowText(string key)
        {
            TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(key, key).Value);
        }

        private void OnReturnButtonClick()
        {
            if (IsInputIgnored())
            {
                return;
            }
            PMCommonUtility.PlaySoundWithID("CancelButton");
            // The task is paused before the return action runs, so that action can bring up
            // another screen.
            Pause();
            if (_returnAction != null)
            {
                _returnAction();
            }
        }

        private void OnTabClick(string mode)
        {
            // A click on the current tab is ignored. A click on the Reform tab while a roll waits
            // is also ignored, so that view of the pending roll is not replaced.
            if (IsInputIgnored() || _mode == mode || (mode == "Reform" && _mode == "ReformResult"))
            {
                return;
            }
            PMCommonUtility.PlaySoundWithID("PageButton");
            _mode = mode;
            UpdateDynamicDataToView();
        }

        private void OnEnhanceButtonClick(bool isAuto)
        {
            if (IsInputIgnored())
            {
                return;
            }
            PMCommonUtility.PlaySoundWithID("CommonButton");
            // A nonzero code from the local check becomes a tip, and no request is sent.
            int check = _equip.CheckEnhanceable();
            if (check != 0)
            {
                TipsBoxTask.Show(_equip.GetReasonFormCheckEnhanceable(check));
                return;
            }
            // Input stays blocked until OnEquipEnhanceAck arrives for this piece.
            BlockUIInput();
            GameClient.instance.playerContext.OnEquipEnhance(_equip.InstanceId, isAuto);
        }

        /// <summary>A success shows the gained levels and values: the critical result for more than one level.</summary>
        private void OnEquipEnhanceAck(EquipEnhanceAck ack, int enhanceLevelAdd, int hpAdd, int attackAdd)
        {
            // Acks for other pieces return here and leave input as it is.
            if (ack.EquipInstanceId != _equip.InstanceId)
            {
                return;
            }
            UnblockUIInput();
            // Results -2 and -3 pick their own tip keys. Any other nonzero result shows
            // NetTaskFail.
            if (ack.Result != 0)
            {
                ShowText(ack.Result == -2 ? "EquipInfoUI_NeedHigherBjLevel" : (ack.Result == -3 ? "EquipInfoUI_NeedMoreGameMoney" : "NetTaskFail"));
                return;
            }
            // A failure tip shows whatever the state, but the view is touched only while Running.
            if (state != TaskState.Running)
            {
                return;
            }
            // The redraw must come first because it hides both popups. For example,
            // enhanceLevelAdd 3 fills EnhanceResultCritical and enhanceLevelAdd 1 fills
            // EnhanceResultNormal.
            UpdateDynamicDataToView();
            _enhanceCtrl.StartEnhanceResult(enhanceLevelAdd, hpAdd, attackAdd);
            _enhanceCtrl.EnhanceResultRoot.SetActive(true);
            EquipEnhanceResultUIController result = enhanceLevelAdd > 1 ? _enhanceCtrl.EnhanceResultCritical : _enhanceCtrl.EnhanceResultNormal;
            result.SetValue(attackAdd, hpAdd, enhanceLevelAdd);
        }

        private void OnReformButtonClick(int reformCount)
        {
            if (IsInputIgnored())
            {
                return;
            }
            PMCommonUtility.PlaySoundWithID("CommonButton");
            // The advanced choice is read from the controller at click time. It is sent as 1 or 0
            // together with the roll count (1 or 5).
            bool isAdvance = _enhanceCtrl.IsAdvanceReform();
            int check = _equip.CheckReformable(reformCount, isAdvance);
            if (check != 0)
            {
                TipsBoxTask.Show(_equip.GetReasonFromCheckReformable(check));
                return;
            }
            // Input stays blocked until OnEquipReformAck runs.
            BlockUIInput();
            GameClient.instance.playerContext.OnEquipReform(_equip.InstanceId, isAdvance ? 1 : 0, reformCount);
        }

        /// <summary>The rolled values wait beside the current ones for accept or give up.</summary>
        private void OnEquipReformAck(EquipReformAck ack)
        {
            // Input is unblocked on every reform ack, whether it succeeded or not.
            UnblockUIInput();
            if (ack.Result != 0)
            {
                // -2 and -3 pick their own tip keys. Any other nonzero result shows NetTaskFail.
                ShowText(ack.Result == -2 ? "EquipInfoUI_NeedMoreGoldMoney" : (ack.Result == -3 ? "EquipInfoUI_NeedMoreXiliangShi" : "NetTaskFail"));
                return;
            }
            // The four values are moved into this task's own info object, which SetReformResult
            // shows until accept or give up.
            _reformResult = new EquipReformPropertyInfo
            {
                Attack = ack.ReformProperty.Attack,
                HP = ack.ReformProperty.HP,
                DamageAdd = ack.ReformProperty.DamageAdd,
                DamageRecvAdd = ack.ReformProperty.DamageRecvAdd,
            };
            // The mode changes even when the task is not Running, so the next redraw shows the
            // roll.
            _mode = "ReformResult";
            if (state == TaskState.Running)
            {
                UpdateDynamicDataToView();
            }
        }

        private void OnAcceptButtonClick()
        {
            // Accept acts only while a roll waits.
            if (IsInputIgnored() || _mode != "ReformResult")
            {
                return;
            }
            PMCommonUtility.PlaySoundWithID("CommonButton");
            BlockUIInput();
            // Input stays blocked until OnEquipReformSaveResultAck arrives for this piece.
            GameClient.instance.playerContext.OnEquipReformSave();
        }

        private void OnEquipReformSaveResultAck(EquipReformSaveResultAck ack)
        {
            if (ack.EquipInstanceId != _equip.InstanceId)
            {
                return;
            }
            UnblockUIInput();
            // The mode and pending roll are reset even when the task is not Running. Only the
            // redraw, StartReformResult and the saved tip need the view.
            _mode = "Reform";
            _reformResult = null;
            if (state == TaskState.Running)
            {
                UpdateDynamicDataToView();
                _enhanceCtrl.StartReformResult();
                ShowText("EquipEnhanceReformUI_ReformSaved");
            }
        }

        private void OnGiveUpButtonClick()
        {
            // Give up sends no request. It drops the roll locally and redraws the current values.
            if (IsInputIgnored() || _mode != "ReformResult")
            {
                return;
            }
            PMCommonUtility.PlaySoundWithID("CancelButton");
            _mode = "Reform";
            _reformResult = null;
            UpdateDynamicDataToView();
        }
    }
}
