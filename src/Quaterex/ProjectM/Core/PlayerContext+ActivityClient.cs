/*
 * Keeps the client-side state for several reward and event features (consumption rebates, daily
 * recharge, level profit, fight-power gifts, mess hall, monthly VIP, recharge gift boxes, remind
 * list, first-week recharge, discount mall and timed gacha) and exchanges request and
 * acknowledgement messages with the server. Each Req method builds a protocol message and sends it
 * through _serverConnection, and only logs if the send fails. Each Ack handler copies the server's
 * data into an activity context object or a property, derives a state per reward tier, and then
 * raises the matching event if anyone subscribed. Reward acks update lists that an earlier info
 * ack filled, and they look up entries by list index, so the info ack has to arrive first. The
 * open checks compare these stored values with CurrentServerTime, and the tier states also depend
 * on bjLevel and fightPower.
 */
using System;
using System.Collections.Generic;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Protocol;
using Quaterex.ProjectM.LibClient;
using UnityEngine;

namespace Quaterex.ProjectM.Core
{
    public partial class PlayerContext : IClientEventHandler
    {
        #region ConsumeActivityClient

        //======================
        //  消费返利活动
        //======================

        // 服务器消息 处理
        public void OnConsumeActivityInfoAck(ConsumeActiveInfoAck msg)
        {
            //更改状态及数据
            ConsumeActivityCtx.CurrentActivityId = msg.ActiveId;
            // new DateTime(long) reads the value as ticks (100-nanosecond units since 0001-01-01),
            // so StartTime and EndTime have to arrive in tick units for the open check to compare
            // correctly with CurrentServerTime.
            ConsumeActivityCtx.ActivityStartTime = new DateTime(msg.StartTime);
            ConsumeActivityCtx.ActivityEndTime = new DateTime(msg.EndTime);
            ConsumeActivityCtx.TotalConsumeNum = msg.ConsumeTotalNum;
            // The info list is replaced wholesale, and the state list is rebuilt right after so
            // that state index i always describes gift entry i.
            ConsumeActivityCtx.ActivityGiftBoxInfoList.Clear();
            ConsumeActivityCtx.ActivityGiftBoxInfoList.AddRange(msg.GiftList);
            ConsumeActivityCtx.ActivityGiftBoxStateList.Clear();
            // Example: with TotalConsumeNum 500 and tiers of AchieveNum 300, 800 and 200 where the
            // 200 tier is taken, the states come out as TAKE_ABLE, UNI_MPLEMENT and TAKEN.
            for (int i = 0; i < ConsumeActivityCtx.ActivityGiftBoxInfoList.Count; i++)
            {
                // The taken flag is checked before the amount, so a claimed tier stays TAKEN even
                // if the total now meets its threshold.
                if (ConsumeActivityCtx.ActivityGiftBoxInfoList[i].IsTaken)
                {
                    ConsumeActivityCtx.ActivityGiftBoxStateList.Add(RechargeActivityStatus.GiftBox_TAKEN);
                    continue;
                }

                // The comparison is strict, so a total equal to AchieveNum (500 against 500)
                // already counts as reached and becomes TAKE_ABLE.
                if (ConsumeActivityCtx.TotalConsumeNum < ConsumeActivityCtx.ActivityGiftBoxInfoList[i].AchieveNum)
                {
                    ConsumeActivityCtx.ActivityGiftBoxStateList.Add(RechargeActivityStatus.GiftBox_UNI_MPLEMENT);
                }
                else
                {
                    ConsumeActivityCtx.ActivityGiftBoxStateList.Add(RechargeActivityStatus.GiftBox_TAKE_ABLE);
                }
            }
            // 推送服务器消息
            if (EventOnConsumeActivityInfoAck != null)
                EventOnConsumeActivityInfoAck(msg);
        }

        //消费返利领取回复
        public void OnConsumeAcitivityRewardBoxOpenAck(ConsumeActiveRewardAck msg)
        {
            // Local state changes only on OK, but the event below fires on every result so that
            // subscribers also see failures.
            if (msg.Result == (int) ErrorCodes.OK)
            {
                //设置档次为已经领取
                for (int i = 0; i < ConsumeActivityCtx.ActivityGiftBoxInfoList.Count; i++)
                {
                    // Tiers are matched by their AchieveNum value, not by position. Only the first
                    // match is updated, and if no tier matches, nothing changes.
                    if (ConsumeActivityCtx.ActivityGiftBoxInfoList[i].AchieveNum == msg.AchieveNum)
                    {
                        ConsumeActivityCtx.ActivityGiftBoxInfoList[i].IsTaken = true;
                        // The same index i is written into the state list, which depends on both
                        // lists having been built in parallel by the info ack.
                        ConsumeActivityCtx.ActivityGiftBoxStateList[i] = RechargeActivityStatus.GiftBox_TAKEN;
                        break;
                    }
                }
            }
            // 推送服务器消息
            if (EventOnConsumeActivityRewardBoxOpenAck != null)
                EventOnConsumeActivityRewardBoxOpenAck(msg);
        }

        // 向服务器请求消费返利活动信息
        public void OnCumulativeConsumeInfoReq()
        {
            ConsumeActiveInfoReq dataType = new ConsumeActiveInfoReq();
            // A false return from SendMessage is only logged. The caller gets no result and
            // nothing is retried.
            if (!_serverConnection.SendMessage(dataType))
            {
                Debug.LogError("PlayerContext SendMessage RechargeActiveInfoReq fail");
            }
        }

        // 向服务器请求领取消费礼盒
        public void OnCumulativeConsumeRewardBoxOpenReq(int _achieveNum)
        {
            ConsumeActiveRewardReq dataType = new ConsumeActiveRewardReq();
            // The tier to claim is identified by its AchieveNum threshold, the same key the reward
            // ack later uses to find the tier.
            dataType.AchieveNum = _achieveNum;
            if (!_serverConnection.SendMessage(dataType))
            {
                Debug.LogError("PlayerContext SendMessage ConsumeActiveRewardReq fail");
            }
        }

