/*
 * A subclass builds the teams with InitTeam, which creates card actors and queues reserves, and
 * the caller then runs TickFrame once per frame; each outside effect is reported to the
 * IBattleListener given at construction. Each frame applies the inputs due, runs OnPreTick, then
 * for each actor ticks its bufs and then the actor itself. A running process (an attack or skill
 * animation) lands its hit at its hit time and frees the actor at its duration; otherwise the
 * actor walks, casts or picks a target. Damage and heals happen in ApplyProcess and TickBufs, and
 * every death goes through Kill, which may bring on a reserve card. Virtual hooks let a subclass
 * pay for skills, hold off the end and react to deaths.
 */
using System;
using System.Collections.Generic;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Protocol;
using Quaterex.ProjectM.BattleSimulater.Buf;
using Quaterex.ProjectM.ConfigDataLoader;
using Quaterex.ProjectM.BattleSimulater.FightActorNs;
using Quaterex.ProjectM.BattleSimulater.Process;
using Quaterex.ProjectM.BattleSimulater.Skill;

namespace Quaterex.ProjectM.BattleSimulater
{
    /// <summary>
    /// A real-time battle in fixed frames. Each actor walks to the nearest enemy (or where the
    /// player sent it), strikes it once a second with its Attack, and dies at 0 HP; the battle ends
    /// when one team has no one left. All chance comes from the seed and inputs apply in the frame
    /// after the one they were pushed in, so seed and input list replay the same fight. Bufs (the
    /// BufInfo table) come from active skills, from unlocked passive skills and from the team's
    /// extra bufs; a buf may attach a further buf.
    /// </summary>
    public abstract class BattleBase
    {
        /// <summary>
        /// The delay put on CoolDown whenever a process starts. CoolDown counts down only in frames
        /// without a process, so strikes are spaced by the process duration plus this value: with
        /// tickTime 100 and the default 300/600 timing, a strike starting in frame 0 hits in frame
        /// 3, ends in frame 6, and the next one starts in frame 16.
        /// </summary>
        public const int AttackInterval = 1000;
        public const int HitTime = 300;
        public const int ProcessDuration = 600;

        /// <summary>The animations' timing; without it, or for an animation it lacks, HitTime and ProcessDuration hold.</summary>
        public static IProcessDataLoader ProcessDataLoader;
        /// <summary>
        /// Distance per unit of battle time; Step moves an actor at most MoveSpeed * tickTime per
        /// frame, which is 300 at a tickTime of 100.
        /// </summary>
        public const int MoveSpeed = 3;
        /// <summary>
        /// The normal-skill reach for all professions but Shooter and Healer; StartProcess plays a
        /// normal skill whose TargetCtxx radius exceeds this as a bullet attack.
        /// </summary>
        public const int MeleeRange = 2500;
        public const int RangedRange = 6000;
        /// <summary>
        /// Percent chances, each tested as random.Next(100) below the value, so draws 0 to 4 dodge;
        /// both apply only to normal attacks on enemies.
        /// </summary>
        public const int DodgeChance = 5;
        /// <summary>
        /// A critical normal hit deals twice the attacker's Attack.
        /// </summary>
        public const int CriticalChance = 10;

        protected readonly IBattleListener listener;
        /// <summary>
        /// Drawn only in ApplyProcess, so the seed and the order of the draws fix every dodge and
        /// critical.
        /// </summary>
        protected readonly Random random;
        /// <summary>
        /// Length of one frame in battle time; CurrTime, cooldowns, process time, buf timers and
        /// step length all move by it.
        /// </summary>
        protected readonly int tickTime;
        protected readonly List<FightActor> actors = new List<FightActor>();
        /// <summary>
        /// Indexed by team: team 0, the player's, starts without auto-fight and team 1 with it;
        /// input toggles only team 0's flag.
        /// </summary>
        protected readonly bool[] autoFight = { false, true };
        /// <summary>
        /// Zero or less means no time limit; only a subclass sets it.
        /// </summary>
        protected int timeLimit;
        /// <summary>
        /// Accepted inputs not yet applied; TickFrame takes each out once its time falls inside the
        /// frame being run.
        /// </summary>
        private readonly List<PlayerInputCmd> mPendingInputs = new List<PlayerInputCmd>();
        /// <summary>
        /// Cards per team waiting to replace fallen card actors, in the order InitTeam met them.
        /// </summary>
        private readonly Queue<CardInfo>[] mReserves = { new Queue<CardInfo>(), new Queue<CardInfo>() };
        /// <summary>
        /// Buf ids from each team's ExtraBufList, put on every card actor of that team as it
        /// enters, substitutes included.
        /// </summary>
        private readonly List<int>[] mTeamBufs = { new List<int>(), new List<int>() };
        /// <summary>
        /// Starts at 1 and grows by one per actor created, substitutes included, so a replay hands
        /// out the same ids.
        /// </summary>
        private ushort mNextActorId = 1;
        /// <summary>
        /// Set by the first TickFrame so OnBattleStart and OnStart run once, before any input is
        /// applied.
        /// </summary>
        private bool mStarted;

        public BattleSimCtx SimCtx { get; private set; }
        public int CurrTime { get; private set; }
        public bool IsBattleEnd { get; private set; }

