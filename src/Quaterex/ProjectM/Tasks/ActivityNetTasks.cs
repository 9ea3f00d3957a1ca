/*
 * Client-side requests for activity, mall and shop actions, each wrapped as a
 * NetworkTransactionTask with the same cycle. RegisterNetworkEvent subscribes one handler to an
 * ack event of GameClient.instance.playerContext after the base registration runs. StartNetWorking
 * sends the matching request through that context, and UnregisterNetworkEvent detaches the handler
 * before the base runs. Inputs come from the constructor or from public fields that must be set
 * before Start. The handler keeps the ack or its code where a field exists, sets isSuccess and
 * calls Stop. Handlers check no request id, so any ack of their type arriving while registered is
 * taken as the reply.
 */
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.Protocol;
using System;

namespace Quaterex.ProjectM.Tasks
{
    // Activity screen requests: each sends one request and stops on its reply; Msg keeps the reply.
    public class CumulativeConsumeInfoReqNetTask : NetworkTransactionTask
    {
        /// <summary>
        /// Only subscription and request are specific to this task; the reply's content is not
        /// stored.
        /// </summary>
        public CumulativeConsumeInfoReqNetTask() : base(typeof(CumulativeConsumeInfoReqNetTask).Name) { }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnConsumeActivityInfoAck += OnConsumeActivityInfoAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnConsumeActivityInfoAck -= OnConsumeActivityInfoAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnCumulativeConsumeInfoReq();
        }

