/*
 * Declares the callbacks a battle raises to its viewer, widened per kind of battle: the base set
 * covers actors entering, dying and leaving, states, processes, hits, heals and bufs. The PvE set
 * adds waves, drops, skill-ball draws and the boss random ball; the tutorial set adds guide steps;
 * the PvP sets add per-actor skill balls and, for the demo, story boards and a fade.
 */
using System.Collections.Generic;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.BattleSimulater.Buf;
using Quaterex.ProjectM.BattleSimulater.FightActorNs;
using Quaterex.ProjectM.BattleSimulater.Process;
using Quaterex.ProjectM.BattleSimulater.Skill;

namespace Quaterex.ProjectM.BattleSimulater
{
    /// <summary>
    /// What a battle tells its viewer, raised synchronously from inside TickFrame.
    /// </summary>
    public interface IBattleListener
    {
        void OnBattleStart();
        void OnBattleEnd();
        void OnFightActorEnter(FightActor actor);
        void OnFightActorDead(FightActor fightActor);
        void OnFightActorLeave(FightActor actor);
        void OnFightActorSubstitute(FightActor deadFightActor, FightActor substitutionFightActor);
        void OnFightActorStateEnter(FightActor actor, FightActor.StateId stateId);
        void OnFightActorStateLeave(FightActor actor, FightActor.StateId stateId);
        void OnFightActorSkillCast(FightActor actor, ActiveSkill skill);
        void OnFightActorProcessStart(FightActor actor, ProcessBase process);
        void OnFightActorProcessEnd(FightActor actor, ProcessBase process);
        /// <summary>
        /// UserGuidePveBattle raises this when it drops a card's running process before asking for
        /// a skill.
        /// </summary>
        void OnFightActorProcessCancel(FightActor actor, ProcessBase process);
        void OnFightActorOnHit(FightActor srcActor, FightActor destActor, ActiveSkill skill, int damage, bool isCritical);
        void OnFightActorOnDodge(FightActor dstActor, ProcessSource source);
        void OnFightActorOnHitByBuf(FightBuf buf, int damage);
        void OnFightActorOnHeal(FightActor srcActor, FightActor destActor, ActiveSkill skill, int heal);
        void OnFightActorAttachBuf(FightActor fightActor, ActiveSkill skill, FightBuf buf);
        void OnFightActorDetachBuf(FightActor fightActor, ActiveSkill skill, FightBuf buf);
        void OnFightActorDetachBufByTime(FightBuf buf);
        void OnFightActorOnHealByBuf(FightActor destActor, FightBuf buf, int heal);
        void OnFightActorAttachBufByBuf(FightActor fightActor, FightBuf buf);
        void OnBufAddSkillBallOnKill(ProfessionType collor, bool isTake, FightActor fightActor);
        void OnFightActorPassiveSkillActive(FightActor actor, FightBuf buf);
    }

    public interface IPveBattleListener : IBattleListener
    {
        /// <summary>
        /// PveBattle raises this as the wave's start pause begins, with a 0-based index; its
        /// monsters come later.
        /// </summary>
        void OnPveWaveStart(int index, ConfBattleWaveInfo confWaveInfo);
        /// <summary>
        /// PveBattle raises this only when moving on to a next wave, just before that wave's start.
        /// </summary>
        void OnPveWaveEnd(int index);
        /// <summary>
        /// Raised once, when the wave's last monster dies, and only if the level has drops of that
        /// kind (boss drops for a boss wave).
        /// </summary>
        void OnWaveEndDropItem(MonsterFightActor deadActor, bool isBossDrop);
        /// <summary>
        /// The list holds the balls just drawn and may be empty when the player's team has no
        /// actors.
        /// </summary>
        void OnPveWaveStartDelayEnd(List<ProfessionType> skillBallRandomRecord, int skillBallTakeCount);
        void OnPveTakeSkillBallOnBattleStart(List<ProfessionType> skillBallRandomRecord, int skillBallTakeCount);
        /// <summary>
        /// Raised just before each monster with HP above zero enters, with its row.
        /// </summary>
        void OnPveMonsterPreEnterBattle(int startLine);
        /// <summary>
        /// The cost sent is the skill's full cost, even if fewer balls of that profession were
        /// there to remove.
        /// </summary>
        void OnPveDecreaseTeamSkillBall(ProfessionType professionType, int cost);
        void OnRandomBallStart();
        /// <summary>
        /// isFullBallCapacity is true when the team already held SkillBallCapacity balls, so the
        /// taken ball was not added.
        /// </summary>
        void OnRandomBallEnd(ProfessionType endColor, bool isFullBallCapacity);
        /// <summary>
        /// Raised when the ball reaches RandomBallLifeTime without being taken.
        /// </summary>
        void OnRandomBallDisappear();
        void OnRandomBallChangeColor(ProfessionType newColor);
    }

    public interface IUserGuidePveBattleListener : IPveBattleListener
    {
        /// <summary>
        /// For this item type OnUserGuidePveBattleUserGuideStart is not raised.
        /// </summary>
        void OnUserGuidePveBattleStartXiaoman(UserGuidePveBattleScriptItem userGuide);
        void OnUserGuidePveBattleUserGuideStart(UserGuidePveBattleScriptItem userGuide);
        /// <summary>
        /// The list passed is the battle's own PlayerTeamSkillBalls, so later changes to the balls
        /// show through it.
        /// </summary>
        void OnUserGuidePveBattleResetSkillBall(List<ProfessionType> skillBallList);
    }

    public interface IPvpBattleListener : IBattleListener
    {
        void OnPvpFightActorTakeSkillBall(bool taken, FightActor actor);
        void OnPvpDecreaseSkillBall(FightActor actor, int cost);
        void OnPvpFightStart();
    }

    public interface IDemoPvpBattleListener : IPvpBattleListener
    {
        void OnDemoPvpBattleStartStroyBoard(int storyBoardId);
        void OnDemoPvpBattleFadeout();
    }
}
