// Stand-in for the game server: the events of the events list. The active instances (ActiveInstanceInfoAck)
// and the JuXianZhuang activities (JuxianzhuangActiveInfoAck): fights, sweeps of won levels and refreshes.
// The energy gauge (YungongJuqiInfoAck): each action fills the zhenqi slot, a full slot pays out.
// The express (SFExpressInfoAck, the offered SFExpressTaskListAck): heroes sent on a task come back with its box.
// The rob (KongfuFragmentListAck, the robbers in KongfuRobPlayerListAck): a fight the server plays out may win a piece.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Quaterex.ProjectM.BattleSimulater;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Protocol;

namespace GameServerStub
{
    public partial class GameServer
    {
        /// <summary>The event levels the player has won, which may be swept.</summary>
        private readonly HashSet<int> _eventLevelsWon = new HashSet<int>();

        private static List<ProDropItemInfo> BoxDrops(int boxId)
        {
            ConfStaticBox box = Data.GetStaticBoxInfo(boxId);
            return box == null ? new List<ProDropItemInfo>() : box.Content.ConvertAll(c => new ProDropItemInfo { Type = (int)c.Type, Id = c.Id, Num = c.Num });
        }

        /// <summary>
        /// The kept open active instance with challenges left whose levels hold levelId at a player
        /// level reached; its box, or null.
        /// </summary>
        private ProActiveInstanceInfo ActiveLevel(int instanceId, int levelId, out int boxId)
        {
            ProActiveInstanceInfo info = _state.Get<ActiveInstanceInfoAck>().InstanceInfo.Find(i => i.ActiveInstanceId == instanceId);
            ConfActiveInstanceInfo conf = Data.GetActiveInstanceInfo(instanceId);
            int index = conf == null ? -1 : conf.LevelList.IndexOf(levelId);
            boxId = index < 0 ? 0 : conf.BoxIdList[index];
            return info == null || !info.IsOpen || index < 0 || conf.NeedLevelList[index] > Info.Level || info.ChallengeCountLeft <= 0 ? null : info;
        }

        /// <summary>A won fight takes a challenge and gives the level's box; a lost one costs nothing.</summary>
        private IEnumerable<object> Answer(PVEActiveFightResultVerifyReq req)
        {
            int boxId;
            ProActiveInstanceInfo info = ActiveLevel(req.PveInstanceId, req.PveLevelId, out boxId);
            var ack = new PVEActiveFightResultVerifyAck { PveInstanceId = req.PveInstanceId, DropInfo = new ProPveFightDropInfo() };
            var replies = new List<object> { ack };
            if (info != null && req.SimCtx != null && req.SimCtx.Result == ProSimBattleResultType.Team0Win)
            {
                info.ChallengeCountLeft--;
                _eventLevelsWon.Add(req.PveLevelId);
                ack.DropInfo.ItemDrop.AddRange(BoxDrops(boxId));
                replies.AddRange(Give(ack.DropInfo.ItemDrop));
            }
            ProActiveInstanceInfo kept = _state.Get<ActiveInstanceInfoAck>().InstanceInfo.Find(i => i.ActiveInstanceId == req.PveInstanceId);
            ack.ChallengeCountLeft = kept == null ? 0 : kept.ChallengeCountLeft;
            return replies;
        }

        /// <summary>A won level swept for a challenge gives its box; -1 otherwise.</summary>
        private IEnumerable<object> Answer(ActiveInstanceSweepReq req)
        {
            int boxId;
            ProActiveInstanceInfo info = ActiveLevel(req.PveInstanceId, req.PveLevelId, out boxId);
            if (info == null || !_eventLevelsWon.Contains(req.PveLevelId))
            {
                return new object[] { new ActiveInstanceSweepAck { Result = -1 } };
            }
            info.ChallengeCountLeft--;
            var replies = new List<object> { new ActiveInstanceSweepAck { ChallengeNumLeft = info.ChallengeCountLeft } };
            replies.AddRange(Give(BoxDrops(boxId)));
            return replies;
        }

        /// <summary>The daily (instance 1) or timed (instance 2) JuXianZhuang activity, when it runs now.</summary>
        private ProJuxianzhuangActiveInfo JuxianzhuangActive(bool isDefault)
        {
            JuxianzhuangActiveInfoAck kept = _state.Get<JuxianzhuangActiveInfoAck>();
            ProJuxianzhuangActiveInfo active = isDefault ? kept.DefaultActive : kept.DynamicActive;
            long now = DateTime.Now.Ticks;
            return active != null && active.ActiveStartTime <= now && now <= active.ActiveEndTime ? active : null;
        }

