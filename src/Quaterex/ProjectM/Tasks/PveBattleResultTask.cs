using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Protocol;
using System.Collections.Generic;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// Shows how a won PVE battle went (level, stars, level-up) and returns to the main scene.
    /// </summary>
    public class PveBattleResultTask : CommonScreenUITask
    {
        private readonly List<string> _lines = new List<string>();

        public PveBattleResultTask() : base(typeof(PveBattleResultTask).Name)
        {
            _returnAction = () => UITaskManager.Instance.StartUITask<MainSceneUITask>(typeof(MainSceneUITask).Name, t => t.SetupForStart(false));
        }

        public void SetupForStart(PVECommonFightResultVerifyAck ack, int levelId, string difficulty)
        {
            _lines.Clear();
            _lines.Add(Text("PveBattleResult_Level", "{0} ({1})", LogicDataHelper.ConfigDataLoader.GetPveLevelInfo(levelId).Name, difficulty));
            _lines.Add(Text("PveBattleResult_Star", "Stars: {0}", ack.StarNum));
            AddDropLines(ack.DropInfo);
        }

        public void SetupForStart(PVEActiveFightResultVerifyAck ack)
        {
            _lines.Clear();
            AddDropLines(ack.DropInfo);
        }

        public void SetupForStart(JuxianzhuangFightResultVerifyAck ack)
        {
            _lines.Clear();
            AddDropLines(ack.DropInfo);
        }

        public void SetupForStart(AdventurePVEFightResultVerifyAck ack)
        {
            _lines.Clear();
            _lines.Add(Text("PveBattleResult_Star", "Stars: {0}", ack.StarNum));
            AddDropLines(ack.DropInfo);
        }

        private void AddDropLines(ProPveFightDropInfo dropInfo)
        {
            _lines.Add(Text("PveBattleResult_Win", "Victory"));
            if (dropInfo != null && dropInfo.IsPlayerLevelUp)
            {
                _lines.Add(Text("PveBattleResult_LevelUp", "Level up! Now level {0}", Core.GameClient.instance.playerContext.bjLevel));
            }
        }

        protected override void CollectLines(List<string> lines)
        {
            lines.AddRange(_lines);
        }
    }
}