        //检测消费返利活动是否开放
        public bool IsConsumeActivityOpen()
        {
            // An id of 0 means there is no activity. Both time bounds are inclusive, so the
            // activity counts as open at exactly its start and end ticks.
            return (ConsumeActivityCtx.CurrentActivityId != 0 && ((CurrentServerTime >= ConsumeActivityCtx.ActivityStartTime) && (CurrentServerTime <= ConsumeActivityCtx.ActivityEndTime)));
        }
        #endregion

        #region DailyRechargeActivityClient

        //======================
        //  每日充值礼
        //======================

        //每日递增礼包活动信息
        private void OnDailyRechargInfoAck(DailyRechargeActiveInfoAck DailyRechargeInfoAck)
        {
            // The id is stored before the zero check so that IsOpenDailyRechargeReward sees 0 and
            // reports closed.
            DailyRechargeActivityCtx.CurrentActivityId = DailyRechargeInfoAck.ActiveId;
            // With no active activity the times and gift lists are left as they were from any
            // earlier ack. Subscribers are still notified so the UI can react to the closed state.
            if (DailyRechargeInfoAck.ActiveId == 0)
            {
                if (EventOnDailyRechargeInfoAck != null)
                {
                    EventOnDailyRechargeInfoAck(DailyRechargeInfoAck);
                }
                return;
            }

            DailyRechargeActivityCtx.CurrentActivityId = DailyRechargeInfoAck.ActiveId;
            // DailyRechargeNum plays the role the total amount plays in the other activities: each
            // tier's threshold is compared against it.
            DailyRechargeActivityCtx.DailyRechargeNum = DailyRechargeInfoAck.DailyRechargeNum;
            DailyRechargeActivityCtx.ActivityStartTime = new DateTime(DailyRechargeInfoAck.StartTime);
            DailyRechargeActivityCtx.ActivityEndTime = new DateTime(DailyRechargeInfoAck.EndTime);
            DailyRechargeActivityCtx.ActivityRewardBoxInfoList.Clear();
            DailyRechargeActivityCtx.ActivityRewardBoxInfoList.AddRange(DailyRechargeInfoAck.GiftList);
            DailyRechargeActivityCtx.ActivityRewardBoxStateList.Clear();
            // The states are derived by the same rules as the consumption activity: taken first,
            // then a strict less-than check against the threshold.
            for (int i = 0; i < DailyRechargeActivityCtx.ActivityRewardBoxInfoList.Count; i++)
            {
                if (DailyRechargeActivityCtx.ActivityRewardBoxInfoList[i].IsTaken)
                {
                    DailyRechargeActivityCtx.ActivityRewardBoxStateList.Add(RechargeActivityStatus.GiftBox_TAKEN);
                    continue;
                }

                // Example: with DailyRechargeNum 60, a tier needing 60 is TAKE_ABLE and a tier
                // needing 100 is UNI_MPLEMENT.
                if (DailyRechargeActivityCtx.DailyRechargeNum < DailyRechargeActivityCtx.ActivityRewardBoxInfoList[i].AchieveNum)
                {
                    DailyRechargeActivityCtx.ActivityRewardBoxStateList.Add(RechargeActivityStatus.GiftBox_UNI_MPLEMENT);
                }
                else
                {
                    DailyRechargeActivityCtx.ActivityRewardBoxStateList.Add(RechargeActivityStatus.GiftBox_TAKE_ABLE);
                }
            }

            // 推送服务器消息
            if (EventOnDailyRechargeInfoAck != null)
                EventOnDailyRechargeInfoAck(DailyRechargeInfoAck);
        }

        //领取奖励
        private void OnDailyRechargeRewardAck(DailyRechargeActiveRewardAck DailyRechargeRewardAck)
        {
            // As with the other reward acks, only an OK result marks the tier, while the event
            // fires on every result.
            if (DailyRechargeRewardAck.Result == (int)ErrorCodes.OK)
            {
                //设置档次为已经领取
                for (int i = 0; i < DailyRechargeActivityCtx.ActivityRewardBoxInfoList.Count; i++)
                {
                    // The AchieveNum echoed in the ack picks the tier, and i indexes both the info
                    // list and the state list.
                    if (DailyRechargeActivityCtx.ActivityRewardBoxInfoList[i].AchieveNum == DailyRechargeRewardAck.AchieveNum)
                    {
                        DailyRechargeActivityCtx.ActivityRewardBoxInfoList[i].IsTaken = true;
                        DailyRechargeActivityCtx.ActivityRewardBoxStateList[i] = RechargeActivityStatus.GiftBox_TAKEN;
                        break;
                    }
                }
            }
            // 推送服务器消息
            if (EventOnDailyRechargeRewardAck != null)
                EventOnDailyRechargeRewardAck(DailyRechargeRewardAck);
          
        }

        // 向服务器请求每日递增礼包请求
        public void OnDailyRechargeInfoReq()
        {
            DailyRechargeActiveInfoReq dataType = new DailyRechargeActiveInfoReq();
            // Sends the request with no payload. If the send fails, the error is only logged.
            if (!_serverConnection.SendMessage(dataType))
            {
                Debug.LogError("PlayerContext SendMessage OnDailyRechargeInfoReq fail");
            }
        }


        // 向服务器请求领取每日递增礼包 领取请求
        public void OnDailyRechargeRewardReq(int achieveNum)
        {
            DailyRechargeActiveRewardReq dataType = new DailyRechargeActiveRewardReq();
            dataType.AchieveNum = achieveNum;
            if (!_serverConnection.SendMessage(dataType))
            {
                Debug.LogError("PlayerContext SendMessage OnDailyRechargeInfoReq fail");
            }
        }

