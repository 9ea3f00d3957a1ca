using Quaterex.ProjectM.Protocol;
using System;
using System.Collections.Generic;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// Shows the active instances: which are open and the challenges left in each.
    /// </summary>
    public class ChuangWangBaoZangUITask : CommonScreenUITask
    {
        private ActiveInstanceInfoAck _msg;

        public ChuangWangBaoZangUITask() : base(typeof(ChuangWangBaoZangUITask).Name)
        {
        }

        public void SetupForStart(ActiveInstanceInfoAck msg, Action returnAction)
        {
            _msg = msg;
            _returnAction = returnAction;
        }

        /// <summary>
        /// Asks for the active instances, then shows them; their return goes to the events list.
        /// </summary>
        public static void StartWithFreshInfo()
        {
        }

        protected override void CollectLines(List<string> lines)
        {
            foreach (ProActiveInstanceInfo info in _msg.InstanceInfo)
            {
                lines.Add(info.IsOpen
                    ? Text("ChuangWangBaoZang_Open", "Instance {0}: {1} challenges left", info.ActiveInstanceId, info.ChallengeCountLeft)
                    : Text("ChuangWangBaoZang_Closed", "Instance {0}: closed", info.ActiveInstanceId));
            }
        }
    }
}