        protected BattleBase(int tickTime, int seed, BattleSimCtx simCtx, IBattleListener listener)
        {
            this.tickTime = tickTime;
            this.listener = listener;
            random = new Random(seed);
            SimCtx = simCtx;
            // The seed is kept in SimCtx beside the recorded input list, so the context holds what
            // a rerun of the battle needs.
            SimCtx.RandomSeed = seed;
        }

        public void TickFrame()
        {
            // Once the battle has ended, further calls return at once and change nothing.
            if (IsBattleEnd)
            {
                return;
            }
            if (!mStarted)
            {
                mStarted = true;
                listener.OnBattleStart();
                OnStart();
            }
            // An input is stamped with CurrTime when pushed, and CurrTime grows only at the end of
            // this method, so an input pushed between frames is due in the next one: pushed at
            // CurrTime 500 with tickTime 100, it passes 500 < 600 and is applied before any actor
            // acts. FindAll returns a new list, so removing from mPendingInputs inside the loop is
            // allowed.
            foreach (PlayerInputCmd cmd in mPendingInputs.FindAll(c => c.InputTime < CurrTime + tickTime))
            {
                mPendingInputs.Remove(cmd);
                ApplyInput(cmd);
            }
            OnPreTick();
            // A copy is walked because Kill removes actors and brings on substitutes during the
            // loop; a substitute first acts in the next frame.
            foreach (FightActor actor in actors.ToArray())
            {
                // Actors killed earlier in this frame are skipped, and no one acts once the battle
                // has ended mid-frame.
                if (actor.State != FightActor.StateId.Dead && !IsBattleEnd)
                {
                    TickBufs(actor);
                }
                // Checked again because the actor's own damage-over-time bufs may have just killed
                // it.
                if (actor.State != FightActor.StateId.Dead && !IsBattleEnd)
                {
                    TickActor(actor);
                }
            }
            // Time moves on only after every actor has acted, so the time limit is checked against
            // the new time.
            CurrTime += tickTime;
            if (IsBattleEnd)
            {
                return;
            }
            // Running out of time counts as a win for team 1.
            if (timeLimit > 0 && CurrTime >= timeLimit)
            {
                EndBattle(ProSimBattleResultType.Team1Win);
            }
            else if (GetTeamActorList(0).Count == 0 && !MoreActorsToCome(0))
            {
                // Team 0 is tested first, so when both teams are wiped out in the same frame team
                // 1 wins; MoreActorsToCome lets a subclass hold the end back while a team still
                // has actors to bring in.
                EndBattle(ProSimBattleResultType.Team1Win);
            }
            else if (GetTeamActorList(1).Count == 0 && !MoreActorsToCome(1))
            {
                EndBattle(ProSimBattleResultType.Team0Win);
            }
        }

        /// <summary>
        /// Records the input (stamped with the current battle time) for replay; false when the
        /// battle has ended or the input names no live actor of the player's team.
        /// </summary>
        public bool PushPlayerInputCmd(PlayerInputCmd cmd)
        {
            if (IsBattleEnd || !AcceptInput(cmd))
            {
                return false;
            }
            // Only accepted inputs reach the recorded list and the pending list.
            cmd.InputTime = CurrTime;
            SimCtx.PlayerInputCmdList.Add(cmd);
            mPendingInputs.Add(cmd);
            return true;
        }

        public List<FightActor> GetTeamActorList(int team)
        {
            // Live actors of one team, in the order they entered the field.
            return actors.FindAll(a => a.TeamId == team && a.State != FightActor.StateId.Dead);
        }

        public FightActor GetFightActorByActorId(ushort actorId)
        {
            // Null when no actor has the id, which includes actors Kill has already removed.
            return actors.Find(a => a.ActorId == actorId);
        }

        /// <summary>
        /// The live enemy of srcActor nearest to point, if within radius of it.
        /// </summary>
        public FightActor GetNearestActorByCentralPoint(FightActor srcActor, Vector2D point, int radius)
        {
            FightActor best = null;
            // Distances are compared squared in long, so no root is taken; callers pass
            // int.MaxValue / 2 for no limit, whose square, about 1.15e18, still fits in a long.
            // With <= a later actor at the same distance wins the tie.
            long bestDist = (long)radius * radius;
            foreach (FightActor a in GetTeamActorList(1 - srcActor.TeamId))
            {
                long d = DistSq(a.CurrLocation, point);
                if (d <= bestDist)
                {
                    best = a;
                    bestDist = d;
                }
            }
            return best;
        }

        /// <summary>
        /// The foot of the perpendicular from point onto the segment from srcActor to destActor.
        /// </summary>
        public Vector2D GetVertocalCrossPoint(FightActor srcActor, FightActor destActor, Vector2D point)
        {
            Vector2D a = srcActor.CurrLocation, b = destActor.CurrLocation;
            long dx = b.X - a.X, dy = b.Y - a.Y, len = dx * dx + dy * dy;
            // Source and destination on one spot: the destination is returned.
            if (len == 0)
            {
                return b;
            }
            // len is the squared segment length and t the dot product of the point's offset with
            // the segment, clamped to 0..len so the result stays on the segment. Example: from
            // (0,0) to (10,0), point (4,5) gives t 40 of len 100 and returns (4,0); point (15,3)
            // gives 150, clamped to 100, so (10,0).
            long t = Math.Max(0, Math.Min(len, (point.X - a.X) * dx + (point.Y - a.Y) * dy));
            // The division truncates toward zero, so the result can sit a unit off the exact foot.
            return new Vector2D((int)(a.X + dx * t / len), (int)(a.Y + dy * t / len));
        }

