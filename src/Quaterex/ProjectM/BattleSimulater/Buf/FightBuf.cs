using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.BattleSimulater.FightActorNs;
using Quaterex.ProjectM.BattleSimulater.Skill;

namespace Quaterex.ProjectM.BattleSimulater.Buf
{
    /// <summary>
    /// A buf attached to an actor: its table row, who put it there, and its clocks (ms).
    /// </summary>
    public class FightBuf
    {
        public FightActor OwnerActor;
        public ConfBufInfo BufInfo;

        internal FightActor Caster;
        internal ActiveSkill SrcSkill;
        internal int TimeLeft;
        internal int NextTick;
        internal int Added;
    }
}