        /// <summary>The running activity with challenges left whose levels hold levelId at a level reached, or null.</summary>
        private ProJuxianzhuangActiveInfo JuxianzhuangLevel(bool isDefault, int instanceId, int levelId, out int boxId)
        {
            ProJuxianzhuangActiveInfo active = JuxianzhuangActive(isDefault);
            ConfJuxianzhuangInstanceInfo conf = instanceId == (isDefault ? 1 : 2) ? Data.GetJuxianzhuangInstanceInfo(instanceId) : null;
            int index = conf == null ? -1 : conf.LevelList.IndexOf(levelId);
            boxId = index < 0 ? 0 : conf.BoxIdList[index];
            return active == null || index < 0 || conf.NeedLevelList[index] > Info.Level || active.ChallengeNumLeft <= 0 ? null : active;
        }

        private IEnumerable<object> Answer(JuxianzhuangFightResultVerifyReq req)
        {
            int boxId;
            ProJuxianzhuangActiveInfo active = JuxianzhuangLevel(req.IsDefaultActive, req.JuxianzhuangInstanceId, req.PveLevelId, out boxId);
            if (active == null || req.SimCtx == null)
            {
                return new object[] { new JuxianzhuangFightResultVerifyAck { Result = -1 } };
            }
            var ack = new JuxianzhuangFightResultVerifyAck { DropInfo = new ProPveFightDropInfo() };
            var replies = new List<object> { ack };
            if (req.SimCtx.Result == ProSimBattleResultType.Team0Win)
            {
                active.ChallengeNumLeft--;
                _eventLevelsWon.Add(req.PveLevelId);
                ack.DropInfo.ItemDrop.AddRange(BoxDrops(boxId));
                replies.AddRange(Give(ack.DropInfo.ItemDrop));
            }
            ack.ChallengeNumLeft = active.ChallengeNumLeft;
            return replies;
        }

        private IEnumerable<object> Answer(JuxianzhuangSweepReq req)
        {
            int boxId;
            ProJuxianzhuangActiveInfo active = JuxianzhuangLevel(req.IsDefaultActive, req.InstanceId, req.LevelId, out boxId);
            if (active == null || !_eventLevelsWon.Contains(req.LevelId))
            {
                return new object[] { new JuxianzhuangSweepAck { Result = -1 } };
            }
            active.ChallengeNumLeft--;
            var replies = new List<object> { new JuxianzhuangSweepAck { ChallengeNumLeft = active.ChallengeNumLeft } };
            replies.AddRange(Give(BoxDrops(boxId)));
            return replies;
        }

        /// <summary>Refills the activity's challenges while the VIP level's refreshes last; -1 otherwise.</summary>
        private IEnumerable<object> Answer(JuxianzhuangChallengeNumRefreshReq req)
        {
            ProJuxianzhuangActiveInfo active = JuxianzhuangActive(req.IsDefaultActive);
            ConfVIPPrivilege vip = Data.GetVIPPrivilege(Info.VIPLevel);
            if (active == null || vip == null || active.ChallengeNumSupply >= vip.JuxianzhuangChallengeRefreshCount)
            {
                yield return new JuxianzhuangChallengeNumRefreshAck { Result = -1 };
                yield break;
            }
            active.ChallengeNumSupply++;
            active.ChallengeNumLeft = Data.GetJuxianzhuangInstanceInfo(req.IsDefaultActive ? 1 : 2).ChallengeCount;
            yield return new JuxianzhuangChallengeNumRefreshAck { ChallengeNumLeft = active.ChallengeNumLeft, ChallengeNumSupply = active.ChallengeNumSupply };
        }
    
        private const int YungongJuqiGainPercentInspired = 200;
        private const int YungongJuqiGainPercentWeary = 50;

        /// <summary>How many content lists the gauge has drawn: the next one is taken from there.</summary>
        private int _yungongJuqiDraws;

        private YungongJuqiInfoAck YungongJuqi
        {
            get { return _state.Get<YungongJuqiInfoAck>(); }
        }

