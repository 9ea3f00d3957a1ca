namespace Quaterex.ProjectM.BattleSimulater
{
    /// <summary>
    /// One step of the scripted first-run fight, done once the battle time reaches time (ms).
    /// </summary>
    public class DemoPvpBattleScriptItem
    {
        public enum Type
        {
            startStroyboard,
            spawnFightActor,
            fadeout,
        }

        public Type type;
        public int time;
        public int stroyBoardId;
        public int team;
        public int cardId;
    }

    /// <summary>
    /// One tutorial pause: in wave waveIndex, timeInWave ms after the wave began, the battle waits
    /// for a dialog to close or for the player to make pveUserGuideInput.
    /// </summary>
    public class UserGuidePveBattleScriptItem
    {
        public enum Type
        {
            XIAOMAN,
            USERGUIDE,
            USERGUIDE_SKILL,
            USERGUIDE_EXCHANGE,
        }

        public Type type;
        public int waveIndex;
        public int timeInWave;
        public int xiaomanId;
        public int pveUserGuideId;
        public int pveUserGuideCardId;
        public int pveUserGuideDestMonsterId;
        public int pveUserGuideDestCardId;
        public PlayerInputCmd pveUserGuideInput;
        public PlayerInputCmd pveUserGuideDestCardInput;
    }
}
