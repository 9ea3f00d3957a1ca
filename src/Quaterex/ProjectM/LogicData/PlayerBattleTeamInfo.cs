/*
 * Groups a battle team's cards, extra buff ids and initial grid positions, each list starting
 * empty.
 */
using System.Collections.Generic;

namespace Quaterex.ProjectM.LogicData
{
    public class PlayerBattleTeamInfo
    {
        public List<CardInfo> CardInfoList = new List<CardInfo>();
        public List<int> ExtraBufList = new List<int>();
        public List<BattleSimulater.Vector2D> ActorInitGridIndex = new List<BattleSimulater.Vector2D>();
    }
}