        /// <summary>
        /// Any consume info ack counts as success, including one answering another task's request,
        /// and the ack is discarded.
        /// </summary>
        void OnConsumeActivityInfoAck(ConsumeActiveInfoAck ack)
        {
            isSuccess = true;
            Stop();
        }
    }

    public class CumulativeConsumeRewardReqNetTask : NetworkTransactionTask
    {
        /// <summary>
        /// Fixed at construction and sent as the only argument of the box-open request.
        /// </summary>
        private int _achieveNum;
        public ConsumeActiveRewardAck Msg;

        public CumulativeConsumeRewardReqNetTask(int achieveNum) : base(typeof(CumulativeConsumeRewardReqNetTask).Name)
        {
            _achieveNum = achieveNum;
        }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnConsumeActivityRewardBoxOpenAck += OnConsumeActivityRewardBoxOpenAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnConsumeActivityRewardBoxOpenAck -= OnConsumeActivityRewardBoxOpenAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnCumulativeConsumeRewardBoxOpenReq(_achieveNum);
        }

        /// <summary>
        /// Msg is set before the -100 check, so even a dirty-data reply is visible to the caller.
        /// Code -100 hands over to ReturnToLoginByDirtyData and returns before isSuccess or Stop
        /// are touched here. Any other nonzero code stops the task with isSuccess false.
        /// </summary>
        void OnConsumeActivityRewardBoxOpenAck(ConsumeActiveRewardAck ack)
        {
            Msg = ack;
            if (ack.Result == -100)
            {
                ReturnToLoginByDirtyData();
                return;
            }
            isSuccess = ack.Result == 0;
            Stop();
        }
    }

    public class DailyRechargeRewardReqNetTask : NetworkTransactionTask
    {
        private int _achieveNum;
        public DailyRechargeActiveRewardAck Msg;

        /// <summary>
        /// Takes the achievement number as a constructor argument, like the consume reward task; it
        /// cannot be changed after construction.
        /// </summary>
        public DailyRechargeRewardReqNetTask(int achieveNum) : base(typeof(DailyRechargeRewardReqNetTask).Name)
        {
            _achieveNum = achieveNum;
        }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnDailyRechargeRewardAck += OnDailyRechargeRewardAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnDailyRechargeRewardAck -= OnDailyRechargeRewardAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnDailyRechargeRewardReq(_achieveNum);
        }

        /// <summary>
        /// A Result other than 0 or -100 ends the task as failed, with Msg holding the code so the
        /// caller can show a message for it.
        /// </summary>
        void OnDailyRechargeRewardAck(DailyRechargeActiveRewardAck ack)
        {
            Msg = ack;
            if (ack.Result == -100)
            {
                ReturnToLoginByDirtyData();
                return;
            }
            isSuccess = ack.Result == 0;
            Stop();
        }
    }

    public class FighPowerGiftReqNetTask : NetworkTransactionTask
    {
        private int _index;
        public FightPowerGiftAck Msg;

        /// <summary>
        /// The index is passed through unchanged; no range check is made on the client before
        /// sending.
        /// </summary>
        public FighPowerGiftReqNetTask(int index) : base(typeof(FighPowerGiftReqNetTask).Name)
        {
            _index = index;
        }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnFightPowerGiftAck += OnFightPowerGiftAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnFightPowerGiftAck -= OnFightPowerGiftAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnFightPowerGiftReq(_index);
        }

        /// <summary>
        /// For -100 the handler returns before Stop, so in that case this handler does not finish
        /// the task itself.
        /// </summary>
        void OnFightPowerGiftAck(FightPowerGiftAck ack)
        {
            Msg = ack;
            if (ack.Result == -100)
            {
                ReturnToLoginByDirtyData();
                return;
            }
            isSuccess = ack.Result == 0;
            Stop();
        }
    }

    /// <summary>
    /// Everything the activity screen shows: each activity's info (and the mall's recharge total
    /// that the first recharge tab reads) is asked for; the task succeeds once every reply came.
    /// </summary>
    public class GameActivityInfoReqNetTask : NetworkTransactionTask
    {
        /// <summary>
        /// Must equal both the number of requests sent and the number of ack handlers counted
        /// below, which is 13 each. Adding a request means adding its subscription, its
        /// unsubscription, a handler that calls OnReply, and raising this count. Otherwise the task
        /// stops early or never reaches the total.
        /// </summary>
        private const int ReplyCount = 13;
        private int _replies;

        public GameActivityInfoReqNetTask() : base(typeof(GameActivityInfoReqNetTask).Name) { }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            // All thirteen handlers are attached before StartNetWorking sends anything, so no
            // early reply is missed.
            PlayerContext ctx = GameClient.instance.playerContext;
            ctx.EventOnRemindActivityInfoAck += OnRemindActivityInfoAck;
            ctx.EventOnMesshallInfoAck += OnMesshallInfoAck;
            ctx.EventOnMonthVIPInfoAck += OnMonthVIPInfoAck;
            ctx.EventOnPlayerLevelProfitInfoAck += OnPlayerLevelProfitInfoAck;
            ctx.EventOnRechargeActiveInfoAck += OnRechargeActiveInfoAck;
            ctx.EventOnShortTermRechargeActiveInfoAck += OnShortTermRechargeActiveInfoAck;
            ctx.EventOnDailyRechargeInfoAck += OnDailyRechargeInfoAck;
            ctx.EventOnConsumeActivityInfoAck += OnConsumeActivityInfoAck;
            ctx.EventOnTimeLimitedDiscountInfoAck += OnTimeLimitedDiscountInfoAck;
            ctx.EventOnTimeLimitedGachaInfoAck += OnTimeLimitedGachaInfoAck;
            ctx.EventOnTreasureHuntBriefInfoAck += OnTreasureHuntBriefInfoAck;
            ctx.EventOnVIPProfitProfitInfoAck += OnVIPProfitProfitInfoAck;
            ctx.EventOnMallInfoAck += OnMallInfoAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            PlayerContext ctx = GameClient.instance.playerContext;
            ctx.EventOnRemindActivityInfoAck -= OnRemindActivityInfoAck;
            ctx.EventOnMesshallInfoAck -= OnMesshallInfoAck;
            ctx.EventOnMonthVIPInfoAck -= OnMonthVIPInfoAck;
            ctx.EventOnPlayerLevelProfitInfoAck -= OnPlayerLevelProfitInfoAck;
            ctx.EventOnRechargeActiveInfoAck -= OnRechargeActiveInfoAck;
            ctx.EventOnShortTermRechargeActiveInfoAck -= OnShortTermRechargeActiveInfoAck;
            ctx.EventOnDailyRechargeInfoAck -= OnDailyRechargeInfoAck;
            ctx.EventOnConsumeActivityInfoAck -= OnConsumeActivityInfoAck;
            ctx.EventOnTimeLimitedDiscountInfoAck -= OnTimeLimitedDiscountInfoAck;
            ctx.EventOnTimeLimitedGachaInfoAck -= OnTimeLimitedGachaInfoAck;
            ctx.EventOnTreasureHuntBriefInfoAck -= OnTreasureHuntBriefInfoAck;
            ctx.EventOnVIPProfitProfitInfoAck -= OnVIPProfitProfitInfoAck;
            ctx.EventOnMallInfoAck -= OnMallInfoAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            // Reset before sending, so a restarted task counts this round's replies from zero.
            _replies = 0;
            PlayerContext ctx = GameClient.instance.playerContext;
            ctx.OnRemindActivityInfoReq();
            ctx.OnMesshallInfoReq();
            ctx.OnMonthVIPInfoReq();
            ctx.OnPlayerLevelProfitInfoReq();
            ctx.OnRechargeActiveInfoReq();
            ctx.OnShortTermRechargeActiveInfoReq();
            ctx.OnDailyRechargeInfoReq();
            // This is the same request CumulativeConsumeInfoReqNetTask sends. If both tasks are
            // registered at once, each takes the single ack that follows.
            ctx.OnCumulativeConsumeInfoReq();
            ctx.OnTimeLimitedDiscountInfoReq();
            ctx.OnTimeLimitedGachaInfoReq();
            ctx.OnTreasureHuntBriefInfoReq();
            ctx.OnVIPProfitProfitInfoReq();
            ctx.OnMallInfoReq();
        }

        /// <summary>
        /// The handlers ignore their acks' content and only count them; the data is left to
        /// whatever else listens on the context.
        /// </summary>
        void OnRemindActivityInfoAck(ActivityRemindInfoAck ack) { OnReply(); }
        void OnMesshallInfoAck(MesshallInfoAck ack) { OnReply(); }
        void OnMonthVIPInfoAck(MonthVIPInfoAck ack) { OnReply(); }
        void OnPlayerLevelProfitInfoAck(PlayerLevelProfitInfoAck ack) { OnReply(); }
        void OnRechargeActiveInfoAck(RechargeActiveInfoAck ack) { OnReply(); }
        void OnShortTermRechargeActiveInfoAck(ShortTermRechargeActiveInfoAck ack) { OnReply(); }
        void OnDailyRechargeInfoAck(DailyRechargeActiveInfoAck ack) { OnReply(); }
        void OnConsumeActivityInfoAck(ConsumeActiveInfoAck ack) { OnReply(); }
        void OnTimeLimitedDiscountInfoAck(MallItemListAck ack) { OnReply(); }
        void OnTimeLimitedGachaInfoAck(TimeLimitedGachaInfoAck ack) { OnReply(); }
        void OnTreasureHuntBriefInfoAck(TreasureHuntBriefInfoAck ack) { OnReply(); }
        void OnVIPProfitProfitInfoAck(VIPProfitProfitInfoAck ack) { OnReply(); }
        void OnMallInfoAck(MallInfo info) { OnReply(); }

        void OnReply()
        {
            // Counts acks, not kinds, so two acks of one type count twice. The prefix increment
            // compares the new total: after 12 replies, the 13th sets success and stops. Nothing
            // here fails the task when a reply is missing.
            if (++_replies == ReplyCount)
            {
                isSuccess = true;
                Stop();
            }
        }
    }

    public class MallItemBuyReqNetTask : NetworkTransactionTask
    {
        /// <summary>
        /// Both the item id and the count must be set before Start; they go straight into the
        /// purchase request.
        /// </summary>
        public int MallItemID;
        public int PurchaseCount;
        /// <summary>
        /// Raw server code kept for the caller; it is set even for -100.
        /// </summary>
        public int Result;

        public MallItemBuyReqNetTask() : base(typeof(MallItemBuyReqNetTask).Name) { }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnMallItemBuyAck += OnMallItemBuyAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnMallItemBuyAck -= OnMallItemBuyAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnMallItemPurchaseReq(MallItemID, PurchaseCount);
        }

        void OnMallItemBuyAck(MallItemPurchaseAck ack)
        {
            Result = ack.Result;
            if (ack.Result == -100)
            {
                ReturnToLoginByDirtyData();
                return;
            }
            // Every result except -100 marks success, including nonzero codes, so callers must
            // read Result rather than rely on isSuccess alone.
            isSuccess = true;
            Stop();
        }
    }

    public class MesshallMealReqNetTask : NetworkTransactionTask
    {
        /// <summary>
        /// Sent as the request's only argument; it must be set before Start because the constructor
        /// takes nothing.
        /// </summary>
        public bool IsLunch;
        public MesshallMealAck Msg;

        public MesshallMealReqNetTask() : base(typeof(MesshallMealReqNetTask).Name) { }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnMesshallMealAck += OnMesshallMealAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnMesshallMealAck -= OnMesshallMealAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnMesshallHaveMealReq(IsLunch);
        }

        void OnMesshallMealAck(MesshallMealAck ack)
        {
            // Msg is kept before the checks, so the caller can read the reply's code whichever
            // branch runs.
            Msg = ack;
            if (ack.Result == -100)
            {
                ReturnToLoginByDirtyData();
                return;
            }
            isSuccess = ack.Result == 0;
            Stop();
        }
    }

    public class MonthVIPDailyBonusReqNetTask : NetworkTransactionTask
    {
        public MonthVIPBounusAck Msg;

        /// <summary>
        /// Takes no input; the bonus request carries no arguments.
        /// </summary>
        public MonthVIPDailyBonusReqNetTask() : base(typeof(MonthVIPDailyBonusReqNetTask).Name) { }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnMonthVIPBonusAck += OnMonthVIPBonusAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnMonthVIPBonusAck -= OnMonthVIPBonusAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnMonthVIPBonusReq();
        }

        void OnMonthVIPBonusAck(MonthVIPBounusAck ack)
        {
            // Follows the shared rule: -100 returns to login, Result 0 succeeds, and any other
            // code stops as failed.
            Msg = ack;
            if (ack.Result == -100)
            {
                ReturnToLoginByDirtyData();
                return;
            }
            isSuccess = ack.Result == 0;
            Stop();
        }
    }

    public class MysteryBussinessShopListReqTask : NetworkTransactionTask
    {
        /// <summary>
        /// Holds the leave time from the latest shop list ack; it stays at default(DateTime) until
        /// one arrives.
        /// </summary>
        public DateTime MysteryBussinessmanLevaeTime;

        public MysteryBussinessShopListReqTask() : base(typeof(MysteryBussinessShopListReqTask).Name) { }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnShopListAck += OnShopListAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnShopListAck -= OnShopListAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnMysteryBussinessShopListReq();
        }

        void OnShopListAck(ShopListAck ack)
        {
            // The ack's value is taken as ticks by the DateTime(long) constructor, with
            // unspecified Kind; a value of 0 gives DateTime.MinValue. No Result is checked, so any
            // shop list ack succeeds.
            MysteryBussinessmanLevaeTime = new DateTime(ack.MysteryBussinessmanLeaveTime);
            isSuccess = true;
            Stop();
        }
    }

    public class MysteryBussinessmanForeverSummonReqNetTask : NetworkTransactionTask
    {
        /// <summary>
        /// Raw code of the summon reply; it is set before the -100 branch, so it is available in
        /// every case.
        /// </summary>
        public int Result;

        public MysteryBussinessmanForeverSummonReqNetTask() : base(typeof(MysteryBussinessmanForeverSummonReqNetTask).Name) { }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnMysteryBussinessmanForeverSummonAck += OnMysteryBussinessmanForeverSummonAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnMysteryBussinessmanForeverSummonAck -= OnMysteryBussinessmanForeverSummonAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnMysteryBussinessmanForeverSummonReq();
        }

        void OnMysteryBussinessmanForeverSummonAck(MysteryBussinessmanForeverSummonAck ack)
        {
            // Only the code is kept, not the whole ack, so the caller can tell outcomes apart by
            // Result alone.
            Result = ack.Result;
            if (ack.Result == -100)
            {
                ReturnToLoginByDirtyData();
                return;
            }
            isSuccess = ack.Result == 0;
            Stop();
        }
    }

    public class OnTreasureHuntDetailInfoNetTask : NetworkTransactionTask
    {
        /// <summary>
        /// Takes no input; its only job is to wait for the detail ack.
        /// </summary>
        public OnTreasureHuntDetailInfoNetTask() : base(typeof(OnTreasureHuntDetailInfoNetTask).Name) { }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnTreasureHuntDetailInfoAck += OnTreasureHuntDetailInfoAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnTreasureHuntDetailInfoAck -= OnTreasureHuntDetailInfoAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnTreasureHuntDetailInfoReq();
        }

        void OnTreasureHuntDetailInfoAck(TreasureHuntDetailInfoAck ack)
        {
            // Any detail ack counts as success; its content is not kept here.
            isSuccess = true;
            Stop();
        }
    }

    public class PlayerLevelProfitGetReqNetTask : NetworkTransactionTask
    {
        private int _index;
        public PlayerLevelProfitGetAck Msg;

        /// <summary>
        /// The index is fixed at construction and sent with the profit request.
        /// </summary>
        public PlayerLevelProfitGetReqNetTask(int index) : base(typeof(PlayerLevelProfitGetReqNetTask).Name)
        {
            _index = index;
        }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnPlayerLevelProfitGetAck += OnPlayerLevelProfitGetAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnPlayerLevelProfitGetAck -= OnPlayerLevelProfitGetAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnPlayerLevelProfitGetReq(_index);
        }

        void OnPlayerLevelProfitGetAck(PlayerLevelProfitGetAck ack)
        {
            // Same outcome rule as the other reward tasks: only Result 0 succeeds, and -100 leaves
            // through ReturnToLoginByDirtyData without Stop.
            Msg = ack;
            if (ack.Result == -100)
            {
                ReturnToLoginByDirtyData();
                return;
            }
            isSuccess = ack.Result == 0;
            Stop();
        }
    }

    public class RechargeBonusOpenReqNetTask : NetworkTransactionTask
    {
        /// <summary>
        /// A public input here, not a constructor argument as in the consume and daily reward
        /// tasks, so it must be set before Start.
        /// </summary>
        public int AchieveNum;
        public RechargeActiveGiftBoxOpenAck Msg;

        public RechargeBonusOpenReqNetTask() : base(typeof(RechargeBonusOpenReqNetTask).Name) { }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnRechargeActiveGiftBoxOpenAck += OnRechargeActiveGiftBoxOpenAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnRechargeActiveGiftBoxOpenAck -= OnRechargeActiveGiftBoxOpenAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnRechargeActiveInfoGiftBoxOpenReq(AchieveNum);
        }

        void OnRechargeActiveGiftBoxOpenAck(RechargeActiveGiftBoxOpenAck ack)
        {
            // Msg holds the whole box-open ack for the caller whatever its code.
            Msg = ack;
            if (ack.Result == -100)
            {
                ReturnToLoginByDirtyData();
                return;
            }
            isSuccess = ack.Result == 0;
            Stop();
        }
    }

    public class ShortTermRechargeBonusOpenReqNetTask : NetworkTransactionTask
    {
        /// <summary>
        /// Also a public field that must be set before Start; it is sent unchanged with the
        /// short-term box-open request.
        /// </summary>
        public int AchieveNum;
        public ShortTermRechargeActiveGiftBoxOpenAck Msg;

        public ShortTermRechargeBonusOpenReqNetTask() : base(typeof(ShortTermRechargeBonusOpenReqNetTask).Name) { }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnShortTermRechargeActiveGiftBoxOpenAck += OnShortTermRechargeActiveGiftBoxOpenAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnShortTermRechargeActiveGiftBoxOpenAck -= OnShortTermRechargeActiveGiftBoxOpenAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnShortTermRechargeActiveInfoGiftBoxOpenReq(AchieveNum);
        }

        void OnShortTermRechargeActiveGiftBoxOpenAck(ShortTermRechargeActiveGiftBoxOpenAck ack)
        {
            // Only Result 0 succeeds; any nonzero code other than -100 still stops the task, with
            // Msg holding the reply.
            Msg = ack;
            if (ack.Result == -100)
            {
                ReturnToLoginByDirtyData();
                return;
            }
            isSuccess = ack.Result == 0;
            Stop();
        }
    }

    public class TimeLimitedSRGachaRankInfoReqNetTask : NetworkTransactionTask
    {
        /// <summary>
        /// Takes no input and keeps no reply; the rank data is left to other listeners on the
        /// context.
        /// </summary>
        public TimeLimitedSRGachaRankInfoReqNetTask() : base(typeof(TimeLimitedSRGachaRankInfoReqNetTask).Name) { }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnTimeLimitedRankInfoAck += OnTimeLimitedRankInfoAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnTimeLimitedRankInfoAck -= OnTimeLimitedRankInfoAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnTimeLimitedGachaRankInfoReq();
        }

        void OnTimeLimitedRankInfoAck(TimeLimitedGachaRankInfoAck ack)
        {
            // There is no Result check, so any rank info ack ends the task with success.
            isSuccess = true;
            Stop();
        }
    }

    public class TimeLimitedScoreRewardReqNetTask : NetworkTransactionTask
    {
        private int _rewardIndex;
        public TimeLimitedScoreRewardAck Msg;

        public TimeLimitedScoreRewardReqNetTask(int rewardIndex) : base(typeof(TimeLimitedScoreRewardReqNetTask).Name)
        {
            // The reward index is fixed at construction and sent unchanged.
            _rewardIndex = rewardIndex;
        }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnTimeLimitedScoreRewardAck += OnTimeLimitedScoreRewardAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnTimeLimitedScoreRewardAck -= OnTimeLimitedScoreRewardAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnTimeLimitedScoreRewardReq(_rewardIndex);
        }

        /// <summary>
        /// Unlike most reward tasks here, there is no -100 branch: every reply sets Msg and stops,
        /// succeeding only on Result 0.
        /// </summary>
        void OnTimeLimitedScoreRewardAck(TimeLimitedScoreRewardAck ack)
        {
            Msg = ack;
            isSuccess = ack.Result == 0;
            Stop();
        }
    }

    public class TimeLimitedSRGachaReqNetTask : NetworkTransactionTask
    {
        /// <summary>
        /// Chooses the draw mode sent in the request; it must be set before Start.
        /// </summary>
        public bool IsContinuousGacha;
        public TimeLimitedGachaAck Msg;

        public TimeLimitedSRGachaReqNetTask() : base(typeof(TimeLimitedSRGachaReqNetTask).Name) { }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnTimeLimitedGachaAck += OnTimeLimitedGachaAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnTimeLimitedGachaAck -= OnTimeLimitedGachaAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnTimeLimitedGachaReq(IsContinuousGacha);
        }

        void OnTimeLimitedGachaAck(TimeLimitedGachaAck ack)
        {
            // Msg is kept before the -100 check, so the caller sees the reply even when the client
            // returns to login.
            Msg = ack;
            if (ack.Result == -100)
            {
                ReturnToLoginByDirtyData();
                return;
            }
            isSuccess = ack.Result == 0;
            Stop();
        }
    }

    public class TreasureHuntStepMoveReqNetTask : NetworkTransactionTask
    {
        private int _stepMoveNum;
        public TreasureHuntStepMoveAck Msg;

        public TreasureHuntStepMoveReqNetTask(int stepMoveNum) : base(typeof(TreasureHuntStepMoveReqNetTask).Name)
        {
            // The step count is fixed at construction and sent as the first request argument.
            _stepMoveNum = stepMoveNum;
        }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnTreasureHuntStepMoveAck += OnTreasureHuntStepMoveAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnTreasureHuntStepMoveAck -= OnTreasureHuntStepMoveAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            // The second request argument is always false from this task.
            GameClient.instance.playerContext.OnTreasureHuntStepMoveReq(_stepMoveNum, false);
        }

        void OnTreasureHuntStepMoveAck(TreasureHuntStepMoveAck ack)
        {
            // No -100 check: a nonzero Result stops the task as failed, with Msg kept for the
            // caller.
            Msg = ack;
            isSuccess = ack.Result == 0;
            Stop();
        }
    }

    public class VIPProfitGiftGetReqNetTask : NetworkTransactionTask
    {
        public VIPProfitGiftGetAck Msg;

        /// <summary>
        /// Takes no input; the gift request carries no arguments.
        /// </summary>
        public VIPProfitGiftGetReqNetTask() : base(typeof(VIPProfitGiftGetReqNetTask).Name) { }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnVIPProfitGiftGetAck += OnVIPProfitGiftGetAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnVIPProfitGiftGetAck -= OnVIPProfitGiftGetAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnVIPProfitGiftGetReq();
        }

        void OnVIPProfitGiftGetAck(VIPProfitGiftGetAck ack)
        {
            // Msg is stored first, then the usual rule applies: -100 returns to login, 0 succeeds,
            // and anything else fails.
            Msg = ack;
            if (ack.Result == -100)
            {
                ReturnToLoginByDirtyData();
                return;
            }
            isSuccess = ack.Result == 0;
            Stop();
        }
    }

    public class VIPProfitQualificateBuyReqNetTask : NetworkTransactionTask
    {
        private bool _isFirstStage;
        public VIPProfitQualificateBuyAck Msg;

        public VIPProfitQualificateBuyReqNetTask(bool isFirstStage) : base(typeof(VIPProfitQualificateBuyReqNetTask).Name)
        {
            // The stage flag is fixed at construction and sent as the request's only argument.
            _isFirstStage = isFirstStage;
        }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnVIPProfitQualificateBuyAck += OnVIPProfitQualificateBuyAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnVIPProfitQualificateBuyAck -= OnVIPProfitQualificateBuyAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnVIPProfitQualificateBuyReq(_isFirstStage);
        }

        void OnVIPProfitQualificateBuyAck(VIPProfitQualificateBuyAck ack)
        {
            // Msg keeps the buy reply for the caller; only Result 0 counts as success.
            Msg = ack;
            if (ack.Result == -100)
            {
                ReturnToLoginByDirtyData();
                return;
            }
            isSuccess = ack.Result == 0;
            Stop();
        }
    }
}
