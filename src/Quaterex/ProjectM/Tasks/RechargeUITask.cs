using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using System;
using System.Collections.Generic;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// Shows the recharge offers, or the player's VIP privileges in "VIPPrivilege" mode.
    /// </summary>
    public class RechargeUITask : CommonScreenUITask
    {
        private string _mode;

        public RechargeUITask() : base(typeof(RechargeUITask).Name)
        {
        }

        public void SetupForStart(string mode, Action returnAction = null)
        {
            _mode = mode;
            _returnAction = returnAction;
        }

        protected override void CollectLines(List<string> lines)
        {
            PlayerContext ctx = GameClient.instance.playerContext;
            lines.Add(Text("RechargeUI_VIP", "VIP {0}  Gold {1}", ctx.VIPLevel, ctx.goldMoney));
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
            foreach (KeyValuePair<int, ConfMallRecharge> recharge in LogicDataHelper.ConfigDataLoader.GetMallRechargeMap())
            {
                lines.Add(Text("RechargeUI_Item", "{0} RMB: {1} gold", recharge.Value.RMBCostNum, recharge.Value.RechargeGoldNum));
            }
        }
    }
}