        private void DrawYungongJuqiContents()
        {
            _yungongJuqiDraws++;
            YungongJuqi.ContentList.Clear();
            for (int i = 0; i < 5; i++)
            {
                YungongJuqi.ContentList.Add(101 + (_yungongJuqiDraws + i * 2) % 10);
            }
        }

        /// <summary>
        /// An action: its zhenqi (doubled or halved by the state) goes into the slot, a full slot pays
        /// its fill as zhenqi; the action may bring a state for its rounds. 1 with no actions left,
        /// -1 for a list out of date.
        /// </summary>
        private IEnumerable<object> Answer(YungongJuqiSelectContentReq req)
        {
            YungongJuqiInfoAck y = YungongJuqi;
            if (y.ActiveCountLeft <= 0)
            {
                yield return new YungongJuqiSelectContentAck { Result = 1 };
                yield break;
            }
            if (req.Index < 0 || req.Index >= y.ContentList.Count || y.ContentList[req.Index] != req.ContentId)
            {
                yield return new YungongJuqiSelectContentAck { Result = -1 };
                yield break;
            }
            ConfYungongJuqiContentInfo content = Data.GetYungongJuqiContent(req.ContentId);
            int percent = y.State == 3 ? YungongJuqiGainPercentInspired : y.State == 5 ? YungongJuqiGainPercentWeary : 100;
            var ack = new YungongJuqiSelectContentAck { ZhenqiSlotAdd = content.AddZhenqiCount * percent / 100 };
            y.ActiveCountLeft--;
            y.ZhenqiSlotCurrValue += ack.ZhenqiSlotAdd;
            ProCurrencyInfo zhenqi = null;
            if (y.ZhenqiSlotCurrValue >= y.ZhenqiSlotMaxValue)
            {
                y.ZhenqiSlotCurrValue -= y.ZhenqiSlotMaxValue;
                ack.Result = (int)YungongJuqiSelectContentAck.ResultCode.BOX_OVERFLOW_SUCCESS;
                ack.ZhenqiPoint = y.ZhenqiSlotMaxValue;
                zhenqi = AddCurrency((MoneyItemID)4, y.ZhenqiSlotMaxValue);
            }
            if (y.StateLeftRound > 0 && --y.StateLeftRound == 0)
            {
                y.State = 0;
            }
            ConfYungongJuqiStateInfo state = content.StateId == 0 ? null : Data.GetYungongJuqiStateInfo(content.StateId);
            if (state != null)
            {
                y.State = state.PrimaryKey;
                y.StateLeftRound = state.ExtraParam[0];
                ack.StateChange = true;
            }
            DrawYungongJuqiContents();
            ack.ActiveCountLeft = y.ActiveCountLeft;
            ack.State = y.State;
            ack.StateLeftRound = y.StateLeftRound;
            ack.SelectXiulianDanStatusCount = y.SelectXiulianDanStatusCount;
            ack.ZhenqiSlotCurrValue = y.ZhenqiSlotCurrValue;
            ack.ZhenqiSlotMaxValue = y.ZhenqiSlotMaxValue;
            ack.ContentIdList.AddRange(y.ContentList);
            yield return ack;
            if (zhenqi != null)
            {
                var ntf = new PlayerCurrencyInfoNtf();
                ntf.Currency.Add(zhenqi);
                yield return ntf;
            }
        }

        /// <summary>A new list of actions for the gold the VIP level asks, while its refreshes last; -1 otherwise.</summary>
        private IEnumerable<object> Answer(YungongJuqiContentRefreshReq req)
        {
            YungongJuqiInfoAck y = YungongJuqi;
            ConfVIPPrivilege vip = Data.GetVIPPrivilege(Info.VIPLevel);
            if (vip == null || y.ContentRefreshNum >= vip.YungongJuqiContentRefreshCountMax || !PayGold(vip.YungongJuqiContentRefreshCost[y.ContentRefreshNum]))
            {
                return new object[] { new YungongJuqiContentRefreshAck { Result = -1 } };
            }
            y.ContentRefreshNum++;
            DrawYungongJuqiContents();
            var ack = new YungongJuqiContentRefreshAck { ContentRefreshNum = y.ContentRefreshNum };
            ack.ContentList.AddRange(y.ContentList);
            return new object[] { Money(), ack };
        }