        internal virtual bool HasSkillBalls(FightActor actor)
        {
            return false;
        }

        /// <summary>
        /// Called once, on the first TickFrame, after OnBattleStart and before the first inputs are
        /// applied.
        /// </summary>
        protected virtual void OnStart()
        {
        }

        /// <summary>
        /// Called every frame after the due inputs and before any actor acts.
        /// </summary>
        protected virtual void OnPreTick()
        {
        }

        /// <summary>
        /// While this returns true for a team, that team having no live actors does not end the
        /// battle.
        /// </summary>
        protected virtual bool MoreActorsToCome(int team)
        {
            return false;
        }

        /// <summary>
        /// Called at the start of every active skill cast, before the cast event, whether the cast
        /// came from input or from auto-fight.
        /// </summary>
        protected virtual void PayForSkill(FightActor actor)
        {
        }

        /// <summary>
        /// Called from Kill after any substitute has entered and before the dead actor leaves the
        /// actors list.
        /// </summary>
        protected virtual void OnActorDead(FightActor dead, FightActor killer)
        {
        }

        /// <summary>
        /// A kill by an actor with a SkillBallOnKill buf: whether its team took a ball.
        /// </summary>
        protected virtual bool TakeSkillBallOnKill(FightActor killer)
        {
            // The answer is passed on to OnBufAddSkillBallOnKill; the base takes none.
            return false;
        }

        /// <summary>
        /// Checked when an input is pushed; ApplyInput checks the actor again when it runs, since
        /// it may die in between.
        /// </summary>
        protected virtual bool AcceptInput(PlayerInputCmd cmd)
        {
            switch (cmd.CmdType)
            {
                case PlayerInputCmdType.MOVE:
                case PlayerInputCmdType.PLAYER_INPUT_MOVE:
                    // Cell moves are limited to column 3 and up and to rows inside the grid;
                    // MOVE2POS takes any location.
                    return IsPlayerActor(cmd.SrcActor) && cmd.DestGridIndex.X >= 3 && cmd.DestGridIndex.X < BattleFieldDefine.GridColumns
                        && cmd.DestGridIndex.Y >= 0 && cmd.DestGridIndex.Y < BattleFieldDefine.GridRows;
                case PlayerInputCmdType.MOVE2POS:
                    return IsPlayerActor(cmd.SrcActor);
                case PlayerInputCmdType.ATTACK:
                case PlayerInputCmdType.PLAYER_INPUT_FIGHTON:
                    FightActor target = GetFightActorByActorId((ushort)cmd.Param);
                    // An attack order must name a live team 1 actor; Param carries its actor id.
                    return IsPlayerActor(cmd.SrcActor) && target != null && target.TeamId == 1 && target.State != FightActor.StateId.Dead;
                case PlayerInputCmdType.SKILL_MOVE:
                case PlayerInputCmdType.PLAYER_INPUT_USE_ACITVE_SKILL:
                    return IsPlayerActor(cmd.SrcActor) && GetFightActorByActorId(cmd.SrcActor).IsActiveSkillAvailable();
                default:
                    // Every other input, the auto-fight toggle among them, is accepted as is.
                    return true;
            }
        }

        protected virtual void ApplyInput(PlayerInputCmd cmd)
        {
            FightActor actor = GetFightActorByActorId(cmd.SrcActor);
            // The actor may have died or left since the input was pushed, so each case acts only
            // on a live actor.
            bool alive = actor != null && actor.State != FightActor.StateId.Dead;
            switch (cmd.CmdType)
            {
                case PlayerInputCmdType.MOVE:
                case PlayerInputCmdType.PLAYER_INPUT_MOVE:
                    if (alive)
                    {
                        // The chosen cell becomes the actor's home, which a substitute takes if it
                        // falls; its target is dropped so it picks a new one after arriving.
                        actor.BaseGridIndex = cmd.DestGridIndex;
                        actor.MoveDest = BattleFieldDefine.GridToLocation(cmd.DestGridIndex);
                        actor.Target = null;
                    }
                    break;
                case PlayerInputCmdType.MOVE2POS:
                    if (alive)
                    {
                        // A free position leaves the actor without a home cell, so a substitute
                        // for it starts at the team's cell (0, 1).
                        actor.BaseGridIndex = null;
                        actor.MoveDest = cmd.DestLocation;
                        actor.Target = null;
                    }
                    break;
                case PlayerInputCmdType.ATTACK:
                case PlayerInputCmdType.PLAYER_INPUT_FIGHTON:
                    if (alive)
                    {
                        // Clearing MoveDest lets TickActor go straight to the ordered target
                        // instead of finishing a walk.
                        actor.MoveDest = null;
                        actor.Target = GetFightActorByActorId((ushort)cmd.Param);
                    }
                    break;
                case PlayerInputCmdType.SKILL_MOVE:
                case PlayerInputCmdType.PLAYER_INPUT_USE_ACITVE_SKILL:
                    // Checked again, as the skill may have become unavailable since the input was
                    // pushed.
                    if (alive && actor.IsActiveSkillAvailable())
                    {
                        CastActiveSkill(actor);
                    }
                    break;
                case PlayerInputCmdType.UPDATE_AUTO_STUR:
                case PlayerInputCmdType.PLAYER_INPUT_AUTOFIGHT:
                    // Flips team 0's auto-fight whichever actor the input names.
                    autoFight[0] = !autoFight[0];
                    break;
            }
        }