        //检测每日递增礼包活动是否开放
        public bool IsOpenDailyRechargeReward()
        {
            // Same open rule as the consumption activity: a non-zero id and a server time within
            // the inclusive start and end bounds.
            return (DailyRechargeActivityCtx.CurrentActivityId != 0 && ((CurrentServerTime >= DailyRechargeActivityCtx.ActivityStartTime) && (CurrentServerTime <= DailyRechargeActivityCtx.ActivityEndTime)));
        }

        #endregion

        #region DoubleProfitClient

        //=============
        //  限时翻倍
        //=============
        public void OnPlayerLevelProfitInfoAck(PlayerLevelProfitInfoAck msg)
        {
            // 构造限时翻倍活动信息
            BiaoJuProfitInfoList.Clear();

            // Config entries are read by consecutive index from 0 until the loader returns null,
            // so a gap in the indices ends the list early.
            var idx = 0;
            while (true)
            {
                // The list index equals the config index. OnPlayerLevelProfitGetAck and the
                // request's Index field rely on that match.
                ConfPlayerLevelProfit conf = LogicDataHelper.ConfigDataLoader.GetPlayerLevelProfitInfoByIndex(idx);
                if (conf == null)
                    break;

                // The taken flags are packed as bits. Indices 0 to 63 read ProfitTaken and index
                // 64 onward read ProfitTaken64 at idx minus 64. Example: ProfitTaken 5 (binary
                // 101) marks indices 0 and 2 as taken, and index 70 reads bit 6 of ProfitTaken64.
                int state = (idx < 64) ? (int)((msg.ProfitTaken >> idx) & 1L) : (int)((msg.ProfitTaken64 >> (idx - 64)) & 1L);
                // State codes: 0 means locked because bjLevel is below NeedLevel, 1 means taken,
                // and 2 means claimable. The level check wins over the taken bit.
                if (bjLevel < conf.NeedLevel)
                {
                    BiaoJuProfitInfoList.Add(new PlayerLevelProfitInfo(conf, 0));
                }
                else if (state == 1)
                {
                    BiaoJuProfitInfoList.Add(new PlayerLevelProfitInfo(conf, 1));
                }
                else
                {
                    BiaoJuProfitInfoList.Add(new PlayerLevelProfitInfo(conf, 2));
                }

                // The index advances only after the entry is added, so list positions stay aligned
                // with config indices.
                idx++;
            }

            // 推送服务器消息
            if (EventOnPlayerLevelProfitInfoAck != null)
            {
                EventOnPlayerLevelProfitInfoAck(msg);
            }
        }

        /// <summary>
        /// Recomputes the states in place on the list built by OnPlayerLevelProfitInfoAck rather
        /// than rebuilding it from config. An empty list stays empty.
        /// </summary>
        public void OnPlayerLevelProfitGetAck(PlayerLevelProfitGetAck msg)
        {
            // Only a successful claim refreshes the states. A failure leaves them as they were but
            // still notifies subscribers.
            if (msg.Result == (int)ErrorCodes.OK)
            {
                for (int i = 0; i < BiaoJuProfitInfoList.Count; ++i)
                {
                    PlayerLevelProfitInfo info = BiaoJuProfitInfoList[i];
                    // Uses the same bit layout as the info ack, with position i serving as the
                    // config index.
                    int stateValue = (i < 64) ? (int)((msg.ProfitTaken >> i) & 1L) : (int)((msg.ProfitTaken64 >> (i - 64)) & 1L);
                    // The level check runs again here, so if bjLevel has changed, a taken bit
                    // cannot make a locked entry show as taken.
                    if (bjLevel < info.ProfitConfig.NeedLevel)
                    {
                        info.State = 0;
                    }
                    else
                    {
                        // Any set bit gives 1 (taken), and a clear bit gives 2 (claimable).
                        info.State = stateValue == 1 ? 1 : 2;
                    }
                }
            }

            // 推送服务器消息
            if (EventOnPlayerLevelProfitGetAck != null)
            {
                EventOnPlayerLevelProfitGetAck(msg);
            }
        }

        // 向服务器请求翻倍活动信息
        public void OnPlayerLevelProfitInfoReq()
        {
            PlayerLevelProfitInfoReq dataType = new PlayerLevelProfitInfoReq();
            if (!_serverConnection.SendMessage(dataType))
            {
                Debug.LogError("PlayerContext SendMessage PlayerLevelProfitInfoReq fail");
            }
        }

        // 向服务器请求领取等级收益
        public void OnPlayerLevelProfitGetReq(int index)
        {
            PlayerLevelProfitGetReq dataType = new PlayerLevelProfitGetReq();
            // Index is the entry's position in BiaoJuProfitInfoList, which is the same as its
            // config index.
            dataType.Index = index;
            if (!_serverConnection.SendMessage(dataType))
            {
                Debug.LogError("PlayerContext SendMessage PlayerLevelProfitGetReq fail");
            }
        }

        /// <summary>
        /// Moves entries from locked (0) to claimable (2) once newLevel reaches their NeedLevel. It
        /// never changes taken or claimable entries and never locks anything.
        /// </summary>
        private void UpdateBiaoJuProfitInfoForLevelUp(int newLevel)
        {
            foreach (var info in BiaoJuProfitInfoList)
            {
                // Entries that are already taken (1) or claimable (2) are left alone.
                if (info.State != 0) continue; // 不是锁定状态

                // The comparison is inclusive. Example: NeedLevel 10 unlocks at newLevel 10 but
                // not at 9.
                if (newLevel >= info.ProfitConfig.NeedLevel)
                {
                    info.State = 2; // 可领取
                }
            }
        }

        #endregion

        #region FightPowerGiftClient

        //返回或者设置是否能领取战力礼包
        public bool IsHasNewFightPowerGift { get; private set; }

        //======================
        //  翻倍战力礼包
        //======================

        #region 战力礼包协议回调方法

