// Stand-in for the game server: the activity screen's requests. Each activity's state is its kept info ack
// (MesshallInfoAck, MonthVIPInfoAck, RechargeActiveInfoAck, TimeLimitedGachaInfoAck, TreasureHuntDetailInfoAck,
// ...), which also answers the info request that has no handler here; the discount's goods are the mall's
// (Mall.cs). The rewards come from the tables (PlayerLevelProfit, PlayerFightPowerGift, StaticBox, TreasureHuntCheckerboardInfo)
// or from the activity's own gift lists. The recharge activities count the recharge total the mall keeps.
using System;
using System.Collections.Generic;
using System.Linq;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Protocol;

namespace GameServerStub
{
    public partial class GameServer
    {
        /// <summary>The strength a meal gives; no table names it.</summary>
        private const int MealStrength = 30;

        private static readonly Random GachaRandom = new Random();

        private int RechargeTotal
        {
            get { return _state.Get<MallInfoAck>().RechargeNum; }
        }

        private int Const(ConfigableConstId id)
        {
            return Data.GetConfigableConst(id).Value;
        }

        private static List<ProDropItemInfo> Drops(IEnumerable<StaticBoxContent> content)
        {
            return content.Select(c => new ProDropItemInfo { Id = c.Id, Num = c.Num, Type = (int)c.Type }).ToList();
        }

        /// <summary>0 when a gift box can be opened; -1 taken, -2 not reached, -3 no such box.</summary>
        private static int BoxResult(bool found, bool taken, int total, int need)
        {
            return !found ? -3 : taken ? -1 : total < need ? -2 : 0;
        }

        /// <summary>Gives the drops and answers with the notifications, then the ack.</summary>
        private List<object> GiveThen(IEnumerable<ProDropItemInfo> drops, object ack)
        {
            List<object> replies = Give(drops);
            replies.Add(ack);
            return replies;
        }

        private IEnumerable<object> Answer(MesshallMealReq req)
        {
            MesshallInfoAck messhall = _state.Get<MesshallInfoAck>();
            int hour = DateTime.Now.Hour;
            int supperHour = Const(ConfigableConstId.MealRewardTimeSupper);
            bool finished = req.IsLunch ? messhall.FinishedLunch : messhall.FinishedSupper;
            if (finished || hour < (req.IsLunch ? Const(ConfigableConstId.MealRewardTimeLunch) : supperHour))
            {
                return new object[] { new MesshallMealAck { Result = -1, IsLunch = req.IsLunch, IsSupper = !req.IsLunch } };
            }
            messhall.FinishedLunch |= req.IsLunch;
            messhall.FinishedSupper |= !req.IsLunch;
            Info.Strength += MealStrength;
            var ack = new MesshallMealAck { IsLunch = req.IsLunch, IsSupper = !req.IsLunch, IsPacked = req.IsLunch && hour >= supperHour };
            return new object[] { StrengthEnergy(), ack };
        }

        private IEnumerable<object> Answer(MonthVIPBounusReq req)
        {
            MonthVIPInfoAck monthVIP = _state.Get<MonthVIPInfoAck>();
            var ack = new MonthVIPBounusAck { Result = monthVIP.MonthVIPExpireDay == 0 ? -1 : monthVIP.IsTodayBounsTaken ? -2 : 0 };
            if (ack.Result != 0)
            {
                return new object[] { ack };
            }
            monthVIP.IsTodayBounsTaken = true;
            ack.Bonus.AddRange(monthVIP.Bonus);
            return GiveThen(monthVIP.Bonus, ack);
        }

        private IEnumerable<object> Answer(PlayerLevelProfitGetReq req)
        {
            PlayerLevelProfitInfoAck profit = _state.Get<PlayerLevelProfitInfoAck>();
            ConfPlayerLevelProfit conf = Data.GetPlayerLevelProfitInfoByIndex(req.Index);
            var ack = new PlayerLevelProfitGetAck { ProfitTaken = profit.ProfitTaken, ProfitTaken64 = profit.ProfitTaken64 };
            ack.Result = conf == null || req.Index >= 32 ? -3 : (profit.ProfitTaken & (1 << req.Index)) != 0 ? -1 : Info.Level < conf.NeedLevel ? -2 : 0;
            if (ack.Result != 0)
            {
                return new object[] { ack };
            }
            profit.ProfitTaken |= 1 << req.Index;
            ack.ProfitTaken = profit.ProfitTaken;
            return GiveThen(new[] { new ProDropItemInfo { Type = (int)ItemType.GOLDMONEY, Num = conf.GoldMoneyNum } }, ack);
        }