        /// <summary>
        /// The first cards take the team's start cells; the others wait to replace the fallen.
        /// </summary>
        protected void InitTeam(int team, PlayerBattleTeamInfo teamInfo, Predicate<CardInfo> holdBack)
        {
            // Added first so the actors entered below already get the team bufs.
            mTeamBufs[team].AddRange(teamInfo.ExtraBufList);
            for (int i = 0; i < teamInfo.CardInfoList.Count; i++)
            {
                CardInfo card = teamInfo.CardInfoList[i];
                // Held-back and null cards neither take a cell nor wait in reserve.
                if (card == null || holdBack(card))
                {
                    continue;
                }
                // The card's position in the list picks its start cell, skipped cards counted.
                // Example: seven cards, five start cells and a fighting count of five put cards 0
                // to 4 on the field and queue cards 5 and 6, even when card 2 was held back.
                if (i < teamInfo.ActorInitGridIndex.Count && i < ConstDefine.BattleTeamFightingCount)
                {
                    EnterActor(CreateCardActor(team, card, BattleFieldDefine.TeamGridToFieldGrid(team, teamInfo.ActorInitGridIndex[i])), false);
                }
                else
                {
                    mReserves[team].Enqueue(card);
                }
            }
        }

        protected CardFightActor CreateCardActor(int team, CardInfo card, Vector2D grid)
        {
            // Attack and HPMax start from the card's values; InitActor then fills CurrHP from
            // HPMax.
            CardFightActor actor = new CardFightActor { CardInfo = card, HPMax = card.HPMax, Attack = card.Attack, AnimationName = card.ConfAvatarInfo.BodyModelRes };
            ConfActiveSkillInfo skill = LogicDataHelper.ConfigDataLoader.GetActiveSkillInfo(card.ConfCardInfo.ActiveSkillId);
            InitActor(actor, team, card.ConfCardInfo.ProfessionType, grid);
            // A card whose active skill id has no config entry gets no ActiveSkill.
            if (skill != null)
            {
                actor.ActiveSkill = new ActiveSkill(skill, true, skill.TargetParam1);
            }
            return actor;
        }

        protected void InitActor(FightActor actor, int team, ProfessionType profession, Vector2D grid)
        {
            // Shooters and Healers reach RangedRange with their normal skill; everyone else
            // reaches MeleeRange.
            bool ranged = profession == ProfessionType.Shooter || profession == ProfessionType.Healer;
            actor.Battle = this;
            actor.ActorId = mNextActorId++;
            actor.TeamId = team;
            actor.ProfessionType = profession;
            // Actors start at full HP; HPAdd bufs attached later raise HPMax and CurrHP together.
            actor.CurrHP = actor.HPMax;
            actor.BaseGridIndex = grid;
            actor.CurrLocation = BattleFieldDefine.GridToLocation(grid);
            // Every normal skill is ADJACENT_ROUND; a Healer's targets friends, which makes
            // ChooseTarget look for the most hurt friend first.
            actor.NormalSkill = new ActiveSkill(new ConfActiveSkillInfo { TargetType = ActiveSkillTargetType.ADJACENT_ROUND, Target2Friend = profession == ProfessionType.Healer },
                false, ranged ? RangedRange : MeleeRange);
        }

        /// <summary>
        /// Brings the actor on; walkIn starts it at the field's edge walking to its cell.
        /// </summary>
        protected void EnterActor(FightActor actor, bool walkIn)
        {
            if (walkIn)
            {
                // The cell's location becomes the walk target and the actor is put on the same row
                // at x 7000 for team 0 or -7000 for team 1; since MoveDest comes first in
                // TickActor, it walks in before it fights.
                actor.MoveDest = actor.CurrLocation;
                actor.CurrLocation = new Vector2D(actor.TeamId == 0 ? 7000 : -7000, actor.CurrLocation.Y);
            }
            // The actor is listed and announced before its bufs are attached, so the buf events
            // follow its enter and state events.
            actors.Add(actor);
            listener.OnFightActorEnter(actor);
            listener.OnFightActorStateEnter(actor, actor.State);
            CardFightActor card = actor as CardFightActor;
            if (card != null)
            {
                // Passive skill i is unlocked from evolution level i + 1.
                for (int i = 0; i < card.CardInfo.ConfPassiveSkillInfoList.Count && i < card.CardInfo.EvolutionLevel; i++)
                {
                    ConfPassiveSkillInfo passive = card.CardInfo.ConfPassiveSkillInfoList[i];
                    // Null entries and buf ids missing from the table attach nothing and raise no
                    // event.
                    FightBuf buf = passive == null ? null : AttachBuf(actor, passive.BufId, actor, null);
                    if (buf != null)
                    {
                        listener.OnFightActorPassiveSkillActive(actor, buf);
                        AttachFollowingBuf(buf);
                    }
                }
                // Team bufs go only on card actors, after their passive bufs.
                foreach (int bufId in mTeamBufs[actor.TeamId])
                {
                    FightBuf buf = AttachBuf(actor, bufId, actor, null);
                    if (buf != null)
                    {
                        listener.OnFightActorAttachBuf(actor, null, buf);
                        AttachFollowingBuf(buf);
                    }
                }
            }
        }