        /// <summary>
        /// 战力礼包信息推送
        /// </summary>
        /// <param name="fightPowerGiftInfoNtf">战力礼包信息推送协议体</param>
        private void OnFightPowerGfitInfoNtf(FightPowerGiftInfoNtf fightPowerGiftInfoNtf)
        {
            //获取战力礼包配置信息并修改状态信息
            var fightPowerGiftConfMap = LogicDataHelper.ConfigDataLoader.GetFightPowerGiftMap();
            // The list is rebuilt from config on every push, and every entry starts at state 0
            // until UpdateFightPowerGiftTaken applies the taken mask.
            FightPowerGiftInfoList.Clear();

            // Bit i of the taken mask is applied to the i-th entry in the order this loop visits
            // the config map's values, so that enumeration order decides which bit belongs to
            // which gift.
            foreach (var conf in fightPowerGiftConfMap.Values)
            {
                var contentId = conf.ContentId;
                // Each gift carries the static box looked up by its ContentId, so the box content
                // travels with the entry.
                var box = LogicDataHelper.ConfigDataLoader.GetStaticBoxInfo(contentId);
                FightPowerGiftInfo info = new FightPowerGiftInfo(conf, 0,box);
                FightPowerGiftInfoList.Add(info);
            }
            // This push updates the states but raises no event. Only OnFightPowerGiftAck notifies
            // subscribers.
            UpdateFightPowerGiftTaken(fightPowerGiftInfoNtf.PlayerFightPowerGiftTaken);
        }

        /// <summary>
        /// 获取战力礼包结果回调方法
        /// </summary>
        /// <param name="fightPowerGiftAck">战力礼包Ack协议体</param>
        private void OnFightPowerGiftAck(FightPowerGiftAck fightPowerGiftAck)
        {
            // 设置领取状态
            UpdateFightPowerGiftTaken(fightPowerGiftAck.PlayerFightPowerGiftTaken);
            //通知UI界面刷新
            if (EventOnFightPowerGiftAck != null)
                EventOnFightPowerGiftAck(fightPowerGiftAck);
        }

        #endregion


        /// <summary>
        /// 向服务器请求战力礼包领取
        /// </summary>
        /// <param name="index">领取档次</param>
        public void OnFightPowerGiftReq(int index)
        {
            FightPowerGiftReq dataType = new FightPowerGiftReq();
            dataType.Index = index;
            if (!_serverConnection.SendMessage(dataType))
            {
                Debug.LogError("PlayerContext SendMessage OnFightPowerGiftReq fail");
            }
        }

        // 刷新本地战力礼包状态
        private void UpdateFightPowerGiftTaken(long playerFightPowerGiftTaken)
        {
            for (int i = 0; i < FightPowerGiftInfoList.Count; ++i)
            {
                var info = FightPowerGiftInfoList[i];
                // Example: a mask of 6 (binary 110) marks entries 1 and 2 as taken and entry 0 as
                // not taken.
                int stateValue = (int)((playerFightPowerGiftTaken >> i) & 1L);
                // Gifts whose FightPower requirement is above the player's current fightPower are
                // locked (0) whatever their bit says.
                if (fightPower < info.ConfPlayerFightPowerGift.FightPower)
                {
                    info.State = 0;
                }
                else
                {
                    // Uses the same codes as the level profit entries: 1 for taken, 2 for
                    // claimable.
                    info.State = stateValue == 1 ? 1 : 2;
                }
            }
        }

        #endregion

        #region MesshallClient

        //======================
        //  餐厅
        //======================

        #region 餐厅协议回调方法

        /// <summary>
        /// 餐厅信息查询回调方法
        /// </summary>
        /// <param name="msg">餐厅信息查询回调协议体</param>
        public void OnMesshallInfoAck(MesshallInfoAck msg)
        {
            //保存数据
            IsLunchFinished = msg.FinishedLunch;
            // Both meal flags are overwritten from the server. The next step sets NextDayZeroTime
            // to midnight after the current server date, so a server time of 15:30 gives 00:00 of
            // the following day.
            IsSupperFinished = msg.FinishedSupper;
            //更新凌晨刷新数据
            NextDayZeroTime = CurrentServerTime.Date.AddDays(1);
            // 推送服务器消息
            if (EventOnMesshallInfoAck != null)
                EventOnMesshallInfoAck(msg);
        }

        /// <summary>
        /// 就餐回调方法
        /// </summary>
        /// <param name="msg">就餐回调协议体</param>
        public void OnMesshallMealAck(MesshallMealAck msg)
        {
            //设定就餐状态
            if (msg.Result == 0)
            {
                // Success is tested here as Result == 0. Each flag that the ack sets is marked
                // finished, and a false flag never clears a meal that is already finished.
                if (msg.IsLunch)
                {
                    IsLunchFinished = true;
                }
                // This is a separate check, so one ack can mark lunch and supper together.
                if (msg.IsSupper)
                {
                    IsSupperFinished = true;
                }
            }
            // 推送服务器消息
            if (EventOnMesshallMealAck != null)
                EventOnMesshallMealAck(msg);
        }

        #endregion

        // 向服务器请求餐厅信息
        public void OnMesshallInfoReq()
        {
            MesshallInfoReq dataType = new MesshallInfoReq();
            if (!_serverConnection.SendMessage(dataType))
            {
                Debug.LogError("PlayerContext SendMessage MesshallInfoReq fail");
            }
        }

        // 向服务器请求就餐
        public void OnMesshallHaveMealReq(bool _isLunch)
        {
            MesshallMealReq dataType = new MesshallMealReq();
            // The request carries only the IsLunch flag and has no separate supper field.
            dataType.IsLunch = _isLunch;
            if (!_serverConnection.SendMessage(dataType))
            {
                Debug.LogError("PlayerContext SendMessage MesshallMealReq fail");
            }
        }

