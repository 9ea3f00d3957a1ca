/*
 * Holds fixed game limits as compile-time constants, so code reading them keeps the old values
 * until recompiled.
 */
namespace Quaterex.ProjectM.LogicData
{
    public static class ConstDefine
    {
        public const int BattleTeamSize = 6;
        public const int BattleTeamFightingCount = 5;
        public const int BattleTickFrameTime = 10;
        public const int CardEquipMax = 3;
        public const int CardKongfuMax = 4;
        public const int VIPLevelMax = 15;
    }
}
