/*
 * Builds the lines of a battle result screen from one of four kinds of verified fight reply and
 * chooses which screen closing it starts. Each SetupForStart overload clears _lines, fills it from
 * its reply and sets _returnAction. CollectLines then copies _lines into the list it is given, so
 * it shows whatever the last SetupForStart call on this instance left there. The line order
 * differs by overload: stars come before the outcome and drops, and challenge counts come after
 * them.
 */
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Protocol;
using System.Collections.Generic;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// Shows how a PVE battle went (level, outcome, stars, drops, level-up) and returns to the screen
    /// the battle was started from.
    /// </summary>
    public class PveBattleResultTask : CommonScreenUITask
    {
        private readonly List<string> _lines = new List<string>();

        public PveBattleResultTask() : base(typeof(PveBattleResultTask).Name)
        {
        }

        public void SetupForStart(PVECommonFightResultVerifyAck ack, int levelId, string difficulty, bool isWin)
        {
            _lines.Clear();
            // The part after the last '_' picks the text key: a made-up "Level_Hard" gives
            // "PveLevelDifficulty_Hard". With no '_', LastIndexOf returns -1, the start becomes 0
            // and the whole string is used.
            string difficultyName = Text("PveLevelDifficulty_" + difficulty.Substring(difficulty.LastIndexOf('_') + 1), difficulty);
            _lines.Add(Text("PveBattleResult_Level", "{0} ({1})", LogicDataHelper.ConfigDataLoader.GetPveLevelInfo(levelId).Name, difficultyName));
            _lines.Add(Text("PveBattleResult_Star", "Stars: {0}", ack.StarNum));
            AddDropLines(ack.DropInfo, isWin);
            // Read now rather than when the screen closes, so the lambda below keeps this instance
            // id even if playerContext changes later.
            int instanceId = GameClient.instance.playerContext.currInstanceId;
            _returnAction = () => UITaskManager.Instance.StartUITask<PveInstanceLevelsTask>(typeof(PveInstanceLevelsTask).Name, task => task.SetupForStart(instanceId, levelId, difficulty));
        }

        public void SetupForStart(PVEActiveFightResultVerifyAck ack, bool isWin)
        {
            _lines.Clear();
            AddDropLines(ack.DropInfo, isWin);
            _lines.Add(Text("PveBattleResult_ChallengeLeft", "Challenges left: {0}", ack.ChallengeCountLeft));
            _returnAction = () => ChuangWangBaoZangUITask.StartWithFreshInfo(ack.PveInstanceId);
        }

        public void SetupForStart(JuxianzhuangFightResultVerifyAck ack, bool isWin)
        {
            _lines.Clear();
            AddDropLines(ack.DropInfo, isWin);
            _lines.Add(Text("PveBattleResult_ChallengeLeft", "Challenges left: {0}", ack.ChallengeNumLeft));
            // The method group is assigned directly, so closing the screen calls
            // StartWithFreshInfo with no arguments.
            _returnAction = JuXianZhuangWeiRenUITask.StartWithFreshInfo;
        }

        public void SetupForStart(AdventurePVEFightResultVerifyAck ack, bool isWin)
        {
            _lines.Clear();
            _lines.Add(Text("PveBattleResult_Star", "Stars: {0}", ack.StarNum));
            AddDropLines(ack.DropInfo, isWin);
            _returnAction = () => UITaskManager.Instance.StartUITask<AdventureUITask>(typeof(AdventureUITask).Name);
        }

        private void AddDropLines(ProPveFightDropInfo dropInfo, bool isWin)
        {
            // The outcome line always leads this block. A null dropInfo adds only that line, with
            // no item or level-up lines.
            _lines.Add(isWin ? Text("PveBattleResult_Win", "Victory") : Text("PveBattleResult_Lose", "Defeat"));
            if (dropInfo == null)
            {
                return;
            }
            _lines.AddRange(dropInfo.ItemDrop.ConvertAll(DropItemText));
            if (dropInfo.IsPlayerLevelUp)
            {
                // The level shown is read from playerContext while the lines are built, not taken
                // from the reply.
                _lines.Add(Text("PveBattleResult_LevelUp", "Level up! Now level {0}", Core.GameClient.instance.playerContext.bjLevel));
            }
        }

        protected override void CollectLines(List<string> lines)
        {
            lines.AddRange(_lines);
        }
    }
}
