/*
 * Holds one fighter's state: team, position, HP, life state, target, current process and its
 * timing, cooldown and attached bufs, plus a few queries read from that state. Card and monster
 * subclasses each add only the record the fighter was built from.
 */
using System.Collections.Generic;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.BattleSimulater.Buf;
using Quaterex.ProjectM.BattleSimulater.Process;
using Quaterex.ProjectM.BattleSimulater.Skill;

namespace Quaterex.ProjectM.BattleSimulater.FightActorNs
{
    /// <summary>
    /// One fighter on the field. The battle moves it and changes its HP; viewers only read it.
    /// </summary>
    public class FightActor
    {
        public enum StateId
        {
            Idle,
            Battle,
            Run,
            Block,
            KnockBack,
            Unbreakable,
            /// <summary>
            /// Dead is the only state that IsVisible, GetSkillDirection and IsActiveSkillAvailable
            /// test for.
            /// </summary>
            Dead,
        }

        public ushort ActorId;
        public int TeamId;
        public Vector2D CurrLocation;
        public int CurrHP;
        public ProfessionType ProfessionType;
        /// <summary>
        /// Null means no home cell, and then IsOnBaseGrid is false.
        /// </summary>
        public Vector2D? BaseGridIndex;
        public ActiveSkill ActiveSkill;

        internal BattleBase Battle;
        internal int HPMax;
        internal int Attack;
        internal ActiveSkill NormalSkill;
        internal StateId State = StateId.Idle;
        internal FightActor Target;
        internal Vector2D? MoveDest;
        internal ProcessBase Process;
        internal List<FightActor> ProcessTargets;
        internal int ProcessTime;
        internal bool ProcessHit;
        internal ProcessData ProcessData;
        internal string AnimationName;
        internal int CoolDown;
        internal List<FightBuf> Bufs = new List<FightBuf>();

        public bool IsVisible()
        {
            return State != StateId.Dead;
        }

        /// <summary>
        /// Faces the current target, or the team's way when there is none.
        /// </summary>
        public int GetSkillDirection(ActiveSkill skill)
        {
            // A live target in the same X column gives no side, so that case falls through to the
            // team's way; e.g. target at X -1000 and self at 1000 gives -1.
            if (Target != null && Target.State != StateId.Dead && Target.CurrLocation.X != CurrLocation.X)
            {
                return Target.CurrLocation.X < CurrLocation.X ? -1 : 1;
            }
            // TeamId indexes TeamDirections, so it must be 0 or 1; team 0 gets -1.
            return BattleFieldDefine.TeamDirections[TeamId];
        }

        public bool IsOnBaseGrid()
        {
            // Needs an exact match with the cell's location; e.g. grid (3, 1) gives (-5000 + 6000,
            // -2000 + 2000) = (1000, 0).
            return BaseGridIndex.HasValue && CurrLocation == BattleFieldDefine.GridToLocation(BaseGridIndex.Value);
        }

        public bool IsActiveSkillAvailable()
        {
            // ActiveSkill is tested before HasSkillBalls, which in PveBattle reads ActiveSkill's
            // cost; a busy actor (Process set) cannot cast.
            return ActiveSkill != null && State != StateId.Dead && Process == null && Battle.HasSkillBalls(this);
        }

        public ActiveSkill GetNormalActiveSkill()
        {
            return NormalSkill;
        }
    }

    public class CardFightActor : FightActor
    {
        public CardInfo CardInfo;
    }

    public class MonsterFightActor : FightActor
    {
        public ConfMonsterInfo ConfMonsterInfo;
    }
}
