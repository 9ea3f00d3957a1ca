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
            // A box over the screen that opened it: closing only closes the box.
            _returnAction = () => { };
        }

        protected override void CollectLines(List<string> lines)
        {
            lines.Add(Text("PveInstanceLevelsBoxReward_Instance", "Instance {0}", GameClient.instance.playerContext.currInstanceId));
        }
    }
}
