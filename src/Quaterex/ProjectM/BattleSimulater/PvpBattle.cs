/*
 * Runs an automatic two-team fight in which kills fill per-team pools of skill balls, and those
 * pools both gate and pay for active skills; a scripted variant holds chosen cards back and
 * releases them on a timeline. OnActorDead adds a ball to a pool, HasSkillBalls checks a skill's
 * cost against that pool, and PayForSkill drains it, with each change reported to the listener. In
 * the scripted variant, IsHeldBack runs during OnStart and records which cards are withheld, and
 * OnPreTick later spawns those cards as their script items fall due.
 */
using System.Collections.Generic;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.BattleSimulater.FightActorNs;

namespace Quaterex.ProjectM.BattleSimulater
{
    /// <summary>
    /// Two players' teams fighting on their own. A kill gives the killer's team a skill ball of
    /// the killer's profession; a team's cards cast their active skill when their balls allow.
    /// </summary>
    public class PvpBattle : BattleBase
    {
        protected readonly IPvpBattleListener pvpListener;
        protected readonly PlayerBattleTeamInfo[] teams;
        /// <summary>
        /// One pool per team, indexed by team id 0 or 1. A pool holds one entry per ball, so three
        /// balls of one profession are three equal entries.
        /// </summary>
        private readonly List<ProfessionType>[] mSkillBalls = { new List<ProfessionType>(), new List<ProfessionType>() };

        public PvpBattle(int tickTime, int seed, PvpBattleSimCtx simCtx, IPvpBattleListener listener, PlayerBattleTeamInfo team0, PlayerBattleTeamInfo team1)
            : base(tickTime, seed, simCtx, listener)
        {
            pvpListener = listener;
            teams = new[] { team0, team1 };
            // Only team 0's flag is set here; team 1's flag keeps whatever BattleBase gives it.
            autoFight[0] = true;
        }

        internal override bool HasSkillBalls(FightActor actor)
        {
            // Counts the team's balls that match the actor's profession. For example, with balls
            // A, A and B, an A card whose Cost is 2 passes and one whose Cost is 3 fails.
            return mSkillBalls[actor.TeamId].FindAll(b => b == actor.ProfessionType).Count >= actor.ActiveSkill.ConfActiveSkillInfo.Cost;
        }

        protected override void OnStart()
        {
            pvpListener.OnPvpFightStart();
            InitTeam(0, teams[0], c => IsHeldBack(0, c));
            InitTeam(1, teams[1], c => IsHeldBack(1, c));
        }

        protected virtual bool IsHeldBack(int team, CardInfo card)
        {
            return false;
        }

        protected override void PayForSkill(FightActor actor)
        {
            int cost = actor.ActiveSkill.ConfActiveSkillInfo.Cost;
            // Each Remove takes out one matching ball. If fewer than cost remain, the extra calls
            // remove nothing, yet the listener is still told the full cost.
            for (int i = 0; i < cost; i++)
            {
                mSkillBalls[actor.TeamId].Remove(actor.ProfessionType);
            }
            pvpListener.OnPvpDecreaseSkillBall(actor, cost);
        }

        protected override void OnActorDead(FightActor dead, FightActor killer)
        {
            // Only the killer counts: its team gains one ball of the killer's own profession,
            // whatever the dead actor's team or profession.
            mSkillBalls[killer.TeamId].Add(killer.ProfessionType);
            pvpListener.OnPvpFightActorTakeSkillBall(true, killer);
        }
    }

    /// <summary>
    /// The scripted first-run fight: cards named by a spawn item wait off the field until its
    /// time, and the script also starts stories and the closing fade.
    /// </summary>
    public class DemoPvpBattle : PvpBattle
    {
        private readonly IDemoPvpBattleListener mDemoListener;
        private readonly List<DemoPvpBattleScriptItem> mScript;
        private readonly List<CardInfo> mHeldBack = new List<CardInfo>();

        public DemoPvpBattle(int tickTime, int seed, PvpBattleSimCtx simCtx, IDemoPvpBattleListener listener, PlayerBattleTeamInfo team0, PlayerBattleTeamInfo team1, List<DemoPvpBattleScriptItem> script)
            : base(tickTime, seed, simCtx, listener, team0, team1)
        {
            mDemoListener = listener;
            // The list is copied so that OnPreTick can remove items without changing the caller's
            // list.
            mScript = new List<DemoPvpBattleScriptItem>(script);
        }

        protected override bool IsHeldBack(int team, CardInfo card)
        {
            // A card is withheld when a spawn item names its team and card id, unless a card with
            // that id from this team is already withheld. So of two copies of one card, only the
            // first waits for the script.
            bool spawnedLater = mScript.Exists(s => s.type == DemoPvpBattleScriptItem.Type.spawnFightActor && s.team == team && s.cardId == card.CardId)
                && !mHeldBack.Exists(c => c.CardId == card.CardId && teams[team].CardInfoList.Contains(c));
            if (spawnedLater)
            {
                mHeldBack.Add(card);
            }
            return spawnedLater;
        }

        protected override void OnPreTick()
        {
            // Only the front item is checked, so the script must be sorted by time. Several items
            // due in one tick all run, and none run once the battle has ended.
            while (mScript.Count > 0 && mScript[0].time <= CurrTime && !IsBattleEnd)
            {
                DemoPvpBattleScriptItem item = mScript[0];
                mScript.RemoveAt(0);
                switch (item.type)
                {
                    case DemoPvpBattleScriptItem.Type.startStroyboard:
                        mDemoListener.OnDemoPvpBattleStartStroyBoard(item.stroyBoardId);
                        break;
                    case DemoPvpBattleScriptItem.Type.fadeout:
                        mDemoListener.OnDemoPvpBattleFadeout();
                        break;
                    case DemoPvpBattleScriptItem.Type.spawnFightActor:
                        // If no withheld card matches, the spawn item is dropped without effect.
                        CardInfo card = mHeldBack.Find(c => c.CardId == item.cardId && teams[item.team].CardInfoList.Contains(c));
                        if (card != null)
                        {
                            mHeldBack.Remove(card);
                            int slot = teams[item.team].CardInfoList.IndexOf(card);
                            // The card's slot in the team list picks its start grid; a slot past
                            // the end of ActorInitGridIndex falls back to grid (0, 1).
                            Vector2D grid = slot < teams[item.team].ActorInitGridIndex.Count ? teams[item.team].ActorInitGridIndex[slot] : new Vector2D(0, 1);
                            EnterActor(CreateCardActor(item.team, card, BattleFieldDefine.TeamGridToFieldGrid(item.team, grid)), true);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// The demo ends with its fade, never by a team falling.
        /// </summary>
        protected override bool MoreActorsToCome(int team)
        {
            return true;
        }
    }
}
