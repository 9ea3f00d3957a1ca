/*
 * Runs a level of the player's team against monster waves on top of the shared battle loop.
 * OnPreTick moves the wave state (CurrWaveIndex with mWaveStartTime) and the boss random ball
 * clock forward each tick; once a wave's start pause is over, EndWaveStartDelay draws skill balls
 * and spawns the monsters. The input, skill payment and kill hooks all read or change the one
 * shared PlayerTeamSkillBalls list. The guild variant seeds monster HP from the server's leftovers
 * and sets a time limit; the tutorial variant stops at script items and lets through only the
 * input asked for.
 */
using System.Collections.Generic;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.ConfigDataLoader;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.BattleSimulater.FightActorNs;

namespace Quaterex.ProjectM.BattleSimulater
{
    /// <summary>
    /// The player's team against the level's waves of monsters. Each wave opens with a pause
    /// (the skill-ball draw) and then its monsters walk in on their lines; skill balls drawn at
    /// each wave pay for the cards' active skills. In a boss wave a random ball shows, changing
    /// colour each second, until the player takes it or it fades.
    /// </summary>
    public class PveBattle : BattleBase
    {
        /// <summary>
        /// OnPreTick compares TimeInWave to this with ==, so the draw fires only on a tick where
        /// the time in wave lands on exactly 3000.
        /// </summary>
        public const int WaveStartDelay = 3000;
        public const int RandomBallLifeTime = 6000;
        /// <summary>
        /// Colours change at ball times 1000 to 5000; at 6000 the ball disappears instead.
        /// </summary>
        public const int RandomBallColorTime = 1000;
        /// <summary>
        /// Checked only when the random ball is taken; draws and kills add balls without this
        /// check.
        /// </summary>
        public const int SkillBallCapacity = 10;

        protected readonly IPveBattleListener pveListener;
        private readonly PlayerBattleTeamInfo mTeam;
        private readonly ConfPveLevelInfo mConfLevel;
        private readonly int mMonsterLevel;
        /// <summary>
        /// -1 means no wave has started yet, which makes the first OnPreTick start wave 0.
        /// </summary>
        private int mWaveStartTime = -1;
        /// <summary>
        /// Counts monsters across all waves, including ones skipped for having no HP, so it matches
        /// the guild server's monster indexes.
        /// </summary>
        private int mMonsterIndex;
        /// <summary>
        /// -1 while no random ball shows; otherwise ms since it appeared.
        /// </summary>
        private int mRandomBallTime = -1;
        private ProfessionType mRandomBallColor;

        public List<ConfBattleWaveInfo> ConfWaveList { get; private set; }
        public int WaveCount { get { return ConfWaveList.Count; } }
        public int CurrWaveIndex { get; private set; }
        public List<ProfessionType> PlayerTeamSkillBalls { get; private set; }

        public PveBattle(ulong userDataId, int tickTime, int seed, int monsterLevel, PveBattleSimCtx simCtx, IPveBattleListener listener, int pveLevelId, PlayerBattleTeamInfo team)
            : base(tickTime, seed, simCtx, listener)
        {
            pveListener = listener;
            mTeam = team;
            mMonsterLevel = monsterLevel;
            mConfLevel = LogicDataHelper.ConfigDataLoader.GetPveLevelInfo(pveLevelId);
            ConfWaveList = LogicDataHelper.ConfigDataLoader.GetBattleInfo(mConfLevel.BattleId).WaveIdList.ConvertAll(id => Loader.GetBattleWaveInfo(id));
            // Starts at -1 so the first increment in OnPreTick gives wave 0.
            CurrWaveIndex = -1;
            PlayerTeamSkillBalls = new List<ProfessionType>();
        }

        protected int TimeInWave
        {
            get { return mWaveStartTime < 0 ? 0 : CurrTime - mWaveStartTime; }
        }

        internal override bool HasSkillBalls(FightActor actor)
        {
            // Counts only balls of the actor's own profession; e.g. a cost-2 skill needs two
            // matching balls. Team 1 never has enough.
            return actor.TeamId == 0 && PlayerTeamSkillBalls.FindAll(b => b == actor.ProfessionType).Count >= actor.ActiveSkill.ConfActiveSkillInfo.Cost;
        }

        protected override void OnStart()
        {
            // Only team 0 is set up here; monsters come in wave by wave from EndWaveStartDelay.
            InitTeam(0, mTeam, c => false);
        }

