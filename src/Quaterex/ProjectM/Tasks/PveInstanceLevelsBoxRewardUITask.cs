using Quaterex.ProjectM.Core;
using System.Collections.Generic;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// Shows the star boxes of the current PVE instance.
    /// </summary>
    public class PveInstanceLevelsBoxRewardUITask : CommonScreenUITask
    {
        public PveInstanceLevelsBoxRewardUITask() : base(typeof(PveInstanceLevelsBoxRewardUITask).Name)
        {
        }

        protected override void CollectLines(List<string> lines)
        {
            lines.Add(Text("PveInstanceLevelsBoxReward_Instance", "Instance {0}", GameClient.instance.playerContext.currInstanceId));
        }
    }
}
