using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.Core;
using System.Collections.Generic;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// Shows an instance's difficulties and stars, with the level just played when one is given.
    /// </summary>
    public class PveInstanceLevelsTask : CommonScreenUITask
    {
        private int _instanceId;
        private int _levelId;
        private string _difficulty;

        public PveInstanceLevelsTask() : base(typeof(PveInstanceLevelsTask).Name)
        {
        }

        public void SetupForStart(int instanceId, int levelId, string difficulty)
        {
            _instanceId = instanceId;
            _levelId = levelId;
            _difficulty = difficulty;
        }

        protected override void CollectLines(List<string> lines)
        {
            var instances = new List<ClientPveInstanceInfo>();
            GameClient.instance.playerContext.GetSortedClientInstanceList(instances);
            ClientPveInstanceInfo instance = instances.Find(i => i.ConfPveInstanceInfo.InstanceId == _instanceId);
            if (instance != null)
            {
                lines.Add(Text("PveInstanceLevels_Stars", "{0}  {1}/{2}", instance.InstanceName, instance.TotalStarNumCurr, instance.TotalStarNumMax));
            }
            if (_levelId != 0)
            {
                lines.Add(Text("PveInstanceLevels_Last", "Level {0} ({1})", _levelId, _difficulty));
            }
        }
    }
}