        /// <summary>
        /// Puts a buf of the table on the actor, replacing one of the same id; null for no such buf.
        /// The caller raises the event that tells how it came.
        /// </summary>
        protected FightBuf AttachBuf(FightActor actor, int bufId, FightActor caster, ActiveSkill skill)
        {
            // Id 0 is treated as no buf without a lookup, which is what stops AttachFollowingBuf
            // when no follow-up is set; a dead actor takes no bufs.
            ConfBufInfo info = bufId == 0 ? null : Loader.GetBufInfo(bufId);
            if (info == null || actor.State == FightActor.StateId.Dead)
            {
                return null;
            }
            // A buf with the same id is taken off first, undoing its stat change, so attaching it
            // again restarts its timers instead of stacking the bonus.
            FightBuf old = actor.Bufs.Find(b => b.BufInfo.PrimaryKey == bufId);
            if (old != null)
            {
                DetachBuf(old);
                listener.OnFightActorDetachBuf(actor, old.SrcSkill, old);
            }
            // TimeLeft and NextTick start at the table's Duration and Interval; zero for either
            // means the buf never expires or never ticks.
            FightBuf buf = new FightBuf { OwnerActor = actor, BufInfo = info, Caster = caster, SrcSkill = skill, TimeLeft = info.Duration, NextTick = info.Interval };
            switch (info.BufType)
            {
                case BufType.AttackAdd:
                    // A percent of the current value, other bufs included, kept in Added so
                    // DetachBuf takes back exactly this much. Example: Attack 200 and Value 15 add
                    // 30, giving 230.
                    buf.Added = actor.Attack * info.Value / 100;
                    actor.Attack += buf.Added;
                    break;
                case BufType.HPAdd:
                    // HPMax and CurrHP rise by the same amount, so the missing HP is unchanged.
                    buf.Added = actor.HPMax * info.Value / 100;
                    actor.HPMax += buf.Added;
                    actor.CurrHP += buf.Added;
                    break;
            }
            actor.Bufs.Add(buf);
            return buf;
        }

        private void AttachFollowingBuf(FightBuf buf)
        {
            // The follow-up gets the same caster and skill; its own AttachBufId is not followed,
            // so a chain goes one step.
            FightBuf next = AttachBuf(buf.OwnerActor, buf.BufInfo.AttachBufId, buf.Caster, buf.SrcSkill);
            if (next != null)
            {
                listener.OnFightActorAttachBufByBuf(buf.OwnerActor, next);
            }
        }

        private void DetachBuf(FightBuf buf)
        {
            FightActor actor = buf.OwnerActor;
            actor.Bufs.Remove(buf);
            if (buf.BufInfo.BufType == BufType.AttackAdd)
            {
                actor.Attack -= buf.Added;
            }
            else if (buf.BufInfo.BufType == BufType.HPAdd)
            {
                // Only the max drops; CurrHP is cut down to it if above. Example: HPMax 1200 with
                // CurrHP 1100 becomes 1000 and 1000, while CurrHP 500 stays 500, so taking off a
                // buf never kills.
                actor.HPMax -= buf.Added;
                actor.CurrHP = Math.Min(actor.CurrHP, actor.HPMax);
            }
        }

        /// <summary>
        /// Over-time bufs strike or heal every Interval; a buf with a Duration goes when it runs out.
        /// </summary>
        private void TickBufs(FightActor actor)
        {
            // Copied because expiring bufs are removed from actor.Bufs inside the loop.
            foreach (FightBuf buf in actor.Bufs.ToArray())
            {
                ConfBufInfo info = buf.BufInfo;
                // NextTick counts down by tickTime and gets Interval added back, so any overshoot
                // carries over: with Interval 300 and tickTime 100 the buf fires every third
                // frame.
                if (info.Interval > 0 && (buf.NextTick -= tickTime) <= 0)
                {
                    buf.NextTick += info.Interval;
                    if (info.BufType == BufType.DamageOverTime)
                    {
                        // Capped at the HP left so CurrHP stops at 0.
                        int damage = Math.Min(actor.CurrHP, info.Value);
                        actor.CurrHP -= damage;
                        listener.OnFightActorOnHitByBuf(buf, damage);
                        if (actor.CurrHP == 0)
                        {
                            // Kill has already taken the actor off the field, so the loop stops
                            // and its other bufs do not tick.
                            Kill(actor, buf.Caster);
                            return;
                        }
                    }
                    else if (info.BufType == BufType.HealOverTime)
                    {
                        // Capped at the missing HP, so an actor at full health gets a heal event
                        // of 0.
                        int heal = Math.Min(actor.HPMax - actor.CurrHP, info.Value);
                        actor.CurrHP += heal;
                        listener.OnFightActorOnHealByBuf(actor, buf, heal);
                    }
                }
                // Expiry is tested after the effect, so a buf still ticks in the frame it runs
                // out.
                if (info.Duration > 0 && (buf.TimeLeft -= tickTime) <= 0)
                {
                    DetachBuf(buf);
                    listener.OnFightActorDetachBufByTime(buf);
                }
            }
        }