        private IEnumerable<object> Answer(RechargeActiveInfoReq req)
        {
            RechargeActiveInfoAck recharge = _state.Get<RechargeActiveInfoAck>();
            recharge.RechargeTotalNum = RechargeTotal;
            return new object[] { recharge };
        }

        private IEnumerable<object> Answer(RechargeActiveGiftBoxOpenReq req)
        {
            RechargeActiveInfoAck.GiftBoxInfo box = _state.Get<RechargeActiveInfoAck>().GiftBoxList.Find(b => b.AchieveNum == req.AchieveNum);
            var ack = new RechargeActiveGiftBoxOpenAck { AchieveNum = req.AchieveNum };
            ack.Result = BoxResult(box != null, box != null && box.IsOpen, RechargeTotal, req.AchieveNum);
            if (ack.Result != 0)
            {
                return new object[] { ack };
            }
            box.IsOpen = true;
            ack.BoxContent.AddRange(box.BoxContent);
            return GiveThen(box.BoxContent, ack);
        }

        private IEnumerable<object> Answer(ShortTermRechargeActiveInfoReq req)
        {
            ShortTermRechargeActiveInfoAck recharge = _state.Get<ShortTermRechargeActiveInfoAck>();
            recharge.RechargeTotalNum = RechargeTotal;
            return new object[] { recharge };
        }

        private IEnumerable<object> Answer(ShortTermRechargeActiveGiftBoxOpenReq req)
        {
            ShortTermRechargeActiveInfoAck.GiftBoxInfo box = _state.Get<ShortTermRechargeActiveInfoAck>().GiftBoxList.Find(b => b.AchieveNum == req.AchieveNum);
            var ack = new ShortTermRechargeActiveGiftBoxOpenAck { AchieveNum = req.AchieveNum };
            ack.Result = BoxResult(box != null, box != null && box.IsOpen, RechargeTotal, req.AchieveNum);
            if (ack.Result != 0)
            {
                return new object[] { ack };
            }
            box.IsOpen = true;
            ack.BoxContent.AddRange(box.BoxContent);
            return GiveThen(box.BoxContent, ack);
        }

        private IEnumerable<object> Answer(DailyRechargeActiveRewardReq req)
        {
            DailyRechargeActiveInfoAck daily = _state.Get<DailyRechargeActiveInfoAck>();
            DailyRechargeActiveInfoAck.GiftInfo gift = daily.GiftList.Find(g => g.AchieveNum == req.AchieveNum);
            var ack = new DailyRechargeActiveRewardAck { AchieveNum = req.AchieveNum };
            ack.Result = BoxResult(gift != null, gift != null && gift.IsTaken, daily.DailyRechargeNum, req.AchieveNum);
            if (ack.Result != 0)
            {
                return new object[] { ack };
            }
            gift.IsTaken = true;
            ack.GiftContent.AddRange(gift.GiftContent);
            return GiveThen(gift.GiftContent, ack);
        }

        private IEnumerable<object> Answer(ConsumeActiveRewardReq req)
        {
            ConsumeActiveInfoAck consume = _state.Get<ConsumeActiveInfoAck>();
            ConsumeActiveInfoAck.GiftInfo gift = consume.GiftList.Find(g => g.AchieveNum == req.AchieveNum);
            var ack = new ConsumeActiveRewardAck { AchieveNum = req.AchieveNum };
            ack.Result = BoxResult(gift != null, gift != null && gift.IsTaken, consume.ConsumeTotalNum, req.AchieveNum);
            if (ack.Result != 0)
            {
                return new object[] { ack };
            }
            gift.IsTaken = true;
            ack.Content.AddRange(gift.GiftContent);
            return GiveThen(gift.GiftContent, ack);
        }