        protected override void OnPreTick()
        {
            // The clock advances only while a ball shows (>= 0 is tested before the add); with
            // tickTime 100 it reaches 6000 after 60 ticks.
            if (mRandomBallTime >= 0 && (mRandomBallTime += tickTime) >= RandomBallLifeTime)
            {
                mRandomBallTime = -1;
                pveListener.OnRandomBallDisappear();
            }
            else if (mRandomBallTime > 0 && mRandomBallTime % RandomBallColorTime == 0)
            {
                ChangeRandomBallColor();
            }
            if (mWaveStartTime >= 0 && TimeInWave == WaveStartDelay)
            {
                EndWaveStartDelay();
            }
            else if (mWaveStartTime < 0 || TimeInWave > WaveStartDelay && GetTeamActorList(1).Count == 0 && CurrWaveIndex + 1 < WaveCount)
            {
                if (CurrWaveIndex >= 0)
                {
                    // Wave 0 has no previous wave to end.
                    pveListener.OnPveWaveEnd(CurrWaveIndex);
                }
                CurrWaveIndex++;
                mWaveStartTime = CurrTime;
                pveListener.OnPveWaveStart(CurrWaveIndex, ConfWaveList[CurrWaveIndex]);
            }
        }

        protected override bool MoreActorsToCome(int team)
        {
            // Team 1 still expects actors while later waves remain or the current wave's monsters
            // have not come in yet; team 0 never does.
            return team == 1 && (CurrWaveIndex + 1 < WaveCount || TimeInWave <= WaveStartDelay);
        }

        protected override bool AcceptInput(PlayerInputCmd cmd)
        {
            // START_GAME counts only during the start pause and SKILLBALL_BOSS_MOVE only while the
            // random ball shows; the base decides other commands.
            return cmd.CmdType == PlayerInputCmdType.START_GAME ? TimeInWave < WaveStartDelay
                : cmd.CmdType == PlayerInputCmdType.SKILLBALL_BOSS_MOVE ? mRandomBallTime >= 0 : base.AcceptInput(cmd);
        }

        protected override void ApplyInput(PlayerInputCmd cmd)
        {
            if (cmd.CmdType == PlayerInputCmdType.START_GAME && TimeInWave < WaveStartDelay)
            {
                // Skips the rest of the pause by making TimeInWave read exactly WaveStartDelay,
                // the value OnPreTick waits for; e.g. at CurrTime 1200 the start becomes -1800.
                mWaveStartTime = CurrTime - WaveStartDelay;
            }
            if (cmd.CmdType == PlayerInputCmdType.SKILLBALL_BOSS_MOVE && mRandomBallTime >= 0)
            {
                mRandomBallTime = -1;
                // When full, the ball is used up and lost but still reported, with full set.
                bool full = PlayerTeamSkillBalls.Count >= SkillBallCapacity;
                if (!full)
                {
                    PlayerTeamSkillBalls.Add(mRandomBallColor);
                }
                pveListener.OnRandomBallEnd(mRandomBallColor, full);
            }
            // Every command, these two included, is passed to the base as well.
            base.ApplyInput(cmd);
        }

        protected override void PayForSkill(FightActor actor)
        {
            int cost = actor.ActiveSkill.ConfActiveSkillInfo.Cost;
            for (int i = 0; i < cost; i++)
            {
                // Each pass removes one matching ball; when fewer are held, the extra passes
                // remove nothing.
                PlayerTeamSkillBalls.Remove(actor.ProfessionType);
            }
            pveListener.OnPveDecreaseTeamSkillBall(actor.ProfessionType, cost);
        }

        protected override void OnActorDead(FightActor dead, FightActor killer)
        {
            MonsterFightActor monster = dead as MonsterFightActor;
            // Goes on only for a monster's death that leaves team 1's list empty, i.e. the end of
            // the wave.
            if (monster == null || GetTeamActorList(1).Count > 0)
            {
                return;
            }
            bool isBoss = ConfWaveList[CurrWaveIndex].IsBossWave == 1;
            if ((isBoss ? mConfLevel.BossItemDropList.Count : mConfLevel.ItemDropList.Count) > 0)
            {
                pveListener.OnWaveEndDropItem(monster, isBoss);
            }
        }

        protected override bool TakeSkillBallOnKill(FightActor killer)
        {
            // Returns whether a ball was added; only the player's team gets one, of the killer's
            // profession.
            if (killer.TeamId != 0)
            {
                return false;
            }
            PlayerTeamSkillBalls.Add(killer.ProfessionType);
            return true;
        }

