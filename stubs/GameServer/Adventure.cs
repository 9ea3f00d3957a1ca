// Stand-in for the game server: the adventure, a walk along a way of levels (AdventrueLevelInfo). The kept
// AdventrueInfoAck is the adventure's state: from a stand point the player picks one of three roads, meets its
// event (a fight, a chest, an encounter), takes its reward and moves one level on, where honour buys bufs.
using System.Collections.Generic;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Protocol;

namespace GameServerStub
{
    public partial class GameServer
    {
        /// <summary>The events of the roads, taken three at a time from the level reached.</summary>
        private static readonly AdventrueEventType[] AdventureRoadEvents =
        {
            AdventrueEventType.Battle, AdventrueEventType.Treasure1, AdventrueEventType.Normal,
            AdventrueEventType.Battle, AdventrueEventType.Treasure2, AdventrueEventType.Specific,
        };

        private const int AdventureRebornCount = 1;
        private const int AdventureFightHonour = 5;

        private AdventrueInfoAck Adventure
        {
            get { return _state.Get<AdventrueInfoAck>(); }
        }

        private void NewAdventureRoads(AdventrueInfoAck a)
        {
            a.RoadTypeList.Clear();
            a.EventTypeList.Clear();
            for (int i = 0; i < 3; i++)
            {
                a.RoadTypeList.Add(i);
                a.EventTypeList.Add((int)AdventureRoadEvents[(a.CurrentLevel + i) % AdventureRoadEvents.Length]);
            }
            a.State = (int)AdventrueState.StandPoint;
        }

        /// <summary>
        /// The roads from here: at the start, or after a lost fight for a rebirth; a lost fight with
        /// no rebirth left ends the adventure. -1 elsewhere.
        /// </summary>
        private IEnumerable<object> Answer(AdventureRoadListReq req)
        {
            AdventrueInfoAck a = Adventure;
            var state = (AdventrueState)a.State;
            if (state == AdventrueState.FightPointFailRes && a.RebornCountLeftNum == 0)
            {
                a.State = (int)AdventrueState.OtherPoint;
                a.RoadTypeList.Clear();
                a.EventTypeList.Clear();
            }
            else if (state == AdventrueState.FightPointFailRes)
            {
                a.RebornCountLeftNum--;
                NewAdventureRoads(a);
            }
            else if (state == AdventrueState.Start || state == AdventrueState.AdvInit)
            {
                NewAdventureRoads(a);
            }
            else
            {
                yield return new AdventureRoadListAck { Result = -1 };
                yield break;
            }
            var ack = new AdventureRoadListAck { RebornCountLeftNum = a.RebornCountLeftNum, State = a.State };
            ack.EventTypeList.AddRange(a.EventTypeList);
            ack.RoadTypeList.AddRange(a.RoadTypeList);
            yield return ack;
        }

        /// <summary>
        /// Takes a road: a fight waits on the next level's battle; any other event is met at once and
        /// waits for its reward. Anything but a road of the stand point changes nothing.
        /// </summary>
        private IEnumerable<object> Answer(AdventureRoadChoooseReq req)
        {
            AdventrueInfoAck a = Adventure;
            if (a.State == (int)AdventrueState.StandPoint && req.RoadIndex >= 0 && req.RoadIndex < a.EventTypeList.Count)
            {
                a.CurrentEvent = a.EventTypeList[req.RoadIndex];
                a.FightStar = 0;
                a.FightHonour = 0;
                if (a.CurrentEvent == (int)AdventrueEventType.Battle)
                {
                    ConfAdventrueLevelInfo level = Data.GetAdventrueLevelInfo(a.CurrentLevel + 1);
                    a.PveLevelId = level.PveLevelId;
                    a.PveMonsterLevel = level.MonsterLevel;
                    a.PveDifficulty = 1 + a.CurrentLevel / 4;
                    a.State = (int)AdventrueState.FightPoint;
                }
                else
                {
                    a.RewardHonour = Data.GetAdventrueEventInfo(a.CurrentEvent).RewardHonour;
                    a.State = (int)AdventrueState.FightPointWinRes;
                }
            }
            var ack = new AdventureRoadChoooseAck
            {
                CurrentEvent = a.CurrentEvent,
                State = a.State,
                NeedFight = a.State == (int)AdventrueState.FightPoint,
                PveLevelId = a.PveLevelId,
                PveMonsterLevel = a.PveMonsterLevel,
                PveDifficulty = a.PveDifficulty,
            };
            ack.PveExtraBuf.AddRange(a.PveExtraBuf);
            yield return ack;
            if (a.State == (int)AdventrueState.FightPointWinRes)
            {
                // The choose ack carries no honour: the adventure's info tells the screen what the road gave.
                yield return a;
            }
        }

