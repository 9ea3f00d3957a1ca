using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Protocol;
using System.Collections.Generic;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// Shows a daily-task bonus box: the points it needs and its rewards.
    /// </summary>
    public class DailyTaskBonusBoxRewardUITask : CommonScreenUITask
    {
        private int _boxIndex;
        private byte _boxState;

        public DailyTaskBonusBoxRewardUITask() : base(typeof(DailyTaskBonusBoxRewardUITask).Name)
        {
        }

        public void SetupForStart(int boxIndex, byte boxState)
        {
            _boxIndex = boxIndex;
            _boxState = boxState;
        }

        protected override void CollectLines(List<string> lines)
        {
            ConfDailyTaskBonusBox box = LogicDataHelper.ConfigDataLoader.GetDailyTaskBonusBox(_boxIndex);
            if (box == null)
            {
                return;
            }
            lines.Add(Text("DailyTaskBonusBox_AchieveNum", "Needs {0} points (state {1})", box.AchieveNum, _boxState));
            foreach (DailyTaskBonusBoxReward reward in box.Reward)
            {
                lines.Add(DropItemText(new ProDropItemInfo { Id = reward.Id, Num = reward.Num, Type = (int)reward.Type }));
            }
        }
    }
}