        //是否上午用过餐
        public bool IsLunchFinished { get; private set; }

        //是否下午用过餐
        public bool IsSupperFinished { get; private set; }

        //下个第二天开始时间
        private DateTime NextDayZeroTime { get; set; }

        #endregion

        #region MonthVIPInfo

        //======================
        //  月度VIP卡
        //======================

        #region 月度VIP协议回调方法

        /// <summary>
        /// 月度VIP信息查询请求回调方法
        /// </summary>
        /// <param name="msg">月度VIP信息查询请求回调协议体</param>
        public void OnMonthVIPInfoAck(MonthVIPInfoAck msg)
        {
            //保存信息
            MonthVIPExpireDayNum = msg.MonthVIPExpireDay;
            // The bonus list is cleared and refilled from the message, keeping the server's order.
            MonthVIPDailyBonus.Clear();
            foreach (var item in msg.Bonus)
            {
                MonthVIPDailyBonus.Add(item);
            }
            // The today-taken flag comes straight from the server, so a fresh info ack can reset
            // it after a day change.
            IsTodayMonthVIPBonusTaken = msg.IsTodayBounsTaken;
            // 推送服务器消息
            if (EventOnMonthVIPInfoAck != null)
                EventOnMonthVIPInfoAck(msg);
        }

        /// <summary>
        /// 领取月度VIP奖励回调方法
        /// </summary>
        /// <param name="msg">领取月度VIP奖励回调协议体</param>
        public void OnMonthVIPBonusAck(MonthVIPBounusAck msg)
        {
            //保存信息
            if (msg.Result == 0)
            {
                // On success the ack carries the full bonus list again, so it replaces the local
                // list instead of appending to it.
                MonthVIPDailyBonus.Clear();
                foreach (var item in msg.Bonus)
                {
                    MonthVIPDailyBonus.Add(item);
                }
                // Set locally on success without waiting for the next info ack.
                IsTodayMonthVIPBonusTaken = true;
            }
            // 推送服务器消息
            if (EventOnMonthVIPBonusAck != null)
                EventOnMonthVIPBonusAck(msg);
        }

        #endregion

        // 向服务器请求月度VIP信息
        public void OnMonthVIPInfoReq()
        {
            MonthVIPInfoReq dataType = new MonthVIPInfoReq();
            if (!_serverConnection.SendMessage(dataType))
            {
                Debug.LogError("PlayerContext SendMessage MonthVIPInfoReq fail");
            }
        }

        // 向服务器请求领取月度VIP奖励
        public void OnMonthVIPBonusReq()
        {
            MonthVIPBounusReq dataType = new MonthVIPBounusReq();
            if (!_serverConnection.SendMessage(dataType))
            {
                Debug.LogError("PlayerContext SendMessage MonthVIPBounusReq fail");
            }
        }

        //月度VIP剩余时间
        public int MonthVIPExpireDayNum { get; private set; }

        //月度VIP是否领取今天奖励
        public bool IsTodayMonthVIPBonusTaken { get; private set; }

        #endregion

        #region RechargeActivity

        //======================
        //  累笛礼包
        //======================

        #region 累笛礼包协议回调方法

        /// <summary>
        /// 累笛礼包信息查询请求回调方法
        /// </summary>
        /// <param name="msg">累笛礼包信息查询请求回调协议体</param>
        public void OnRechargeActiveInfoAck(RechargeActiveInfoAck msg)
        {
            //更改状态及数据
            RechargeActivityCtx.CurrentActivityId = msg.ActiveId;
            // The times are converted from ticks the same way as in the other activities.
            RechargeActivityCtx.ActivityStartTime = new DateTime(msg.StartTime);
            RechargeActivityCtx.ActivityEndTime = new DateTime(msg.EndTime);
            RechargeActivityCtx.TotalRechargeNum = msg.RechargeTotalNum;
            RechargeActivityCtx.ActiveGiftBoxInfoList.Clear();
            // The info list and the state list are rebuilt together, index for index.
            RechargeActivityCtx.ActiveGiftBoxInfoList.AddRange(msg.GiftBoxList);
            RechargeActivityCtx.ActiveGiftBoxStateList.Clear();
            for (int i = 0; i < RechargeActivityCtx.ActiveGiftBoxInfoList.Count; i++)
            {
                // In this activity the taken flag is IsOpen, and a set flag makes the entry TAKEN
                // before the amount is checked.
                if (RechargeActivityCtx.ActiveGiftBoxInfoList[i].IsOpen)
                {
                    RechargeActivityCtx.ActiveGiftBoxStateList.Add(RechargeActivityStatus.GiftBox_TAKEN);
                    continue;
                }

                // Example: with TotalRechargeNum 1000, a tier needing 1000 is TAKE_ABLE and one
                // needing 2000 is UNI_MPLEMENT.
                if (RechargeActivityCtx.TotalRechargeNum < RechargeActivityCtx.ActiveGiftBoxInfoList[i].AchieveNum)
                {
                    RechargeActivityCtx.ActiveGiftBoxStateList.Add(RechargeActivityStatus.GiftBox_UNI_MPLEMENT);
                }
                else
                {
                    RechargeActivityCtx.ActiveGiftBoxStateList.Add(RechargeActivityStatus.GiftBox_TAKE_ABLE);
                }
            }
            // 推送服务器消息
            if (EventOnRechargeActiveInfoAck != null)
                EventOnRechargeActiveInfoAck(msg);
        }

