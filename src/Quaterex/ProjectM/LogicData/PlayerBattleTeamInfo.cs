using System.Collections.Generic;

namespace Quaterex.ProjectM.LogicData
{
    public class PlayerBattleTeamInfo
    {
        public List<CardInfo> CardInfoList = new List<CardInfo>();
        public List<int> ExtraBufList = new List<int>();
    }
}