        /// <summary>
        /// The fight of the way: won, it earns three stars of honour, the event's honour and the
        /// level's drops; lost, nothing. A result for another fight changes nothing.
        /// </summary>
        private IEnumerable<object> Answer(AdventurePVEFightResultVerifyReq req)
        {
            AdventrueInfoAck a = Adventure;
            var ack = new AdventurePVEFightResultVerifyAck { DropInfo = new ProPveFightDropInfo() };
            var replies = new List<object> { ack };
            if (a.State == (int)AdventrueState.FightPoint && req.PveLevelId == a.PveLevelId && req.SimCtx != null)
            {
                bool won = req.SimCtx.Result == ProSimBattleResultType.Team0Win;
                a.State = (int)(won ? AdventrueState.FightPointWinRes : AdventrueState.FightPointFailRes);
                a.FightStar = won ? 3 : 0;
                a.FightHonour = won ? AdventureFightHonour : 0;
                a.RewardHonour = won ? Data.GetAdventrueEventInfo(a.CurrentEvent).RewardHonour : 0;
                if (won)
                {
                    ack.DropInfo.ItemDrop.AddRange(PveLevelDrops(a.PveLevelId));
                    replies.AddRange(Give(ack.DropInfo.ItemDrop));
                }
            }
            ack.CurrentEvent = a.CurrentEvent;
            ack.State = a.State;
            ack.StarNum = a.FightStar;
            ack.FightHonour = a.FightHonour;
            ack.RewardHonour = a.RewardHonour;
            return replies;
        }

        /// <summary>
        /// The reward of an event met: its honour and its box, and one level on; there the honour
        /// may buy bufs, or at the way's end the adventure is done. Elsewhere nothing changes.
        /// </summary>
        private IEnumerable<object> Answer(AdventureGetRewardReq req)
        {
            AdventrueInfoAck a = Adventure;
            var replies = new List<object>();
            if (a.State == (int)AdventrueState.FightPointWinRes)
            {
                a.Honour += a.FightHonour * a.FightStar + a.RewardHonour;
                a.CurrentLevel++;
                a.FightHonour = a.RewardHonour = a.FightStar = 0;
                a.RewardItemList.Clear();
                ConfStaticBox box = Data.GetStaticBoxInfo(Data.GetAdventrueEventInfo(a.CurrentEvent).BoxId);
                if (box != null)
                {
                    a.RewardItemList.AddRange(box.Content.ConvertAll(c => new ProDropItemInfo { Type = (int)c.Type, Id = c.Id, Num = c.Num }));
                }
                replies.AddRange(Give(a.RewardItemList));
                a.HonourExchangeBufList.Clear();
                for (int id = 1; a.HonourExchangeBufList.Count < 3 && Data.GetAdventrueHonourBufInfo(id) != null; id++)
                {
                    a.HonourExchangeBufList.Add(id);
                }
                a.State = (int)(Data.GetAdventrueLevelInfo(a.CurrentLevel + 1) == null ? AdventrueState.OtherRes : AdventrueState.TreasurePoint);
            }
            var ack = new AdventureGetRewardAck { CurrentEvent = a.CurrentEvent, CurrentLevel = a.CurrentLevel, Honour = a.Honour, RewardBufId = a.RewardBufId, State = a.State };
            ack.HonourExchangeBufList.AddRange(a.HonourExchangeBufList);
            ack.RewardItemList.AddRange(a.RewardItemList);
            replies.Insert(0, ack);
            return replies;
        }

