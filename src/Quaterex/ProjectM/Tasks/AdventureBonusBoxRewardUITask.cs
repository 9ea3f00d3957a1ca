using Quaterex.ProjectM.Core;
using System.Collections.Generic;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// Shows the rewards of the adventure's bonus box.
    /// </summary>
    public class AdventureBonusBoxRewardUITask : CommonScreenUITask
    {
        public AdventureBonusBoxRewardUITask() : base(typeof(AdventureBonusBoxRewardUITask).Name)
        {
        }

        public void SetupForStart(Controller.AdventureUISpecialWayPointController wayPoint)
        {
        }

        protected override void CollectLines(List<string> lines)
        {
            lines.AddRange(GameClient.instance.playerContext.clientAdventrueInfo.RewardItemList.ConvertAll(DropItemText));
        }
    }
}