        protected static ClientConfigDataLoader Loader
        {
            // The cast throws InvalidCastException when a loader of another type is set.
            get { return (ClientConfigDataLoader)LogicDataHelper.ConfigDataLoader; }
        }

        protected void EndBattle(ProSimBattleResultType winTeam)
        {
            SimCtx.WinTeam = winTeam;
            // From here TickFrame returns at once and PushPlayerInputCmd refuses every input.
            IsBattleEnd = true;
            listener.OnBattleEnd();
        }

        protected void CastActiveSkill(FightActor actor)
        {
            // Runs before targets are chosen and the process starts, so a subclass charges for the
            // cast first.
            PayForSkill(actor);
            listener.OnFightActorSkillCast(actor, actor.ActiveSkill);
            // Targets are fixed now; the hit lands on them later even if they have moved, but
            // ApplyProcess skips any that have died.
            StartProcess(actor, actor.ActiveSkill, SkillTargets(actor, actor.ActiveSkill.ConfActiveSkillInfo));
        }

        private bool IsPlayerActor(ushort actorId)
        {
            FightActor actor = GetFightActorByActorId(actorId);
            return actor != null && actor.TeamId == 0 && actor.State != FightActor.StateId.Dead;
        }

        private void TickActor(FightActor actor)
        {
            // While a process runs the actor neither moves nor counts down its cooldown.
            if (actor.Process != null)
            {
                actor.ProcessTime += tickTime;
                // The hit lands once, in the first frame whose process time reaches the hit time;
                // a duration at or below the hit time ends the process in that same frame.
                if (!actor.ProcessHit && actor.ProcessTime >= actor.ProcessData.HitTime)
                {
                    actor.ProcessHit = true;
                    ApplyProcess(actor);
                }
                if (actor.ProcessTime >= actor.ProcessData.Duration && actor.State != FightActor.StateId.Dead)
                {
                    ProcessBase done = actor.Process;
                    // The process is cleared before OnFightActorProcessEnd is raised.
                    actor.Process = null;
                    listener.OnFightActorProcessEnd(actor, done);
                }
                return;
            }
            // Counts down only here, in frames without a process, and may go below zero while the
            // actor walks or waits.
            actor.CoolDown -= tickTime;
            // A walk order or walk-in comes first: a walking actor neither casts nor attacks until
            // it arrives and goes Idle.
            if (actor.MoveDest.HasValue)
            {
                SetState(actor, FightActor.StateId.Run);
                if (Step(actor, actor.MoveDest.Value, 0))
                {
                    actor.MoveDest = null;
                    SetState(actor, FightActor.StateId.Idle);
                }
                return;
            }
            // Auto-fight casts the active skill as soon as it is available, ahead of any normal
            // attack.
            if (autoFight[actor.TeamId] && actor.IsActiveSkillAvailable())
            {
                CastActiveSkill(actor);
                return;
            }
            int range = actor.NormalSkill.TargetCtxx.GetRadius();
            FightActor target = ChooseTarget(actor, range);
            if (target == null)
            {
                SetState(actor, FightActor.StateId.Idle);
                return;
            }
            // Only enemies are chased; ChooseTarget returns a friend only when it is already in
            // range.
            if (target.TeamId != actor.TeamId && DistSq(actor.CurrLocation, target.CurrLocation) > (long)range * range)
            {
                SetState(actor, FightActor.StateId.Run);
                // Walks toward the target until it is range away.
                Step(actor, target.CurrLocation, range);
                return;
            }
            SetState(actor, FightActor.StateId.Battle);
            // In range but cooling down, the actor stands in Battle state until CoolDown reaches
            // 0.
            if (actor.CoolDown <= 0)
            {
                StartProcess(actor, actor.NormalSkill, new List<FightActor> { target });
            }
        }

        /// <summary>
        /// A healer tends the most hurt friend in range; otherwise the player's target, or the
        /// nearest enemy. A player's actor without auto-fight only takes enemies within its range.
        /// </summary>
        private FightActor ChooseTarget(FightActor actor, int range)
        {
            if (actor.NormalSkill.ConfActiveSkillInfo.Target2Friend)
            {
                FightActor hurt = null;
                foreach (FightActor f in GetTeamActorList(actor.TeamId))
                {
                    // Most hurt means lowest CurrHP/HPMax, compared by cross-multiplying in long
                    // without division: 300/1000 beats 200/500 because 300*500 = 150000 is below
                    // 200*1000 = 200000. The healer counts itself, and friends at full HP are
                    // passed over.
                    if (f.CurrHP < f.HPMax && DistSq(f.CurrLocation, actor.CurrLocation) <= (long)range * range && (hurt == null || f.CurrHP * (long)hurt.HPMax < hurt.CurrHP * (long)f.HPMax))
                    {
                        hurt = f;
                    }
                }
                if (hurt != null)
                {
                    return hurt;
                }
            }
            // A target set by an order or an earlier pick is kept while alive, even out of range,
            // so the actor chases it.
            if (actor.Target != null && actor.Target.State != FightActor.StateId.Dead)
            {
                return actor.Target;
            }
            actor.Target = null;
            // With auto-fight the search has no limit and the find is kept as Target; without it
            // only enemies in range count and none is remembered, so a manual actor with no enemy
            // in range idles.
            FightActor nearest = GetNearestActorByCentralPoint(actor, actor.CurrLocation, autoFight[actor.TeamId] ? int.MaxValue / 2 : range);
            if (nearest != null && autoFight[actor.TeamId])
            {
                actor.Target = nearest;
            }
            return nearest;
        }