        /// <summary>
        /// At a reached point: buys the buf at index with honour (int.MaxValue buys none), then
        /// shows the next roads; -1 when not at a point, for no such buf or too little honour.
        /// </summary>
        private IEnumerable<object> Answer(AdventureHonourExchangeReq req)
        {
            AdventrueInfoAck a = Adventure;
            if (a.State != (int)AdventrueState.TreasurePoint)
            {
                yield return new AdventureHonourExchangeAck { Result = -1 };
                yield break;
            }
            if (req.Index != int.MaxValue)
            {
                ConfAdventrueHonourBufInfo buf = req.Index >= 0 && req.Index < a.HonourExchangeBufList.Count ? Data.GetAdventrueHonourBufInfo(a.HonourExchangeBufList[req.Index]) : null;
                if (buf == null || a.Honour < buf.NeedHonour)
                {
                    yield return new AdventureHonourExchangeAck { Result = -1 };
                    yield break;
                }
                a.Honour -= buf.NeedHonour;
                a.HonourBufList.Add(buf.PrimaryKey);
            }
            a.HonourExchangeBufList.Clear();
            NewAdventureRoads(a);
            var ack = new AdventureHonourExchangeAck { Honour = a.Honour, State = a.State };
            ack.HonourBufList.AddRange(a.HonourBufList);
            ack.EventTypeList.AddRange(a.EventTypeList);
            ack.RoadTypeList.AddRange(a.RoadTypeList);
            yield return ack;
        }

        /// <summary>Starts an ended adventure anew for one of its refreshes; -1 otherwise.</summary>
        private IEnumerable<object> Answer(AdventureRefreshReq req)
        {
            AdventrueInfoAck a = Adventure;
            if (a.RefreshCountLeftNum <= 0 || (a.State != (int)AdventrueState.OtherPoint && a.State != (int)AdventrueState.OtherRes))
            {
                yield return new AdventureRefreshAck { Result = -1, RefreshCountLeftNum = a.RefreshCountLeftNum };
                yield break;
            }
            var fresh = new AdventrueInfoAck
            {
                State = (int)AdventrueState.Start,
                CurrentEvent = (int)AdventrueEventType.AdvInit,
                RefreshCountLeftNum = a.RefreshCountLeftNum - 1,
                RebornCountLeftNum = AdventureRebornCount,
            };
            CopyFields(fresh, a);
            a.RoadTypeList.Clear();
            a.EventTypeList.Clear();
            a.HonourBufList.Clear();
            a.HonourExchangeBufList.Clear();
            a.PveExtraBuf.Clear();
            a.RewardItemList.Clear();
            yield return new AdventureRefreshAck { RefreshCountLeftNum = a.RefreshCountLeftNum };
        }

        /// <summary>The box of a reached special point, once; -1 otherwise.</summary>
        private IEnumerable<object> Answer(AdventureBonusBoxReq req)
        {
            AdventrueInfoAck a = Adventure;
            ConfAdventrueLevelInfo level = Data.GetAdventrueLevelInfo(req.LevelId);
            long bit = 1L << req.LevelId;
            if (level == null || level.Content.Count == 0 || req.LevelId > a.CurrentLevel || (a.BonusTaken & bit) != 0)
            {
                yield return new AdventureBonusBoxAck { Result = -1, BonusTaken = a.BonusTaken };
                yield break;
            }
            a.BonusTaken |= bit;
            yield return new AdventureBonusBoxAck { BonusTaken = a.BonusTaken };
            var drops = new List<ProDropItemInfo>();
            foreach (int boxId in level.Content)
            {
                ConfStaticBox box = Data.GetStaticBoxInfo(boxId);
                if (box != null)
                {
                    drops.AddRange(box.Content.ConvertAll(c => new ProDropItemInfo { Type = (int)c.Type, Id = c.Id, Num = c.Num }));
                }
            }
            foreach (object reply in Give(drops))
            {
                yield return reply;
            }
        }
    }
}