        /// <summary>The actions that the config gives a purchase, for the gold the VIP level asks, while its purchases last; -1 otherwise.</summary>
        private IEnumerable<object> Answer(YungongJuqiActiveCountPurchaseReq req)
        {
            YungongJuqiInfoAck y = YungongJuqi;
            ConfVIPPrivilege vip = Data.GetVIPPrivilege(Info.VIPLevel);
            if (vip == null || y.ActiveCountPurchaseNum >= vip.YungongJuqiActiveCountPurchaseMaxNum || !PayGold(vip.YungongJuqiActiveCountPurchaseCost[y.ActiveCountPurchaseNum]))
            {
                return new object[] { new YungongJuqiActiveCountPurchaseAck { Result = -1 } };
            }
            y.ActiveCountPurchaseNum++;
            y.ActiveCountLeft += Const(ConfigableConstId.YungongJuqiActiveCountItemId);
            return new object[] { Money(), new YungongJuqiActiveCountPurchaseAck { ActiveCountLeft = y.ActiveCountLeft, ActiveCountPurchaseNum = y.ActiveCountPurchaseNum } };
        }
    
        private SFExpressTaskListAck ExpressTasks
        {
            get { return _state.Get<SFExpressTaskListAck>(); }
        }

        /// <summary>The slots; a task whose time has come is done.</summary>
        private IEnumerable<object> Answer(SFExpressInfoReq req)
        {
            SFExpressInfoAck kept = _state.Get<SFExpressInfoAck>();
            kept.TaskSlotList.FindAll(s => s.State == SFExpressTaskSlotState.sfexpressSlotSealing && s.CompleteTime <= DateTime.Now.Ticks)
                .ForEach(s => s.State = SFExpressTaskSlotState.sfexpressSlotComplete);
            yield return kept;
        }

        /// <summary>The tasks offered to a free slot; the offer unchanged for any other slot.</summary>
        private IEnumerable<object> Answer(SFExpressTaskListReq req)
        {
            yield return ExpressTasks;
        }

        /// <summary>The gold a refresh of the express costs, times the day's gold refreshes so far plus one (no table says).</summary>
        private const int ExpressGoldRefreshCost = 10;

        /// <summary>
        /// A new offer for one of the day's free refreshes, or for gold once asked; the offer unchanged when
        /// no free refresh is left or the gold is short.
        /// </summary>
        private IEnumerable<object> Answer(SFExpressRefreshReq req)
        {
            SFExpressTaskListAck offer = ExpressTasks;
            bool free = !req.IsGoldRefresh && offer.FreeRefreshNumLeft > 0;
            bool paid = req.IsGoldRefresh && PayGold(ExpressGoldRefreshCost * (offer.GoldRefreshNum + 1));
            if (free || paid)
            {
                offer.FreeRefreshNumLeft -= free ? 1 : 0;
                offer.GoldRefreshNum += paid ? 1 : 0;
                var all = new List<int>();
                for (int id = 1; Data.GetSFExpressTaskInfo(id) != null; id++)
                {
                    all.Add(id);
                }
                int next = offer.TaskList.Count == 0 ? 0 : all.IndexOf(offer.TaskList[offer.TaskList.Count - 1]) + 1;
                offer.TaskList.Clear();
                for (int i = 0; i < 3 && i < all.Count; i++)
                {
                    offer.TaskList.Add(all[(next + i) % all.Count]);
                }
            }
            if (paid)
            {
                yield return Money();
            }
            var ack = new SFExpressRefreshAck { FreeRefreshNumLeft = offer.FreeRefreshNumLeft, GoldRefreshNum = offer.GoldRefreshNum };
            ack.TaskList.AddRange(offer.TaskList);
            yield return ack;
        }