        /// <summary>Gift i is the table's i-th row (the client's order); bit i of the kept mask marks it taken.</summary>
        private IEnumerable<object> Answer(FightPowerGiftReq req)
        {
            FightPowerGiftInfoNtf taken = _state.Get<FightPowerGiftInfoNtf>();
            List<ConfPlayerFightPowerGift> gifts = Data.GetFightPowerGiftMap().Values.ToList();
            ConfPlayerFightPowerGift gift = req.Index >= 0 && req.Index < gifts.Count ? gifts[req.Index] : null;
            var ack = new FightPowerGiftAck { PlayerFightPowerGiftTaken = taken.PlayerFightPowerGiftTaken };
            ack.Result = gift == null ? -3 : (taken.PlayerFightPowerGiftTaken & (1L << req.Index)) != 0 ? -1 : TeamFightPower < gift.FightPower ? -2 : 0;
            if (ack.Result != 0)
            {
                return new object[] { ack };
            }
            taken.PlayerFightPowerGiftTaken |= 1L << req.Index;
            ack.PlayerFightPowerGiftTaken = taken.PlayerFightPowerGiftTaken;
            ack.ItemGet.AddRange(Drops(Data.GetStaticBoxInfo(gift.ContentId).Content));
            return GiveThen(ack.ItemGet, ack);
        }

        /// <summary>
        /// One pull is free while free pulls are left, else costs the gacha's gold; ten pulls cost the
        /// configured gold. The cards come from the featured list; each card adds 10 to the score.
        /// </summary>
        private IEnumerable<object> Answer(TimeLimitedGachaReq req)
        {
            TimeLimitedGachaInfoAck gacha = _state.Get<TimeLimitedGachaInfoAck>();
            var ack = new TimeLimitedGachaAck();
            bool free = !req.IsContinuousGacha && gacha.GachaCountLeft > 0;
            int gold = req.IsContinuousGacha ? Const(ConfigableConstId.TimeLimitedGachaSSROrTenGetNeedGold) : free ? 0 : Data.GetGachaInfo(3).NeedGold;
            if (!gacha.IsOpen || DateTime.Now.Ticks > gacha.EndTime || gacha.SuperGachaCardList.Count == 0)
            {
                ack.Result = -1;
            }
            else if (!PayGold(gold))
            {
                ack.Result = -2;
            }
            if (ack.Result != 0)
            {
                return new object[] { ack };
            }
            gacha.GachaCountLeft -= free ? 1 : 0;
            int count = req.IsContinuousGacha ? 10 : 1;
            var cards = Enumerable.Range(0, count).Select(i => new ProDropItemInfo
            {
                Type = (int)ItemType.CARD, Id = gacha.SuperGachaCardList[GachaRandom.Next(gacha.SuperGachaCardList.Count)], Num = 1,
            }).ToList();
            List<object> replies = Give(cards);
            ack.CardInsIdList.AddRange(replies.OfType<CardGetNtf>().Select(n => n.Cards[0].InstanceId.ToString()));
            gacha.Score += 10 * count;
            ProScoreRank mine = gacha.RankList.Find(r => r.Name == Info.Name);
            if (mine == null)
            {
                gacha.RankList.Add(mine = new ProScoreRank { Name = Info.Name });
            }
            mine.Score = gacha.Score;
            List<ProScoreRank> sorted = gacha.RankList.OrderByDescending(r => r.Score).ToList();
            gacha.RankList.Clear();
            gacha.RankList.AddRange(sorted);
            gacha.Rank = gacha.RankList.IndexOf(mine) + 1;
            ack.GachaCountLeft = gacha.GachaCountLeft;
            ack.FreeGachaCountAddNextTime = gacha.FreeGachaCountAddNextTime;
            ack.SuperRareGachaOutBurstCount = gacha.SuperRareGachaOutBurstCount;
            ack.Score = gacha.Score;
            ack.Rank = gacha.Rank;
            ack.RankList.AddRange(gacha.RankList);
            replies.Add(Money());
            replies.Add(ack);
            return replies;
        }

