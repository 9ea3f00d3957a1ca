using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.Protocol;
using System;
using System.Collections.Generic;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// Shows the express task slots: task, state and stars.
    /// </summary>
    public class SFExpressageUITask : CommonScreenUITask
    {
        public SFExpressageUITask() : base(typeof(SFExpressageUITask).Name)
        {
        }

        public void SetupForStart(string mode, Action returnAction)
        {
            _returnAction = returnAction;
        }

        protected override void CollectLines(List<string> lines)
        {
            foreach (ProSFExpressTaskSlotInfo slot in GameClient.instance.playerContext.SFExpressCtx.SFExpressTaskSlotInfoList)
            {
                lines.Add(Text("SFExpressage_Slot", "Slot {0}: task {1}, state {2}, {3} stars", slot.Index, slot.TaskId, slot.State, slot.CompleteStar));
            }
        }
    }
}