        /// <summary>
        /// 累笛礼包领取请求结果回调方法
        /// </summary>
        /// <param name="msg">累笛礼包领取请求结果回调协议体</param>
        public void OnRechargeActiveGiftBoxOpenAck(RechargeActiveGiftBoxOpenAck msg)
        {
            // Only an OK result marks the box opened. The event fires on every result.
            if (msg.Result == (int) ErrorCodes.OK)
            {
                //设置档次为已经领取
                for (int i = 0; i < RechargeActivityCtx.ActiveGiftBoxInfoList.Count; i++)
                {
                    // Uses the first tier whose AchieveNum matches the ack. If none matches, no
                    // entry changes.
                    if (RechargeActivityCtx.ActiveGiftBoxInfoList[i].AchieveNum == msg.AchieveNum)
                    {
                        RechargeActivityCtx.ActiveGiftBoxInfoList[i].IsOpen = true;
                        // Depends on the state list being parallel to the info list, which the
                        // info ack guarantees.
                        RechargeActivityCtx.ActiveGiftBoxStateList[i] = RechargeActivityStatus.GiftBox_TAKEN;
                        break;
                    }
                }
            }
            // 推送服务器消息
            if (EventOnRechargeActiveGiftBoxOpenAck != null)
                EventOnRechargeActiveGiftBoxOpenAck(msg);
        }

        #endregion

        // 向服务器请求累笛礼包请求
        public void OnRechargeActiveInfoReq()
        {
            RechargeActiveInfoReq dataType = new RechargeActiveInfoReq();
            // Sends the request with no payload. If the send fails, the error is only logged.
            if (!_serverConnection.SendMessage(dataType))
            {
                Debug.LogError("PlayerContext SendMessage RechargeActiveInfoReq fail");
            }
        }

        // 向服务器请求领取累笛礼包 领取请求
        public void OnRechargeActiveInfoGiftBoxOpenReq(int _achieveNum)
        {
            RechargeActiveGiftBoxOpenReq dataType = new RechargeActiveGiftBoxOpenReq();
            // The tier is chosen by its AchieveNum threshold.
            dataType.AchieveNum = _achieveNum;
            if (!_serverConnection.SendMessage(dataType))
            {
                Debug.LogError("PlayerContext SendMessage RechargeActiveGiftBoxOpenReq fail");
            }
        }

        #endregion

        #region RemindActivity

        //======================
        //  推荐活动
        //======================

        #region 推荐活动协议回调方法

        /// <summary>
        /// 推荐活动回调方法
        /// </summary>
        /// <param name="msg">推荐活动回调协议体</param>
        public void OnRemindActivityInfoAck(ActivityRemindInfoAck msg)
        {
            //保存数据
            RemindActivityCtx.RemindActivityInfoList = msg.ActiveList;
            //推送
            if (EventOnRemindActivityInfoAck != null)
                EventOnRemindActivityInfoAck(msg);
        }

        #endregion

        // 向服务器请求推荐活动
        public void OnRemindActivityInfoReq()
        {
            // Sends the request with no payload. If the send fails, the error is only logged.
            ActivityRemindInfoReq dataType = new ActivityRemindInfoReq();
            if (!_serverConnection.SendMessage(dataType))
            {
                Debug.LogError("PlayerContext SendMessage ActivityRemindInfoReq fail");
            }
        }

        // 检测是否有活动要推送
        public bool IsRemindActivityOpen()
        {
            // Returns false when no list has been stored or when the stored list is empty, and
            // true otherwise.
            return (RemindActivityCtx.RemindActivityInfoList != null && RemindActivityCtx.RemindActivityInfoList.Count != 0);
        }

        #endregion

        #region ShortTimeRechargeActivity

        //======================
        //  首周推荐
        //======================

        #region 首周推荐协议回调方法

        /// <summary>
        /// 首周推荐回调方法
        /// </summary>
        /// <param name="msg">首周推荐回调协议体</param>
        public void OnShortTermRechargeActiveInfoAck(ShortTermRechargeActiveInfoAck msg)
        {
            //更改状态及数据
            ShortTermRechargeActivityCtx.CurrentActivityId = msg.ActiveId;
            // Tick conversion, as in the recharge activity, feeds the stored start and end times.
            ShortTermRechargeActivityCtx.ActivityStartTime = new DateTime(msg.StartTime);
            ShortTermRechargeActivityCtx.ActivityEndTime = new DateTime(msg.EndTime);
            ShortTermRechargeActivityCtx.TotalRechargeNum = msg.RechargeTotalNum;
            ShortTermRechargeActivityCtx.ActiveGiftBoxInfoList.Clear();
            ShortTermRechargeActivityCtx.ActiveGiftBoxInfoList.AddRange(msg.GiftBoxList);
            ShortTermRechargeActivityCtx.ActiveGiftBoxStateList.Clear();
            for (int i = 0; i < ShortTermRechargeActivityCtx.ActiveGiftBoxInfoList.Count; i++)
            {
                // Uses the same derivation as the recharge gift boxes: IsOpen means TAKEN, then a
                // strict less-than check against TotalRechargeNum.
                if (ShortTermRechargeActivityCtx.ActiveGiftBoxInfoList[i].IsOpen)
                {
                    ShortTermRechargeActivityCtx.ActiveGiftBoxStateList.Add(RechargeActivityStatus.GiftBox_TAKEN);
                    continue;
                }

                if (ShortTermRechargeActivityCtx.TotalRechargeNum < ShortTermRechargeActivityCtx.ActiveGiftBoxInfoList[i].AchieveNum)
                {
                    ShortTermRechargeActivityCtx.ActiveGiftBoxStateList.Add(RechargeActivityStatus.GiftBox_UNI_MPLEMENT);
                }
                else
                {
                    ShortTermRechargeActivityCtx.ActiveGiftBoxStateList.Add(RechargeActivityStatus.GiftBox_TAKE_ABLE);
                }
            }

            // 推送服务器消息
            if (EventOnShortTermRechargeActiveInfoAck != null)
                EventOnShortTermRechargeActiveInfoAck(msg);
        }