        private List<FightActor> SkillTargets(FightActor actor, ConfActiveSkillInfo info)
        {
            // A SELF or friend-targeting skill picks from the caster's team around the caster; any
            // other picks from the enemy team around the enemy nearest the caster, at any
            // distance.
            bool friend = info.Target2Friend || info.TargetType == ActiveSkillTargetType.SELF;
            List<FightActor> side = GetTeamActorList(friend ? actor.TeamId : 1 - actor.TeamId);
            FightActor focus = friend ? actor : GetNearestActorByCentralPoint(actor, actor.CurrLocation, int.MaxValue / 2);
            int dir = actor.GetSkillDirection(actor.ActiveSkill);
            switch (info.TargetType)
            {
                case ActiveSkillTargetType.SELF:
                    return new List<FightActor> { actor };
                case ActiveSkillTargetType.FULLRANGE:
                    return side;
                case ActiveSkillTargetType.LARGER:
                case ActiveSkillTargetType.THINER:
                    // LARGER and THINER take a box from the caster: up to TargetParam1 along x on
                    // the side the skill direction's sign points to, and up to TargetParam2 either
                    // way in y.
                    return side.FindAll(a => (a.CurrLocation.X - actor.CurrLocation.X) * dir >= 0 && Math.Abs(a.CurrLocation.X - actor.CurrLocation.X) <= info.TargetParam1
                        && Math.Abs(a.CurrLocation.Y - actor.CurrLocation.Y) <= info.TargetParam2);
                default:
                    // Any other type takes everyone in a circle around the focus whose radius is
                    // at least half a grid cell; with no enemy left the list is empty.
                    int radius = Math.Max(info.TargetParam1, BattleFieldDefine.GridSize / 2);
                    return focus == null ? new List<FightActor>() : side.FindAll(a => DistSq(a.CurrLocation, focus.CurrLocation) <= (long)radius * radius);
            }
        }

        private void StartProcess(FightActor actor, ActiveSkill skill, List<FightActor> targets)
        {
            // Active skills use their configured casting type; a normal skill is a heal when a
            // healer targets a friend, a bullet when its reach exceeds MeleeRange, and a plain
            // attack otherwise.
            FightProcessType type = skill.IsActiveSkill() ? skill.ConfActiveSkillInfo.CastingProcessType
                : skill.ConfActiveSkillInfo.Target2Friend && targets[0].TeamId == actor.TeamId ? FightProcessType.HealSingle
                : skill.TargetCtxx.GetRadius() > MeleeRange ? FightProcessType.BulletAttackOnly : FightProcessType.Attack;
            actor.Process = new ProcessBase { ProcessType = type, Direction = actor.GetSkillDirection(skill), SrcSkill = skill, OwnerActor = actor };
            actor.ProcessTargets = targets;
            actor.ProcessTime = 0;
            actor.ProcessHit = false;
            // Timing comes from the loader for this animation and process type when it has one;
            // otherwise the HitTime and ProcessDuration constants apply.
            actor.ProcessData = (actor.AnimationName != null && ProcessDataLoader != null ? ProcessDataLoader.GetProcessData(actor.AnimationName, type) : null)
                ?? new ProcessData { HitTime = HitTime, Duration = ProcessDuration };
            // Set for active casts too, so a cast also delays the next normal attack.
            actor.CoolDown = AttackInterval;
            listener.OnFightActorProcessStart(actor, actor.Process);
        }

        private void ApplyProcess(FightActor actor)
        {
            ActiveSkill skill = actor.Process.SrcSkill;
            foreach (FightActor target in actor.ProcessTargets)
            {
                // Targets were fixed at process start, so ones that have died since are skipped,
                // and all are skipped once the battle has ended.
                if (target.State == FightActor.StateId.Dead || IsBattleEnd)
                {
                    continue;
                }
                // A target on the caster's team is healed by the caster's Attack, capped at its
                // missing HP, and gets the skill's bufs.
                if (target.TeamId == actor.TeamId)
                {
                    int heal = Math.Min(target.HPMax - target.CurrHP, actor.Attack);
                    target.CurrHP += heal;
                    listener.OnFightActorOnHeal(actor, target, skill, heal);
                    AttachSkillBufs(actor, target, skill);
                    continue;
                }
                // Normal attacks draw once for a dodge and, if not dodged, once more for a
                // critical; active skills draw nothing and always deal double. Example: Attack 120
                // deals 120 normally and 240 on a critical or a skill. The draw order is part of
                // what makes a replay match.
                if (!skill.IsActiveSkill() && random.Next(100) < DodgeChance)
                {
                    listener.OnFightActorOnDodge(target, actor.Process);
                    continue;
                }
                bool critical = !skill.IsActiveSkill() && random.Next(100) < CriticalChance;
                int damage = skill.IsActiveSkill() || critical ? actor.Attack * 2 : actor.Attack;
                target.CurrHP = Math.Max(0, target.CurrHP - damage);
                listener.OnFightActorOnHit(actor, target, skill, damage, critical);
                // A killed target gets no skill bufs; only survivors do.
                if (target.CurrHP == 0)
                {
                    Kill(target, actor);
                }
                else
                {
                    AttachSkillBufs(actor, target, skill);
                }
            }
        }