        private IEnumerable<object> Answer(TimeLimitedScoreRewardReq req)
        {
            TimeLimitedGachaInfoAck gacha = _state.Get<TimeLimitedGachaInfoAck>();
            TimeLimitedGachaInfoAck.ScoreReward box = req.RewardIndex >= 0 && req.RewardIndex < gacha.BonusBox.Count ? gacha.BonusBox[req.RewardIndex] : null;
            var ack = new TimeLimitedScoreRewardAck { RewardIndex = req.RewardIndex };
            ack.Result = BoxResult(box != null, box != null && box.IsTaken, gacha.Score, box == null ? 0 : box.NeedScore);
            if (ack.Result != 0)
            {
                return new object[] { ack };
            }
            box.IsTaken = true;
            return GiveThen(Drops(Data.GetStaticBoxInfo(box.BoxId).Content), ack);
        }

        private IEnumerable<object> Answer(TimeLimitedGachaRankInfoReq req)
        {
            var ack = new TimeLimitedGachaRankInfoAck();
            ack.RankList.AddRange(_state.Get<TimeLimitedGachaInfoAck>().RankList);
            return new object[] { ack };
        }

        /// <summary>The hunt's brief is read from its kept detail; the hunt is there (Id 1) while it has a board.</summary>
        private IEnumerable<object> Answer(TreasureHuntBriefInfoReq req)
        {
            TreasureHuntDetailInfoAck hunt = _state.Get<TreasureHuntDetailInfoAck>();
            return new object[]
            {
                new TreasureHuntBriefInfoAck
                {
                    Id = hunt.CheckerboardList.Count == 0 ? 0 : 1, CurrentFood = hunt.CurrentFood, StartTime = hunt.StartTime,
                    EndTime = hunt.EndTime, RewardItemId = hunt.RewardItemId, RewardItemType = hunt.RewardItemType,
                },
            };
        }

        /// <summary>
        /// Each step eats one food (none for a free move); the cell reached gives its item, the last
        /// cell the hunt's reward. -1 when the food is short, -2 when the hunt is over.
        /// </summary>
        private IEnumerable<object> Answer(TreasureHuntStepMoveReq req)
        {
            TreasureHuntDetailInfoAck hunt = _state.Get<TreasureHuntDetailInfoAck>();
            int food = req.IsFreeMove ? 0 : req.StepMoveNum;
            var ack = new TreasureHuntStepMoveAck { CurrentFood = hunt.CurrentFood, CurrentStep = hunt.CurrentStep };
            ack.Result = hunt.CurrentStep >= hunt.CheckerboardList.Count || req.StepMoveNum < 1 ? -2 : hunt.CurrentFood < food ? -1 : 0;
            if (ack.Result != 0)
            {
                return new object[] { ack };
            }
            hunt.CurrentFood -= food;
            hunt.CurrentStep = Math.Min(hunt.CurrentStep + req.StepMoveNum, hunt.CheckerboardList.Count);
            var drops = new List<ProDropItemInfo>();
            ConfTreasureHuntCheckerboardInfo cell = Data.GetTreasureHuntCheckerboardInfoById(hunt.CheckerboardList[hunt.CurrentStep - 1]);
            if (cell.EventType == CheckerboardType.CPT_ITEM)
            {
                drops.Add(new ProDropItemInfo { Type = (int)cell.ItemType, Id = cell.ItemId, Num = 1 });
            }
            if (hunt.CurrentStep == hunt.CheckerboardList.Count)
            {
                drops.Add(new ProDropItemInfo { Type = hunt.RewardItemType, Id = hunt.RewardItemId, Num = 1 });
            }
            ack.CurrentFood = hunt.CurrentFood;
            ack.CurrentStep = hunt.CurrentStep;
            return GiveThen(drops, ack);
        }

