using Quaterex.ProjectM.Core;
using System;
using System.Collections.Generic;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// Tells that the gold is short. Confirm leaves the caller (the second action) for the recharge
    /// screen, which comes back through the first action.
    /// </summary>
    public class LackMoneyMsgBoxUITask : CommonScreenUITask
    {
        private Action _returnFromRecharge;
        private Action _leaveForRecharge;

        public LackMoneyMsgBoxUITask() : base(typeof(LackMoneyMsgBoxUITask).Name)
        {
            // A box over the screen that opened it: closing only closes the box.
            _returnAction = () => { };
        }

        public void SetupForStart(Action returnFromRecharge, Action leaveForRecharge)
        {
            _returnFromRecharge = returnFromRecharge;
            _leaveForRecharge = leaveForRecharge;
        }

        protected override void CollectLines(List<string> lines)
        {
            lines.Add(Text("LackMoneyMsgBox_Tips", "Not enough gold ({0}). Recharge now?", GameClient.instance.playerContext.goldMoney));
        }

        protected override void OnConfirmButtonClick()
        {
            if (IsInputIgnored())
            {
                return;
            }
            Pause();
            if (_leaveForRecharge != null)
            {
                _leaveForRecharge();
            }
            UITaskManager.Instance.StartUITask<RechargeUITask>(typeof(RechargeUITask).Name, task => task.SetupForStart("Recharge", _returnFromRecharge));
        }
    }
}