        private void AttachSkillBufs(FightActor caster, FightActor target, ActiveSkill skill)
        {
            foreach (int bufId in skill.ConfActiveSkillInfo.BufIdList)
            {
                // Ids missing from the table, and dead targets, attach nothing and raise no event.
                FightBuf buf = AttachBuf(target, bufId, caster, skill);
                if (buf != null)
                {
                    listener.OnFightActorAttachBuf(target, skill, buf);
                    AttachFollowingBuf(buf);
                }
            }
        }

        private void Kill(FightActor dead, FightActor killer)
        {
            // A running process is cancelled, so a dead actor never lands a late hit.
            if (dead.Process != null)
            {
                listener.OnFightActorProcessCancel(dead, dead.Process);
                dead.Process = null;
            }
            listener.OnFightActorStateLeave(dead, dead.State);
            dead.State = FightActor.StateId.Dead;
            listener.OnFightActorDead(dead);
            // For a kill by damage over time the killer is the buf's caster, so such kills can
            // earn the reward too.
            if (killer != null && killer.TeamId != dead.TeamId && killer.Bufs.Exists(b => b.BufInfo.BufType == BufType.SkillBallOnKill))
            {
                listener.OnBufAddSkillBallOnKill(killer.ProfessionType, TakeSkillBallOnKill(killer), killer);
            }
            CardFightActor card = dead as CardFightActor;
            // Only card actors are replaced, one reserve per death in queue order; the substitute
            // takes the dead actor's home cell, or the team's cell (0, 1) when it had none, and
            // walks in from the edge.
            if (card != null && mReserves[dead.TeamId].Count > 0)
            {
                FightActor sub = CreateCardActor(dead.TeamId, mReserves[dead.TeamId].Dequeue(), dead.BaseGridIndex ?? BattleFieldDefine.TeamGridToFieldGrid(dead.TeamId, new Vector2D(0, 1)));
                listener.OnFightActorSubstitute(dead, sub);
                EnterActor(sub, true);
            }
            // The substitute is already on the field when OnActorDead runs.
            OnActorDead(dead, killer);
            actors.Remove(dead);
            listener.OnFightActorLeave(dead);
        }

        private void SetState(FightActor actor, FightActor.StateId state)
        {
            // State events fire only on a change, so calling this every frame with the same state
            // raises nothing.
            if (actor.State != state)
            {
                listener.OnFightActorStateLeave(actor, actor.State);
                actor.State = state;
                listener.OnFightActorStateEnter(actor, state);
            }
        }

        /// <summary>
        /// Walks one frame towards dest, stopping stopDistance short; true once there. The distance
        /// is rounded up and a step moves at least one unit, so a walker short of its goal always
        /// gets nearer.
        /// </summary>
        private bool Step(FightActor actor, Vector2D dest, int stopDistance)
        {
            long dx = dest.X - actor.CurrLocation.X, dy = dest.Y - actor.CurrLocation.Y;
            long dist = (long)Math.Ceiling(Math.Sqrt(dx * dx + dy * dy));
            // At tickTime 100 a step is at most 300; when the rest of the way, dist -
            // stopDistance, is no more than that, the step covers exactly it and the method
            // reports arrival.
            long step = Math.Min(MoveSpeed * tickTime, dist - stopDistance);
            if (step <= 0 || dist == 0)
            {
                // The root is rounded down, so an actor just beyond its reach takes a unit step in.
                if (dx * dx + dy * dy > (long)stopDistance * stopDistance)
                {
                    actor.CurrLocation = new Vector2D(actor.CurrLocation.X + Math.Sign(dx), actor.CurrLocation.Y + Math.Sign(dy));
                    return false;
                }
                return true;
            }
            long mx = dx * step / dist, my = dy * step / dist;
            // When both truncated parts are 0, one unit is taken along the larger axis. Example:
            // dx 2500, dy 1 and stopDistance 2500 give dist 2501 and step 1; 2500*1/2501 and
            // 1*1/2501 are both 0, so the actor moves one unit in x and arrives.
            if (mx == 0 && my == 0)
            {
                mx = Math.Abs(dx) >= Math.Abs(dy) ? Math.Sign(dx) : 0;
                my = Math.Abs(dx) >= Math.Abs(dy) ? 0 : Math.Sign(dy);
            }
            actor.CurrLocation = new Vector2D(actor.CurrLocation.X + (int)mx, actor.CurrLocation.Y + (int)my);
            return step == dist - stopDistance;
        }

        protected static long DistSq(Vector2D a, Vector2D b)
        {
            // Computed in long so squares of large coordinate differences cannot overflow int.
            long dx = a.X - b.X, dy = a.Y - b.Y;
            return dx * dx + dy * dy;
        }
    }
}