        /// <summary>The merchant stays for ever: -2 VIP level too low, -1 too little gold, -3 he already does.</summary>
        private IEnumerable<object> Answer(MysteryBussinessmanForeverSummonReq req)
        {
            MysteryBussinessmanOccurNtf merchant = _state.Get<MysteryBussinessmanOccurNtf>();
            var ack = new MysteryBussinessmanForeverSummonAck { MysteryBussinessmanLeaveTime = merchant.MysteryBussinessmanLeaveTime };
            if (Info.VIPLevel < Const(ConfigableConstId.ConstMyseryBussinessmarForeverBuyVIPLevel))
            {
                ack.Result = -2;
            }
            else if (merchant.MysteryBussinessmanLeaveTime == DateTime.MaxValue.Ticks)
            {
                ack.Result = -3;
            }
            else if (!PayGold(Const(ConfigableConstId.ConstMyseryBussinessmarForeverBuyPrice)))
            {
                ack.Result = -1;
            }
            if (ack.Result != 0)
            {
                return new object[] { ack };
            }
            merchant.MysteryBussinessmanLeaveTime = ack.MysteryBussinessmanLeaveTime = DateTime.MaxValue.Ticks;
            return new object[] { Money(), ack };
        }

        /// <summary>
        /// The first stage is bought once, the second once the first stage's gifts are all taken: -1 the plan
        /// is over, -2 bought already, -3 the first stage not done, -4 VIP level too low, -5 too little gold.
        /// </summary>
        private IEnumerable<object> Answer(VIPProfitQualificateBuyReq req)
        {
            VIPProfitProfitInfoAck plan = _state.Get<VIPProfitProfitInfoAck>();
            int firstStageDays = Const(ConfigableConstId.ConstVIPFirstStageProfitMaxDays);
            var ack = new VIPProfitQualificateBuyAck();
            if (plan.GiftList.All(g => g.IsTaken))
            {
                ack.Result = -1;
            }
            else if (req.FirstStage ? plan.FirstStageVIP : plan.SecondStageVIP)
            {
                ack.Result = -2;
            }
            else if (!req.FirstStage && !plan.GiftList.Take(firstStageDays).All(g => g.IsTaken))
            {
                ack.Result = -3;
            }
            else if (Info.VIPLevel < Const(req.FirstStage ? ConfigableConstId.VIPProfit_FirstStage_BuyNeedVIPLevel : ConfigableConstId.VIPProfit_SecondStage_BuyNeedVIPLevel))
            {
                ack.Result = -4;
            }
            else if (!PayGold(Const(req.FirstStage ? ConfigableConstId.VIPProfit_FirstStage_BuyNeedGold : ConfigableConstId.VIPProfit_SecondStage_BuyNeedGold)))
            {
                ack.Result = -5;
            }
            if (ack.Result != 0)
            {
                return new object[] { ack };
            }
            plan.FirstStageVIP |= req.FirstStage;
            plan.SecondStageVIP |= !req.FirstStage;
            ack.FirstStageVIP = plan.FirstStageVIP;
            ack.SecondStageVIP = plan.SecondStageVIP;
            ack.HasTakeRewardToday = plan.HasTakeRewardToday;
            return new object[] { Money(), ack };
        }

        /// <summary>
        /// Gives the first gift not taken yet, once a day, if its stage is bought: -1 the plan is over,
        /// -2 taken today, -3 the stage not bought. GiftTakenDay counts from 1.
        /// </summary>
        private IEnumerable<object> Answer(VIPProfitGiftGetReq req)
        {
            VIPProfitProfitInfoAck plan = _state.Get<VIPProfitProfitInfoAck>();
            int day = plan.GiftList.FindIndex(g => !g.IsTaken);
            bool firstStage = day < Const(ConfigableConstId.ConstVIPFirstStageProfitMaxDays);
            var ack = new VIPProfitGiftGetAck();
            ack.Result = day < 0 ? -1 : plan.HasTakeRewardToday ? -2 : !(firstStage ? plan.FirstStageVIP : plan.SecondStageVIP) ? -3 : 0;
            if (ack.Result != 0)
            {
                return new object[] { ack };
            }
            plan.GiftList[day].IsTaken = true;
            plan.HasTakeRewardToday = true;
            ack.GiftTakenDay = day + 1;
            ack.ItemGet.Add(plan.GiftList[day].GiftContent);
            return GiveThen(ack.ItemGet, ack);
        }
    }
}
