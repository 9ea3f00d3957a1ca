using Quaterex.ProjectM.Protocol;
using System.Collections.Generic;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// Shows the player's arena rank and challenges.
    /// </summary>
    public class PvpArenaUITask : CommonScreenUITask
    {
        private ArenaInfoAck _arenaInfo;

        public PvpArenaUITask() : base(typeof(PvpArenaUITask).Name)
        {
            _returnAction = () => UITaskManager.Instance.StartUITask<MainSceneUITask>(typeof(MainSceneUITask).Name);
        }

        public void SetupForStart(ArenaInfoAck arenaInfo)
        {
            _arenaInfo = arenaInfo;
        }

        protected override void CollectLines(List<string> lines)
        {
            lines.Add(Text("PvpArena_Rank", "Rank {0}", _arenaInfo.CurrentRank));
            lines.Add(Text("PvpArena_ChallengeNumLeft", "Challenges left {0}", _arenaInfo.ChallengeNumLeft));
        }
    }
}
