using System.Collections.Generic;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// Shows a score reward box of the time-limited gacha and its state.
    /// </summary>
    public class TimeLimitedGachaScoreRewardUITask : CommonScreenUITask
    {
        private int _boxIndex;
        private byte _boxState;

        public TimeLimitedGachaScoreRewardUITask() : base(typeof(TimeLimitedGachaScoreRewardUITask).Name)
        {
        }

        public void SetupForStart(int boxIndex, byte boxState, PveInstanceLevelsBoxItemController sender)
        {
            _boxIndex = boxIndex;
            _boxState = boxState;
        }

        protected override void CollectLines(List<string> lines)
        {
            lines.Add(Text("TimeLimitedGachaScoreReward_Box", "Box {0} (state {1})", _boxIndex + 1, _boxState));
        }
    }
}