        /// <summary>
        /// 首周推荐领取回调方法
        /// </summary>
        /// <param name="msg">首周推荐领取回调协议体</param>
        public void OnShortTermRechargeActiveGiftBoxOpenAck(ShortTermRechargeActiveGiftBoxOpenAck msg)
        {
            // Only an OK result updates local state. Subscribers are notified on every result.
            if (msg.Result == (int) ErrorCodes.OK)
            {
                //设置档次为已经领取
                for (int i = 0; i < ShortTermRechargeActivityCtx.ActiveGiftBoxInfoList.Count; i++)
                {
                    // The tier is matched by AchieveNum, only the first match is updated, and
                    // index i is reused for the state list.
                    if (ShortTermRechargeActivityCtx.ActiveGiftBoxInfoList[i].AchieveNum == msg.AchieveNum)
                    {
                        ShortTermRechargeActivityCtx.ActiveGiftBoxInfoList[i].IsOpen = true;
                        ShortTermRechargeActivityCtx.ActiveGiftBoxStateList[i] = RechargeActivityStatus.GiftBox_TAKEN;
                        break;
                    }
                }
            }
            // 推送服务器消息
            if (EventOnShortTermRechargeActiveGiftBoxOpenAck != null)
            {
                EventOnShortTermRechargeActiveGiftBoxOpenAck(msg);
            }
        }

        #endregion

        // 向服务器请求首周推荐请求
        public void OnShortTermRechargeActiveInfoReq()
        {
            ShortTermRechargeActiveInfoReq dataType = new ShortTermRechargeActiveInfoReq();
            // Sends the request with no payload. If the send fails, the error is only logged.
            if (!_serverConnection.SendMessage(dataType))
            {
                Debug.LogError("PlayerContext SendMessage ShortTermRechargeActiveInfoReq fail");
            }
        }

        // 向服务器请求领取首周推荐 领取请求
        public void OnShortTermRechargeActiveInfoGiftBoxOpenReq(int _achieveNum)
        {
            ShortTermRechargeActiveGiftBoxOpenReq dataType = new ShortTermRechargeActiveGiftBoxOpenReq();
            // The tier is chosen by its AchieveNum threshold, just as in the recharge request.
            dataType.AchieveNum = _achieveNum;
            if (!_serverConnection.SendMessage(dataType))
            {
                Debug.LogError("PlayerContext SendMessage ShortTermRechargeActiveGiftBoxOpenReq fail");
            }
        }

        #endregion

        #region TimeLimitedDiscoutiClient

        //======================
        //  限时折扣礼包
        //======================
        #region 限时折扣协议回调方法

        /// <summary>
        /// 限时折扣礼包购买回调方法
        /// </summary>
        /// <param name="msg">限时折扣礼包购买回调协议体</param>
        public void OnTimeLimitedDiscountItemBuyAck(TimeLimitedScoreRewardAck msg)
        {
        }

        #endregion

        // 向服务器请求限时折扣信息
        public void OnTimeLimitedDiscountInfoReq()
        {
            MallItemListReq dataType = new MallItemListReq();
            // Discount information is fetched through the general mall item list request, filtered
            // by the discount mall type.
            dataType.MallItemType = (int) MallItemType.MALLTYPE_DISCOUNT;
            if (!_serverConnection.SendMessage(dataType))
            {
                Debug.LogError("PlayerContext SendMessage OnTimeLimitedDiscountInfoReq fail");
            }
        }

        // 向服务器请求购买限时折扣礼包
        public void OnTimeLimitedDiscountItemPurchaseReq(int itemId)
        {
            MallItemPurchaseReq dataType = new MallItemPurchaseReq();
            // A purchase is a plain mall purchase identified only by the item id.
            dataType.MallItemId = itemId;
            if (!_serverConnection.SendMessage(dataType))
            {
                Debug.LogError("PlayerContext SendMessage TimeLimitedGachaReq fail");
            }
        }

        /// <summary>
        /// Both times have private setters, and IsTimeLimitedDiscountActivityOpen reads them.
        /// </summary>
        public DateTime TimeLimitedDiscountStartTime { get; private set; }
        public DateTime TimeLimitedDiscountEndTime { get; private set; }

        //检测是否开放
        public bool IsTimeLimitedDiscountActivityOpen()
        {
            // Unlike the other open checks there is no activity id test here: the result depends
            // only on the inclusive time window.
            return ((CurrentServerTime >= TimeLimitedDiscountStartTime) && (CurrentServerTime <= TimeLimitedDiscountEndTime));
        }

        #endregion

        #region TimeLimitedGachaActivity

        //======================
        //  限时神窖活动
        //======================

        #region 限时扭蛋活动协议回调方法

        /// <summary>
        /// 限时扭蛋活动信息查询回调方法
        /// </summary>
        /// <param name="msg">限时扭蛋活动信息查询回调协议体</param>
        public void OnTimeLimitedGachaInfoAck(TimeLimitedGachaInfoAck msg)
        {
            // When the server reports the activity closed, only this flag changes. Every other
            // gacha field keeps its previous value.
            IsTimeLimitedGachaOpen = msg.IsOpen;
            if (IsTimeLimitedGachaOpen)
            {
                // The times are stored as raw long values with no DateTime conversion, unlike the
                // other activities.
                TimeLimitedGachaStartTime = msg.StartTime;
                TimeLimitedGachaEndTime = msg.EndTime;
                // The card list, rank list and score reward list are each cleared and refilled
                // from the message in the server's order.
                TimeLimitedGachaCardList.Clear();
                foreach (int card in msg.SuperGachaCardList)
                {
                    TimeLimitedGachaCardList.Add(card);
                }
                TimeLimitedPlayerRank = msg.Rank;
                TimeLimitedPlayerScore = msg.Score;
                TimeLimitedGachaRankList.Clear();
                foreach (ProScoreRank scoreRank in msg.RankList)
                {
                    TimeLimitedGachaRankList.Add(scoreRank);
                }

                // The score rewards are replaced as a whole list, so the earlier list is dropped.
                TimeLimitedGachaScoreRewardList.Clear();

                foreach (TimeLimitedGachaInfoAck.ScoreReward scoreReward in msg.BonusBox)
                {
                    TimeLimitedGachaScoreRewardList.Add(scoreReward);
                }

                // The counters and the next free-count time are refreshed only on this open path.
                TimeLimitedGachaRewardDesc = msg.RankRewardDesc;
                TimeLimitedGachaSRBurstCount = msg.SuperRareGachaOutBurstCount;
                TimeLimitedGachaCountLeft = msg.GachaCountLeft;
                // The next free-count time is kept as the raw long the server sent.
                TimeLimitedGachaNextFreeCountAddTime = msg.FreeGachaCountAddNextTime;
            }

            if (EventOnTimeLimitedGachaInfoAck != null)
                EventOnTimeLimitedGachaInfoAck(msg);
        }

