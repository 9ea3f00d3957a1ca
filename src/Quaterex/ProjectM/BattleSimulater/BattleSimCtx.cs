using System.Collections.Generic;
using Quaterex.ProjectM.Protocol;

namespace Quaterex.ProjectM.BattleSimulater
{
    /// <summary>
    /// A grid index or a location in the battle's grid, in whole units.
    /// </summary>
    public struct Vector2D
    {
        public int X;
        public int Y;

        public Vector2D(int x, int y)
        {
            X = x;
            Y = y;
        }

        public static bool operator ==(Vector2D a, Vector2D b) { return a.X == b.X && a.Y == b.Y; }
        public static bool operator !=(Vector2D a, Vector2D b) { return !(a == b); }
        public override bool Equals(object obj) { return obj is Vector2D && this == (Vector2D)obj; }
        public override int GetHashCode() { return X * 397 ^ Y; }
    }

    public enum PlayerInputCmdType
    {
        START_GAME,
        MOVE,
        MOVE2POS,
        ATTACK,
        SKILL_MOVE,
        SKILLBALL_BOSS_MOVE,
        UPDATE_AUTO_STUR,
        PLAYER_INPUT_MOVE,
        PLAYER_INPUT_FIGHTON,
        PLAYER_INPUT_AUTOFIGHT,
        PLAYER_INPUT_USE_ACITVE_SKILL,
    }

    /// <summary>
    /// One input of the player, at the battle time it was made, so that the battle can be replayed.
    /// </summary>
    public class PlayerInputCmd
    {
        public PlayerInputCmdType CmdType;
        public ushort SrcActor;
        public int Param;
        public Vector2D DestGridIndex;
        public Vector2D DestLocation;
        public int InputTime;
    }

    /// <summary>
    /// What a battle needs to be replayed: its seed, the player's inputs in order, and who won.
    /// </summary>
    public class BattleSimCtx
    {
        public int RandomSeed;
        public ProSimBattleResultType WinTeam;
        public List<PlayerInputCmd> PlayerInputCmdList = new List<PlayerInputCmd>();
    }

    public class PveBattleSimCtx : BattleSimCtx
    {
    }

    /// <summary>
    /// A guild boss fight resumes where the guild left it: the server sends the HP left on each
    /// monster of the level as "monsterIndex:hp" pairs separated by ';' (e.g. "0:1500;2:0").
    /// </summary>
    public class GuildPveBattleSimCtx : PveBattleSimCtx
    {
        public Dictionary<int, int> MonsterHPLeft = new Dictionary<int, int>();

        public void InitBattleCtxFromSerializedInfo(string serializedInfo, Config.ConfPveLevelInfo confLevel)
        {
            MonsterHPLeft.Clear();
            foreach (string pair in (serializedInfo ?? string.Empty).Split(new[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries))
            {
                string[] kv = pair.Split(':');
                MonsterHPLeft[int.Parse(kv[0])] = int.Parse(kv[1]);
            }
        }
    }

    public class PvpBattleSimCtx : BattleSimCtx
    {
    }
}