        private void ChangeRandomBallColor()
        {
            List<FightActor> team = GetTeamActorList(0);
            // With an empty team the colour and the viewer are left unchanged.
            if (team.Count > 0)
            {
                // Weighted by actors, not professions: 3 warriors and 1 mage give warrior a 3 in 4
                // chance. It draws from the seeded random, so call order shapes the rest of the
                // battle.
                mRandomBallColor = team[random.Next(team.Count)].ProfessionType;
                pveListener.OnRandomBallChangeColor(mRandomBallColor);
            }
        }

        /// <summary>
        /// The monster's HP at the start of the fight; the guild fight resumes it from the server.
        /// </summary>
        protected virtual int GetMonsterStartHP(int monsterIndex, int hpMax)
        {
            return hpMax;
        }

        /// <summary>
        /// Draws the wave's skill balls (SkillBallChanceList: percent chance of 1, 2, 3 balls), each
        /// of a profession on the player's team, then brings the wave's monsters in.
        /// </summary>
        private void EndWaveStartDelay()
        {
            ConfBattleWaveInfo wave = ConfWaveList[CurrWaveIndex];
            // e.g. chances [50, 30, 20] and roll 65: sum 50 misses, 80 hits, so count = 2. A roll
            // past the list's total keeps count = 1.
            int roll = random.Next(100), count = 1;
            for (int i = 0, sum = 0; i < wave.SkillBallChanceList.Count; i++)
            {
                sum += wave.SkillBallChanceList[i];
                if (roll < sum)
                {
                    count = i + 1;
                    break;
                }
            }
            List<FightActor> team = GetTeamActorList(0);
            List<ProfessionType> balls = new List<ProfessionType>();
            for (int i = 0; i < count && team.Count > 0; i++)
            {
                balls.Add(team[random.Next(team.Count)].ProfessionType);
            }
            PlayerTeamSkillBalls.AddRange(balls);
            pveListener.OnPveWaveStartDelayEnd(balls, balls.Count);
            if (wave.IsBossWave == 1)
            {
                // At 0 the colour branch in OnPreTick (needing > 0) skips it, so the first colour
                // is set here.
                mRandomBallTime = 0;
                pveListener.OnRandomBallStart();
                ChangeRandomBallColor();
            }

            // Monsters take columns 2, 1, 0, then 2 again, so a fourth monster shares the first
            // one's column.
            int column = 2;
            foreach (int waveMonsterId in wave.WaveMonsterIdList)
            {
                ConfBattleWaveMonsterInfo waveMonster = Loader.GetBattleWaveMonsterInfo(waveMonsterId);
                ConfMonsterInfo conf = Loader.GetMonsterInfo(waveMonster.MonsterId);
                ConfPropertiesGrowsTemplate grows = LogicDataHelper.ConfigDataLoader.GetPropertiesGrowsTemplate(conf.PropertiesGrowsTemplateId);
                // Level 1 gets the base stats; e.g. HP 1000, growth 50, level 5 gives 1000 + 50 *
                // 4 = 1200.
                int level = mMonsterLevel - 1;
                MonsterFightActor monster = new MonsterFightActor
                {
                    ConfMonsterInfo = conf,
                    HPMax = conf.InitPropertiesHP + (grows == null ? 0 : grows.PropertiesHPGrows * level),
                    Attack = conf.InitPropertiesAttack + (grows == null ? 0 : grows.PropertiesAttackGrows * level),
                };
                InitActor(monster, 1, conf.ProfessionType, new Vector2D(column, waveMonster.StartLine));
                column = column == 0 ? 2 : column - 1;
                // The index moves on even for monsters that do not enter, keeping later monsters'
                // indexes fixed.
                monster.CurrHP = GetMonsterStartHP(mMonsterIndex++, monster.HPMax);
                // A monster at 0 HP does not enter, so a resumed guild fight meets only the
                // survivors.
                if (monster.CurrHP > 0)
                {
                    pveListener.OnPveMonsterPreEnterBattle(waveMonster.StartLine);
                    EnterActor(monster, true);
                }
            }
        }
    }

    /// <summary>
    /// A guild boss fight: monsters keep the HP earlier challengers left, and the fight is lost
    /// when the guild battle time runs out.
    /// </summary>
    public class GuildPveBattle : PveBattle
    {
        private readonly GuildPveBattleSimCtx mGuildCtx;