        /// <summary>
        /// Sends the player's free heroes on an offered task from a free slot; its stars follow the
        /// chance they give. -1 for a slot not free, a task not offered or a hero not free.
        /// </summary>
        private IEnumerable<object> Answer(SFExpressTaskSlotStartReq req)
        {
            SFExpressInfoAck kept = _state.Get<SFExpressInfoAck>();
            ProSFExpressTaskSlotInfo slot = kept.TaskSlotList.Find(s => s.Index == req.Index);
            ConfSFExpressTaskInfo task = Data.GetSFExpressTaskInfo(req.TaskId);
            List<ProCardInfo> cards = _state.Get<CardsListAck>().Cards.FindAll(c => req.CardInsId.Contains(c.InstanceId) && !c.IsSFExpress);
            if (slot == null || slot.State != 1 || slot.TaskId != 0 || task == null || !ExpressTasks.TaskList.Contains(req.TaskId)
                || req.CardInsId.Count == 0 || cards.Count != req.CardInsId.Count)
            {
                yield return new SFExpressTaskSlotStartAck { Result = -1 };
                yield break;
            }
            int points = 0;
            cards.ForEach(c => points += Data.GetCardSubStartInfo(Data.GetCardInfo(c.CardId).SubStar).SFExpressPoint);
            int chance = task.TaskType == SFExpressTaskType.SFExpressTaskType_SpecificCard ? 100 : Math.Min(100, points * 100 / task.SubStarNeed1);
            cards.ForEach(c => c.IsSFExpress = true);
            ExpressTasks.TaskList.Remove(req.TaskId);
            slot.State = SFExpressTaskSlotState.sfexpressSlotSealing;
            slot.TaskId = req.TaskId;
            slot.CompleteStar = chance >= 100 ? 3 : chance >= 60 ? 2 : 1;
            slot.CompleteTime = DateTime.Now.Ticks + task.Duration * TimeSpan.TicksPerSecond;
            slot.CardInsId.Clear();
            slot.CardInsId.AddRange(req.CardInsId);
            var info = new ProSFExpressTaskSlotInfo { Index = slot.Index, State = slot.State, TaskId = slot.TaskId, CompleteStar = slot.CompleteStar, CompleteTime = slot.CompleteTime };
            info.CardInsId.AddRange(slot.CardInsId);
            yield return new SFExpressTaskSlotStartAck { Info = info };
        }

        /// <summary>
        /// A task whose time has come: its box, once per star, and the heroes back; -1 before.
        /// </summary>
        private IEnumerable<object> Answer(SFExpressTaskSlotEndReq req)
        {
            ProSFExpressTaskSlotInfo slot = _state.Get<SFExpressInfoAck>().TaskSlotList.Find(s => s.Index == req.Index);
            if (slot == null || slot.TaskId == 0 || slot.CompleteTime > DateTime.Now.Ticks)
            {
                yield return new SFExpressTaskSlotEndAck { Result = -1, Index = req.Index };
                yield break;
            }
            var drops = new List<ProDropItemInfo>();
            for (int i = 0; i < slot.CompleteStar; i++)
            {
                drops.AddRange(BoxDrops(Data.GetSFExpressTaskInfo(slot.TaskId).BoxId));
            }
            _state.Get<CardsListAck>().Cards.FindAll(c => slot.CardInsId.Contains(c.InstanceId)).ForEach(c => c.IsSFExpress = false);
            slot.State = 1;
            slot.TaskId = 0;
            slot.CompleteStar = 1;
            slot.CompleteTime = 0;
            slot.CardInsId.Clear();
            yield return new SFExpressTaskSlotEndAck { Index = req.Index };
            foreach (object reply in Give(drops))
            {
                yield return reply;
            }
        }
    
        private const int RobWinGameMoney = 500;

        /// <summary>The piece being robbed and the robbers last offered for it.</summary>
        private int _robKongfuId;
        private int _robPieceIndex;
        private int _robRefreshes;
        private readonly List<ProKongfuRobPlayerInfo> _robbers = new List<ProKongfuRobPlayerInfo>();

        /// <summary>Offers three robbers of the kept ones, each refresh from the next.</summary>
        private KongfuRobPlayerListAck OfferRobbers()
        {
            List<ProKongfuRobPlayerInfo> all = _state.Get<KongfuRobPlayerListAck>().PlayerList;
            _robbers.Clear();
            for (int i = 0; i < 3 && i < all.Count; i++)
            {
                _robbers.Add(all[(_robRefreshes + i) % all.Count]);
            }
            var ack = new KongfuRobPlayerListAck();
            ack.PlayerList.AddRange(_robbers);
            return ack;
        }

