/*
 * Static client-wide settings for battle slot indices, reinforcement slots, battlefield size, team
 * size and the async action queue length; they are mutable statics, not consts.
 */
using UnityEngine;

namespace Quaterex.ProjectM.ClientLogicData
{
    public class ClientConstDefine
    {
        public static short InitBattleSlotIndex = -1;
        public static int InitEquipLevel;

        public static int ReinforcementSlotIndex1 = 5;
        public static int ReinforcementSlotIndex2 = 6;
        public static int ReinforcementCount = 2;

        public static int BattleFieldMaxCount = 9;

        public static int LocationMax = 3;          //气海心对应几号位子

        public static int DaoChangTeamPlayerNum = 10;       // 道场队伍人数

        public static uint AsyncActionQueueCount = 100;
    }
}
