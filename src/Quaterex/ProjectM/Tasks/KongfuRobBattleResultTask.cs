/*
 * Lists each entry of the player context's martial-art fragment list as its martial art's name and
 * the count held now. The list is read when CollectLines runs, so the counts are those at that
 * moment.
 */
using Quaterex.ProjectM.Core;
using System.Collections.Generic;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// Shows the kongfu fragments held after a robbery battle.
    /// </summary>
    public class KongfuRobBattleResultTask : CommonScreenUITask
    {
        public KongfuRobBattleResultTask() : base(typeof(KongfuRobBattleResultTask).Name)
        {
        }

        protected override void CollectLines(List<string> lines)
        {
            foreach (var fragment in GameClient.instance.playerContext.clientKongfuFragmentList)
            {
                lines.Add(Text("KongfuRob_Fragment", "{0} ({1})", fragment.ConfKongfuInfo.Name, fragment.CurrCount));
            }
        }
    }
}