        /// <summary>
        /// Refreshes only what a draw can change: the burst count, remaining count, next free time,
        /// rank, score and rank list. The card and reward lists stay as they are.
        /// </summary>
        public void OnTimeLimitedGachaAck(TimeLimitedGachaAck msg)
        {
            // On a non-OK result nothing is updated, but the event below still fires.
            if (msg.Result == (int) ErrorCodes.OK)
            {
                TimeLimitedGachaSRBurstCount = msg.SuperRareGachaOutBurstCount;
                TimeLimitedGachaCountLeft = msg.GachaCountLeft;
                TimeLimitedGachaNextFreeCountAddTime = msg.FreeGachaCountAddNextTime;
                TimeLimitedPlayerRank = msg.Rank;
                TimeLimitedPlayerScore = msg.Score;
                // The rank list is replaced, not merged.
                TimeLimitedGachaRankList.Clear();
                foreach (ProScoreRank scoreRank in msg.RankList)
                {
                    TimeLimitedGachaRankList.Add(scoreRank);
                }
            }

            if (EventOnTimeLimitedGachaAck != null)
            {
                EventOnTimeLimitedGachaAck(msg);
            }
        }

        /// <summary>
        /// Passes the message straight to subscribers and changes no local state.
        /// </summary>
        public void OnTimeLimitedScoreRewardAck(TimeLimitedScoreRewardAck msg)
        {
            if (EventOnTimeLimitedScoreRewardAck != null)
            {
                EventOnTimeLimitedScoreRewardAck(msg);
            }
        }

        /// <summary>
        /// The rank list is replaced with no result check, so an empty RankList empties the local
        /// ranking.
        /// </summary>
        public void OnTimeLimitedGachaRankInfoAck(TimeLimitedGachaRankInfoAck msg)
        {
            // Clear followed by AddRange keeps the server's order.
            TimeLimitedGachaRankList.Clear();
            TimeLimitedGachaRankList.AddRange(msg.RankList);
            if (EventOnTimeLimitedRankInfoAck != null)
            {
                EventOnTimeLimitedRankInfoAck(msg);
            }
        }

        #endregion

        //向服务器请求限时扭蛋活动信息

        public void OnTimeLimitedGachaInfoReq()
        {
            // Sends the request with no payload. If the send fails, the error is only logged.
            TimeLimitedGachaInfoReq dataType = new TimeLimitedGachaInfoReq();
            if (!_serverConnection.SendMessage(dataType))
            {
                Debug.LogError("PlayerContext SendMessage TimeLimitedGachaInfoReq fail");
            }
        }

        //向服务器请求限时扭蛋

        public void OnTimeLimitedGachaReq(bool _isContinuousGacha)
        {
            TimeLimitedGachaReq dataType = new TimeLimitedGachaReq();
            // The flag chooses between a single draw and a continuous draw, and the server works
            // out the result.
            dataType.IsContinuousGacha = _isContinuousGacha;
            if (!_serverConnection.SendMessage(dataType))
            {
                Debug.LogError("PlayerContext SendMessage TimeLimitedGachaReq fail");
            }
        }

        //向服务器请求限时扭蛋积分奖励领取

        public void OnTimeLimitedScoreRewardReq(int _idx)
        {
            TimeLimitedScoreRewardReq dataType = new TimeLimitedScoreRewardReq();
            // The reward is chosen by its index in the score reward list.
            dataType.RewardIndex = _idx;
            if (!_serverConnection.SendMessage(dataType))
            {
                Debug.LogError("PlayerContext SendMessage TimeLimitedScoreRewardReq fail");
            }
        }

        //向服务器请求限时扭蛋排名信息

        public void OnTimeLimitedGachaRankInfoReq()
        {
            TimeLimitedGachaRankInfoReq dataType = new TimeLimitedGachaRankInfoReq();
            // The reply's rank list replaces TimeLimitedGachaRankList in
            // OnTimeLimitedGachaRankInfoAck.
            if (!_serverConnection.SendMessage(dataType))
            {
                Debug.LogError("PlayerContext SendMessage TimeLimitedGachaRankInfoReq fail");
            }
        }

        //限定扭蛋开关
        public bool IsTimeLimitedGachaOpen { get; private set; }

        //限时扭蛋活动开始时间
        public long TimeLimitedGachaStartTime { get; private set; }

        //限时扭蛋活动结束时间
        public long TimeLimitedGachaEndTime { get; private set; }

        //玩家个人排名
        public int TimeLimitedPlayerRank { get; private set; }

        //玩家个人分数
        public int TimeLimitedPlayerScore { get; private set; }

        //排名奖励文字说明
        public string TimeLimitedGachaRewardDesc { get; private set; }

        //限时扭蛋SR保底计数
        public int TimeLimitedGachaSRBurstCount { get; private set; }

        //限时扭蛋剩余扭蛋免费计数器
        public int TimeLimitedGachaCountLeft { get; set; }

        //限时扭蛋免费计数自动奖励时间
        public long TimeLimitedGachaNextFreeCountAddTime { get; private set; }

        #endregion
    }
}