        public GuildPveBattle(ulong userDataId, int tickTime, int seed, int monsterLevel, GuildPveBattleSimCtx simCtx, IPveBattleListener listener, int pveLevelId, PlayerBattleTeamInfo team)
            : base(userDataId, tickTime, seed, monsterLevel, simCtx, listener, pveLevelId, team)
        {
            mGuildCtx = simCtx;
            // The setting is in seconds; the battle keeps ms.
            timeLimit = LogicDataHelper.ConfigDataLoader.GetConfigableConst(ConfigableConstId.GUILD_BATTLE_SECONDS).Value * 1000;
        }

        protected override int GetMonsterStartHP(int monsterIndex, int hpMax)
        {
            int left;
            // A missing index gives full HP, and a stored value above HPMax is capped; with
            // "0:1500;2:0", monster 0 has at most 1500, monster 1 is full and monster 2 stays out.
            return mGuildCtx.MonsterHPLeft.TryGetValue(monsterIndex, out left) ? System.Math.Min(left, hpMax) : hpMax;
        }
    }

    /// <summary>
    /// A tutorial fight: at each script item's moment the battle waits, showing a dialog or asking
    /// for one input, and accepts only that input until the guide ends.
    /// </summary>
    public class UserGuidePveBattle : PveBattle
    {
        private readonly IUserGuidePveBattleListener mGuideListener;
        private readonly List<UserGuidePveBattleScriptItem> mScript;
        private UserGuidePveBattleScriptItem mWaiting;

        public UserGuidePveBattle(ulong userDataId, int tickTime, int seed, int monsterLevel, PveBattleSimCtx simCtx, IUserGuidePveBattleListener listener, int pveLevelId, PlayerBattleTeamInfo team, bool autoFight, int startWaveIndex, List<UserGuidePveBattleScriptItem> script)
            : base(userDataId, tickTime, seed, monsterLevel, simCtx, listener, pveLevelId, team)
        {
            mGuideListener = listener;
            // A copy, so removing items below leaves the caller's list as it was.
            mScript = new List<UserGuidePveBattleScriptItem>(script);
            this.autoFight[0] = autoFight;
            // Only the head of the script is ever tested, so items must be in wave and time order;
            // items for waves before the start wave are dropped.
            mScript.RemoveAll(s => s.waveIndex < startWaveIndex);
        }

        public void OnUserGuideEnd()
        {
            // Clearing the wait lets the next script item fire and other inputs through again.
            mWaiting = null;
        }

        protected override void OnPreTick()
        {
            base.OnPreTick();
            // base.OnPreTick runs first so the wave index is current; one item at a time fires,
            // once its wave is on and its time in wave is reached.
            if (mWaiting != null || mScript.Count == 0 || mScript[0].waveIndex != CurrWaveIndex || TimeInWave < mScript[0].timeInWave)
            {
                return;
            }
            mWaiting = mScript[0];
            mScript.RemoveAt(0);
            if (mWaiting.type == UserGuidePveBattleScriptItem.Type.XIAOMAN)
            {
                mGuideListener.OnUserGuidePveBattleStartXiaoman(mWaiting);
                return;
            }
            // Team 0 holds card actors; this finds the card the item names, or null.
            FightActor card = GetTeamActorList(0).Find(a => ((CardFightActor)a).CardInfo.CardId == mWaiting.pveUserGuideCardId);
            if (mWaiting.type == UserGuidePveBattleScriptItem.Type.USERGUIDE_SKILL && card != null && card.ActiveSkill != null)
            {
                // A blow under way would keep the asked skill from being cast while the battle waits.
                if (card.Process != null)
                {
                    listener.OnFightActorProcessCancel(card, card.Process);
                    card.Process = null;
                }
                // All balls are replaced by exactly the skill's cost in the card's profession, so
                // HasSkillBalls holds for that card and the asked skill can be paid for.
                PlayerTeamSkillBalls.Clear();
                for (int i = 0; i < card.ActiveSkill.ConfActiveSkillInfo.Cost; i++)
                {
                    PlayerTeamSkillBalls.Add(card.ProfessionType);
                }
                mGuideListener.OnUserGuidePveBattleResetSkillBall(PlayerTeamSkillBalls);
            }
            mGuideListener.OnUserGuidePveBattleUserGuideStart(mWaiting);
        }

        protected override bool AcceptInput(PlayerInputCmd cmd)
        {
            // While waiting, only the item's input type gets through; an item with no input blocks
            // every command until OnUserGuideEnd.
            if (mWaiting != null && (mWaiting.pveUserGuideInput == null || mWaiting.pveUserGuideInput.CmdType != cmd.CmdType))
            {
                return false;
            }
            return base.AcceptInput(cmd);
        }
    }
}
