using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.Core;
using System.Collections.Generic;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// Lists the PVE instances with their stars; locked ones are marked.
    /// </summary>
    public class PveInstanceTask : CommonScreenUITask
    {
        public PveInstanceTask() : base(typeof(PveInstanceTask).Name)
        {
            _returnAction = () => UITaskManager.Instance.StartUITask<MainSceneUITask>(typeof(MainSceneUITask).Name);
        }

        protected override void CollectLines(List<string> lines)
        {
            var instances = new List<ClientPveInstanceInfo>();
            GameClient.instance.playerContext.GetSortedClientInstanceList(instances);
            foreach (ClientPveInstanceInfo instance in instances)
            {
                lines.Add(instance.IsLock
                    ? Text("PveInstance_Locked", "{0} (locked)", instance.InstanceName)
                    : Text("PveInstance_Stars", "{0}  {1}/{2}", instance.InstanceName, instance.TotalStarNumCurr, instance.TotalStarNumMax));
            }
        }
    }
}
