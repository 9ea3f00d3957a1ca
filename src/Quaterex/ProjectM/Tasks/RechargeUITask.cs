/*
 * Drives the recharge screen on top of CommonScreenUITask: the base draws the info lines it
 * collects through CollectLines, and this task adds the offer list and a status line. _recharge
 * marks the offer in flight. It is set on an offer click and cleared when the platform fails or
 * the server's recharge ack arrives; every ack handler returns while it is null. Mall info is
 * requested on start, and its ack redraws the screen.
 */
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Protocol;
using Quaterex.ProjectM.SDK;
using System;
using System.Collections.Generic;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// Shows the recharge offers (MallRecharge), or the player's VIP privileges in "VIPPrivilege" mode. An
    /// offer's button asks the server for an order (MallRechargeOrderSerialReq) and hands it to the platform
    /// (SDKManager); when the platform reports it paid or submitted, the server is asked for the recharge
    /// (MallRechargeReq), which it credits only for a paid order.
    /// </summary>
    public class RechargeUITask : CommonScreenUITask
    {
        private string _mode;
        private MallUIController _mallCtrl;
        private ConfMallRecharge _recharge;
        /// <summary>
        /// The last payment message, shown as the final line outside VIP privilege mode; it starts
        /// empty.
        /// </summary>
        private string _status = string.Empty;

        public RechargeUITask() : base(typeof(RechargeUITask).Name)
        {
        }

        public void SetupForStart(string mode, Action returnAction = null)
        {
            _mode = mode;
            _returnAction = returnAction;
        }

        protected override bool OnStart()
        {
            PlayerContext ctx = GameClient.instance.playerContext;
            ctx.EventOnMallInfoAck += OnMallInfoAck;
            ctx.EventOnMallRechargeOrderSerialAck += OnMallRechargeOrderSerialAck;
            ctx.EventOnMallRechargeAck += OnMallRechargeAck;
            SDKManager.instance.EventOnSDKRechargeEnd += OnSDKRechargeEnd;
            ctx.OnMallInfoReq();
            return base.OnStart();
        }

        protected override void OnStop()
        {
            PlayerContext ctx = GameClient.instance.playerContext;
            ctx.EventOnMallInfoAck -= OnMallInfoAck;
            ctx.EventOnMallRechargeOrderSerialAck -= OnMallRechargeOrderSerialAck;
            ctx.EventOnMallRechargeAck -= OnMallRechargeAck;
            SDKManager.instance.EventOnSDKRechargeEnd -= OnSDKRechargeEnd;
            base.OnStop();
        }

        protected override void OnLoadResComplete()
        {
            if (_mallCtrl == null)
            {
                _mallCtrl = _uiLayer.GetComponentsInChildren<MallUIController>(true)[0];
                _mallCtrl.EventOnOfferButtonClick += OnOfferButtonClick;
            }
            base.OnLoadResComplete();
        }

        protected override void UpdateDynamicDataToViewImpl(string param = "")
        {
            base.UpdateDynamicDataToViewImpl(param);
            var offers = new List<string>();
            // In VIP privilege mode the controller gets an empty offer list.
            if (_mode != "VIPPrivilege")
            {
                foreach (ConfMallRecharge recharge in GameClient.instance.playerContext.MallRechargeInfoList)
                {
                    offers.Add(Text("RechargeUI_Item", "{0} RMB: {1} gold", recharge.RMBCostNum, recharge.RechargeGoldNum) +
                        (recharge.IsMonthVIP ? Text("RechargeUI_MonthCard", " (month card)") : string.Empty));
                }
            }
            _mallCtrl.ShowOffers(offers);
        }

        protected override void CollectLines(List<string> lines)
        {
            PlayerContext ctx = GameClient.instance.playerContext;
            lines.Add(Text("RechargeUI_VIP", "VIP {0}  Gold {1}", ctx.VIPLevel, ctx.goldMoney));
            lines.Add(Text("RechargeUI_Total", "Recharged {0} gold, {1} more to the next VIP level", ctx.MallRechargeNumTotal, ctx.GetNextVipLevelRechargeNum()));
            // VIP mode adds the current level's strength and energy refill counts, or nothing when
            // the level has no privilege row, and returns before the status line.
            if (_mode == "VIPPrivilege")
            {
                ConfVIPPrivilege privilege = GameClient.instance.configLoader.GetVIPPrivilege(ctx.VIPLevel);
                if (privilege != null)
                {
                    lines.Add(Text("RechargeUI_StrengthSupplement", "Strength refills {0}", privilege.StrengthSupplementCount));
                    lines.Add(Text("RechargeUI_EnergySupplement", "Energy refills {0}", privilege.EnergySupplementCount));
                }
                return;
            }
            lines.Add(_status);
        }

        private void OnOfferButtonClick(int index)
        {
            if (IsInputIgnored())
            {
                return;
            }
            // The index is taken as a position in MallRechargeInfoList, the same list and order
            // the offers were built from.
            _recharge = GameClient.instance.playerContext.MallRechargeInfoList[index];
            BlockUIInput();
            // The order request carries no offer; the offer waits in _recharge until the serial
            // arrives.
            GameClient.instance.playerContext.OnMallRechargeOrderSerialReq();
        }

        private void OnMallInfoAck(MallInfo info)
        {
            // New mall info redraws the offers and lines once the view exists.
            Refresh();
        }

        private void OnMallRechargeOrderSerialAck(MallRechargeOrderSerialAck msg)
        {
            // Serial acks that arrive with no offer in flight are ignored.
            if (_recharge == null)
            {
                return;
            }
            // The platform's own screens take over until it answers, so the offers stay open to another try.
            UnblockUIInput();
            ShowStatus(Text("RechargeUI_Paying", "Paying {0} RMB through the platform", _recharge.RMBCostNum));
            // The platform gets the offer id, the gold, the price and the server's order serial;
            // its result comes back in OnSDKRechargeEnd.
            SDKManager.instance.StartSDKRecharge(_recharge.ID, _recharge.RechargeGoldNum, _recharge.RMBCostNum, msg.OrderSerial);
        }

        private void OnSDKRechargeEnd(SDKManager.SDKRechargeRet ret)
        {
            if (_recharge == null)
            {
                return;
            }
            // Both a paid and a submitted platform result ask the server for the recharge, and
            // input stays blocked until its ack.
            if (ret == SDKManager.SDKRechargeRet.Ok || ret == SDKManager.SDKRechargeRet.Submitted)
            {
                BlockUIInput();
                GameClient.instance.playerContext.OnMallRechargeReq(_recharge.ID);
                return;
            }
            // Any other result clears the offer, so later acks for it are ignored; the status then
            // uses a string key built from the result's enum name.
            _recharge = null;
            ShowStatus(Text("RechargeUI_Fail_" + ret, "The platform did not take the payment ({0})", ret));
        }

        private void OnMallRechargeAck(MallRechargeAck msg)
        {
            if (_recharge == null)
            {
                return;
            }
            UnblockUIInput();
            // A zero result reports the offer's gold; any other result shows its code.
            ShowStatus(msg.Result == 0
                ? Text("RechargeUI_Done", "Recharged {0} gold", _recharge.RechargeGoldNum)
                : Text("RechargeUI_NotPaid", "The payment has not arrived ({0}); no gold was credited", msg.Result));
            // Cleared only after the message above has read the offer's gold.
            _recharge = null;
        }

        private void ShowStatus(string status)
        {
            // Kept in a field because the redraw collects its lines through CollectLines, which
            // adds it.
            _status = status;
            Refresh();
        }

        private void Refresh()
        {
            // Acks can arrive before the layer has loaded, so redrawing waits until both
            // controllers have been found.
            if (_screenCtrl != null && _mallCtrl != null)
            {
                UpdateDynamicDataToView();
            }
        }
    }
}