        /// <summary>The robbers holding a piece of a martial art; -1 for no such piece.</summary>
        private IEnumerable<object> Answer(KongfuRobPlayerListReq req)
        {
            ConfKongfu kongfu = Data.GetKongfuInfo(req.KongfuId);
            if (kongfu == null || req.KongfuFragmentIndex < 0 || req.KongfuFragmentIndex >= kongfu.CombineCount)
            {
                yield return new KongfuRobPlayerListAck { Result = -1 };
                yield break;
            }
            _robKongfuId = req.KongfuId;
            _robPieceIndex = req.KongfuFragmentIndex;
            yield return OfferRobbers();
        }

        /// <summary>Other robbers for the same piece; -1 before a piece is chosen.</summary>
        private IEnumerable<object> Answer(KongfuRobRefreshReq req)
        {
            if (_robKongfuId == 0)
            {
                yield return new KongfuRobPlayerListAck { Result = -1 };
                yield break;
            }
            _robRefreshes++;
            yield return OfferRobbers();
        }

        /// <summary>
        /// Fights an offered robber: the server plays the fight out from its seed (the client plays
        /// the same); a win gives the piece and silver, a loss nothing (its result shows no gain).
        /// -1 for a robber not offered.
        /// </summary>
        private IEnumerable<object> Answer(KognfuRobPVPFightReq req)
        {
            if (_robKongfuId == 0 || req.Index >= _robbers.Count)
            {
                yield return new KognfuRobPVPFightAck { Result = -1 };
                yield break;
            }
            var fight = new ProPVPFightInfo { RandomSeed = new Random().Next(1, int.MaxValue) };
            fight.Team0.AddRange(_state.Get<CardBattleTeamInfoAck>().Cards);
            fight.Team1.AddRange(_robbers[(int)req.Index].Team);
            bool won = Team0Wins(fight);
            var drop = new ProPVPFightDropInfo { GameMoney = won ? RobWinGameMoney : 0 };
            Info.GameMoney += drop.GameMoney;
            KongfuFragmentListAck pieces = _state.Get<KongfuFragmentListAck>();
            ProKongfuFragmentInfo kongfu = pieces.Fragment.Find(f => f.KongfuId == _robKongfuId);
            if (won)
            {
                drop.RandomDrop.Add(new ProDropItemInfo { Type = (int)ItemType.KongfuFragment, Id = _robKongfuId, Num = 1 });
                if (kongfu == null)
                {
                    pieces.Fragment.Add(kongfu = new ProKongfuFragmentInfo { KongfuId = _robKongfuId });
                }
                ProKongfuFragmentSlotInfo piece = kongfu.Fragment.Find(f => f.Index == _robPieceIndex);
                if (piece == null)
                {
                    kongfu.Fragment.Add(piece = new ProKongfuFragmentSlotInfo { Index = _robPieceIndex });
                }
                piece.Num++;
            }
            _robKongfuId = 0;
            _robbers.Clear();
            yield return new KognfuRobPVPFightAck { AvoidFightEndTime = pieces.AvoidFightEndTime, FightInfo = fight, DropInfo = drop };
            yield return Money();
            if (won)
            {
                yield return new KongfuFragmentUpdateNtf { Fragment = kongfu };
            }
        }

        /// <summary>Plays a server-decided fight out the way the client's PvpBattleTask does.</summary>
        private static bool Team0Wins(ProPVPFightInfo fight)
        {
            if (LogicDataHelper.ConfigDataLoader == null)
            {
                LogicDataHelper.ConfigDataLoader = Data;
            }
            if (BattleBase.ProcessDataLoader == null)
            {
                BattleBase.ProcessDataLoader = new ClientProcessDataLoader(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "ProcessData.json")));
            }
            var team0 = new PlayerBattleTeamInfo();
            var team1 = new PlayerBattleTeamInfo();
            PlayerContext.InitTeamInfoFromSlotInfo(team0, fight.Team0);
            PlayerContext.InitTeamInfoFromSlotInfo(team1, fight.Team1);
            var battle = new PvpBattle(ConstDefine.BattleTickFrameTime, fight.RandomSeed, new PvpBattleSimCtx(), DispatchProxy.Create<IPvpBattleListener, Unheard>(), team0, team1);
            for (int frame = 0; frame < 100000 && !battle.IsBattleEnd; frame++)
            {
                battle.TickFrame();
            }
            return battle.IsBattleEnd && battle.SimCtx.WinTeam == ProSimBattleResultType.Team0Win;
        }

        /// <summary>A fight no one watches.</summary>
        public class Unheard : DispatchProxy
        {
            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                return null;
            }
        }
    }
}
