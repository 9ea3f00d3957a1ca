using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.BattleSimulater.FightActorNs;
using Quaterex.ProjectM.BattleSimulater.Skill;

namespace Quaterex.ProjectM.BattleSimulater.Process
{
    /// <summary>
    /// Where a blow came from (the process that struck).
    /// </summary>
    public class ProcessSource
    {
    }

    /// <summary>
    /// One action of an actor (a swing, a cast), played as one animation.
    /// </summary>
    public class ProcessBase : ProcessSource
    {
        public FightProcessType ProcessType;
        public int Direction;
        public ActiveSkill SrcSkill;
        public FightActor OwnerActor;
    }

    public class ProcessFlyObject : ProcessBase
    {
        public class FlyObject
        {
            public Vector2D CurrLocation;
            public int Direction;
            public ConfFlyObjectInfo ConfFlyObjectInfo;
        }

        public FlyObject InsideFlyObject;
    }

    /// <summary>
    /// Timing of one process for one animation, in ms: when the blow lands and when it ends.
    /// </summary>
    public class ProcessData
    {
        public int HitTime;
        public int Duration;
    }

    public interface IProcessDataLoader
    {
        ProcessData GetProcessData(string animationName, FightProcessType processType);
    }
}
