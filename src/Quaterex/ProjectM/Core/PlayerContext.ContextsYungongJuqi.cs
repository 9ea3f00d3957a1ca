/*
 * Keeps client-side state for several activity and feature screens as nested holder classes, and
 * handles requests and replies for a two-stage VIP profit gift and the YungongJuqi activity. Each
 * request method builds one protocol message and sends it through _serverConnection; a failed send
 * is only logged and no local state changes. The matching ack handlers copy server fields into
 * shared state (YungongJuqiCtx or the VIP properties), usually only when the result code is a
 * success, and then raise the matching event in every case, so listeners also see failures. The
 * VIP helpers build per-day gift views from VIPProfitGiftList, which is split into two stages at a
 * configured day count. Standalone helpers give a sort order for MyTuple, look up fragment drop
 * details in config and player progress, and produce chat log text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Quaterex;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.LibClient;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Protocol;
using UnityEngine;
using Quaterex.ProjectM.ClientLogicData;

namespace Quaterex.ProjectM.Core
{
    public partial class PlayerContext : IClientEventHandler
    {
        /// <summary>
        /// Pairs one level-profit config row with an integer state. This class never reads the
        /// state; callers set and read it.
        /// </summary>
        public class PlayerLevelProfitInfo
        {
            public PlayerLevelProfitInfo(ConfPlayerLevelProfit config, int state)
            {
                ProfitConfig = config;
                State = state;
            }

            public ConfPlayerLevelProfit ProfitConfig { get; set; }

            public int State { get; set; }
        }

        #region 征程礼包
        /// <summary>
        /// Bundles a gift config, its static box config and a state value so one object can back a
        /// single gift entry.
        /// </summary>
        public class FightPowerGiftInfo
        {
            public FightPowerGiftInfo(ConfPlayerFightPowerGift config, int state, ConfStaticBox confStaticBox)
            {
                ConfPlayerFightPowerGift = config;

                ConfStaticBox = confStaticBox;

                State = state;
            }

            public ConfStaticBox ConfStaticBox { get; set; }

            public ConfPlayerFightPowerGift ConfPlayerFightPowerGift { get; set; }

            public int State { get; set; }
        }
        #endregion

        #region 补充游戏币
        /// <summary>
        /// Holds the last supplement ack as received, with no processing.
        /// </summary>
        public class GameMoneySupplementContext
        {
            public GameMoneySupplementAck context;
        }
        #endregion

        #region 每日充值

        /// <summary>
        /// Holds one daily recharge activity. Both lists start empty rather than null, so readers
        /// can iterate over them before any data arrives.
        /// </summary>
        public class DailyRechargeActivityContext
        {
            public int CurrentActivityId { get; set; }

            public DateTime ActivityStartTime { get; set; }

            public DateTime ActivityEndTime { get; set; }

            public int DailyRechargeNum { get; set; }

            public List<int> ActivityRewardBoxStateList =  new List<int>();

            public List<DailyRechargeActiveInfoAck.GiftInfo> ActivityRewardBoxInfoList =  new List<DailyRechargeActiveInfoAck.GiftInfo>();
        }
        #endregion

        #region 累计充值

        /// <summary>
        /// Same shape as the daily recharge holder, but it tracks a total recharge amount for the
        /// activity.
        /// </summary>
        public class RechargeActivityContext
        {
            public int CurrentActivityId { get; set; }

            public DateTime ActivityStartTime { get; set; }

            public DateTime ActivityEndTime { get; set; }

            public int TotalRechargeNum { get; set; }

            public List<int> ActiveGiftBoxStateList =  new List<int>();

            public List<RechargeActiveInfoAck.GiftBoxInfo> ActiveGiftBoxInfoList =  new List<RechargeActiveInfoAck.GiftBoxInfo>();
        }
        #endregion

        #region 短期充值

        /// <summary>
        /// Same shape as the cumulative recharge holder, built on the short-term protocol's
        /// GiftBoxInfo type.
        /// </summary>
        public class ShortTermRechargeActivityContext
        {
            public int CurrentActivityId { get; set; }

            public DateTime ActivityStartTime { get; set; }

            public DateTime ActivityEndTime { get; set; }

            public int TotalRechargeNum { get; set; }

            public List<int> ActiveGiftBoxStateList =  new List<int>();

            public List<ShortTermRechargeActiveInfoAck.GiftBoxInfo> ActiveGiftBoxInfoList =  new List<ShortTermRechargeActiveInfoAck.GiftBoxInfo>();
        }
        #endregion

        #region 累计消费

        /// <summary>
        /// Tracks a total consume amount, with gift box states and infos in lists that start empty.
        /// </summary>
        public class ConsumeActivityContext
        {
            public int CurrentActivityId { get; set; }

            public DateTime ActivityStartTime { get; set; }

            public DateTime ActivityEndTime { get; set; }

            public int TotalConsumeNum { get; set; }

            public List<int> ActivityGiftBoxStateList =  new List<int>();

            public List<ConsumeActiveInfoAck.GiftInfo> ActivityGiftBoxInfoList =  new List<ConsumeActiveInfoAck.GiftInfo>();
        }
        #endregion

        #region 活动关卡提示

        /// <summary>
        /// The list is not initialised, so it stays null until something assigns it; readers must
        /// check for null.
        /// </summary>
        public class RemindActivityContext
        {
            public List<ActivityRemindInfoAck.RemindItem> RemindActivityInfoList;
        }

        #endregion

        #region 宝藏奕游

        /// <summary>
        /// Holds the treasure hunt board and its counters. StepList holds the board cells in step
        /// order and is read through GetCheckerboardInfoByStep.
        /// </summary>
        public class TreasureHuntContext
        {
            public DateTime StartTime;

            public DateTime EndTime;

            public ItemType RewardItemType;

            public int RewardItemId;
            public int CurrentStep;
            public int LastStep;
            public int CurrentFood;

            public int FreeRefreshNumLeft;

            public int GoldRefreshNum;

            public string RewardItemIconPath;

            public string RewardItemName;

            public bool RewardItemIsFragment;

            public List<ConfTreasureHuntCheckerboardInfo> StepList =  new List<ConfTreasureHuntCheckerboardInfo>();

            /// <summary>
            /// Resets only the two times and the step list. Counters such as CurrentStep,
            /// CurrentFood and the reward fields keep their values until they are overwritten.
            /// </summary>
            public void ClernContex()
            {
                StartTime = DateTime.MinValue;
                EndTime = DateTime.MinValue;
                StepList.Clear();
            }

            /// <summary>
            /// Steps are 1-based: step 1 returns StepList[0] and step Count returns the last cell.
            /// Step 0, a negative step or a step past the end returns null instead of throwing.
            /// </summary>
            public ConfTreasureHuntCheckerboardInfo GetCheckerboardInfoByStep(int step)
            {
                ConfTreasureHuntCheckerboardInfo value = null;
                if (step < 1 || step > StepList.Count)
                {
                    return value;
                }
                value = StepList[step - 1];
                return value;
            }
        }
        #endregion

        #region 工会信息
        /// <summary>
        /// Holds guild data for the current player. needLoadRes and the title flag are raised here
        /// and cleared by whoever consumes them.
        /// </summary>
        public class GuildContext
        {
            public string guildId;
            public  List<ProGuildBriefInfo> proGuildBriefInfoList;
            public bool needLoadRes = false;

            /// <summary>
            /// When both the old and the new detail are non-null, needLoadRes becomes true if any
            /// old member is missing from the new MemberList. For example, old {A,B} and new {A,C}
            /// sets it because B is gone. The first assignment, or assigning null, never sets the
            /// flag, and the setter never clears it.
            /// </summary>
            public ProGuildDetailInfo proGuildDetailInfo
            {
                get { return mProGuildDetaiInfo; }
                set
                {
                    if (mProGuildDetaiInfo != null && value != null)
                    {
                        foreach (ProGuildMemberInfo guildMemberInfo in mProGuildDetaiInfo.MemberList)
                        {
                            if (!value.MemberList.Contains(guildMemberInfo))
                            {
                                needLoadRes = true;
                                break;
                            }
                        }
                    }

                    mProGuildDetaiInfo = value;
                }
            }
            private ProGuildDetailInfo mProGuildDetaiInfo;
            private GuildTitle mGuildTitle;

            /// <summary>
            /// The getter recomputes the title only while isNeedUpdateGuildTitleInfo is true. It
            /// clears the flag first, then takes TitleId from the member whose Name equals the
            /// player's bjName. If nobody matches, the previous title is kept. When the flag is
            /// set, proGuildDetailInfo must be non-null.
            /// </summary>
            public GuildTitle guildTitle
            {
                get
                {
                    if (isNeedUpdateGuildTitleInfo)
                    {
                        isNeedUpdateGuildTitleInfo = false;
                        foreach (ProGuildMemberInfo guildMemberInfo in proGuildDetailInfo.MemberList)
                        {
                            if (guildMemberInfo.Name == GameClient.instance.playerContext.bjName)
                            {
                                mGuildTitle = (GuildTitle)guildMemberInfo.TitleId;
                            }
                        }
                    }
                    return  mGuildTitle;
                }
                set
                {
                    mGuildTitle = value;
                }
            }

            /// <summary>
            /// Starts true, so the first read of guildTitle computes the title from the member
            /// list. Setting guildTitle directly does not change this flag.
            /// </summary>
            public bool isNeedUpdateGuildTitleInfo = true;
            public int releasePrayBuyCount = 1;
            public int todayPrayBuyCount;
            public int GITokenHandIn = 0;

            public  List<ProGuildInstanceInfo> guildPveChapterList = new List<ProGuildInstanceInfo>();
            public ProGuildInstanceInfo lastGuildInstanceInfo = null;
            public ProGuildInstanceLevelInfo lastGuildInstanceLevelInfo = null;
        }

        #endregion 

        #region 奇遇
        /// <summary>
        /// The two price fields are read from config in field initialisers, so the config loader
        /// must already be loaded when this context is constructed.
        /// </summary>
        public class MysteryBussinessmanContext
        {
            public DateTime LeaveTime = DateTime.MinValue;
            public int ForeverBuyPrice = LogicDataHelper.ConfigDataLoader.GetConfigableConst(ConfigableConstId.ConstMyseryBussinessmarForeverBuyPrice).Value;
            public int ForeverBuyVIPLevel = LogicDataHelper.ConfigDataLoader.GetConfigableConst(ConfigableConstId.ConstMyseryBussinessmarForeverBuyVIPLevel).Value;
            public IEnumerable<KeyValuePair<int, ConfMysteryBussinessman>> confMysteryBussinessman;
            bool isLeave = false;
            /// <summary>
            /// When the player context and its MysteryBussinessmanCtx exist, the getter recomputes
            /// the value as LeaveTime earlier than CurrentServerTime. It reads the global context's
            /// LeaveTime, not necessarily this instance's. Otherwise it returns the last stored or
            /// assigned value.
            /// </summary>
            public bool IsLeave
            {
                get
                {
                    if (GameClient.instance.playerContext != null && GameClient.instance.playerContext.MysteryBussinessmanCtx != null)
                        isLeave = GameClient.instance.playerContext.MysteryBussinessmanCtx.LeaveTime < GameClient.instance.playerContext.CurrentServerTime;
                    return isLeave;
                }
                set { isLeave = value; }
            }

            List<ProDropItemInfo> mShowItemList;

            /// <summary>
            /// Built on the first read: it keeps config entries with PreviewSortId of 0 or more,
            /// sorts them with sortMysteryBussinessmanItemInfo, and turns each one into a
            /// ProDropItemInfo with type, id and count. Later reads return the cached list.
            /// Assigning null forces a rebuild on the next read, and building also stores the
            /// config map in confMysteryBussinessman.
            /// </summary>
            public List<ProDropItemInfo> ShowItemList
            {
                get
                {
                    if (mShowItemList == null)
                    {
                        mShowItemList = new List<ProDropItemInfo>();

                        confMysteryBussinessman = LogicDataHelper.ConfigDataLoader.GetMysteryMysteryBussinessmanMap();
                        List<ConfMysteryBussinessman> confList = new List<ConfMysteryBussinessman>();
                        foreach (var pairs in confMysteryBussinessman)
                        {
                            if (pairs.Value.PreviewSortId >= 0)
                                confList.Add(pairs.Value);
                        }
                        confList.Sort(sortMysteryBussinessmanItemInfo);
                        foreach (var mysBussi in confList)
                        {
                            ProDropItemInfo proDropItemInfo = new ProDropItemInfo();
                            proDropItemInfo.Type = (int) mysBussi.ItemType;
                            proDropItemInfo.Id = mysBussi.ItemId;
                            proDropItemInfo.Num = mysBussi.ItemNum;

                            mShowItemList.Add(proDropItemInfo);
                        }
                    }
                    return mShowItemList;
                }
                set { mShowItemList = value; }
            }

            List<int> showCardIDList;

            /// <summary>
            /// Built once from four config constants, in this fixed order: first online, ten
            /// minutes, one minute, thirty seconds. There is no setter, so the list is fixed for
            /// the life of this context.
            /// </summary>
            public List<int> ShowCardIDList
            {
                get
                {
                    if (showCardIDList == null)
                    {
                        showCardIDList = new List<int>()
                        {
                            LogicDataHelper.ConfigDataLoader.GetConfigableConst(ConfigableConstId.MysteryBussinessmanFirstOnline).Value,
                            LogicDataHelper.ConfigDataLoader.GetConfigableConst(ConfigableConstId.MysteryBussinessmanTenMinute).Value,
                            LogicDataHelper.ConfigDataLoader.GetConfigableConst(ConfigableConstId.MysteryBussinessmanOneMinute).Value,
                            LogicDataHelper.ConfigDataLoader.GetConfigableConst(ConfigableConstId.MysteryBussinessmanThirtySecond).Value
                        };
                    }
                    return showCardIDList;
                }
            }
        }
        #endregion

        #region 森盟快递
        /// <summary>
        /// A plain per-slot record. SFExpressContext below stores the protocol type
        /// ProSFExpressTaskSlotInfo, not this class.
        /// </summary>
        public class SFExpressTaskSlotInfo
        {
            public int InfoIndex;
            public int State;
            public int TaskId;
            public  List<UInt64> CardInsIdList;
            public UInt64 CompleteTime;
            public int CompleteStar;
            public  List<ProDropItemInfo> ItemGet;
        }

        /// <summary>
        /// Refresh counters and the task list and slot list. Both lists start empty.
        /// </summary>
        public class SFExpressContext
        {
            public int GoldRefreshNum;
            public int FreeReffreshNumLeft;
            public  List<int> TaskList  = new List<int>();
            public  List<ProSFExpressTaskSlotInfo> SFExpressTaskSlotInfoList = new List<ProSFExpressTaskSlotInfo>();
        }
        #endregion

        #region 精彩活动 
        #region 游功局气

        /// <summary>
        /// Most fields mirror the server. StateChange, ZhenqiSlotAdd and IsCritical describe only
        /// the latest select result and are reset by OnYungongJuqiInfoAck. ZhenqiOverflowValue is
        /// written only by a successful select ack.
        /// </summary>
        public class YungongJuqiContext
        {
            public int ActiveCountLeft;
            public int CurrentState;
            public int XiuLianDanStateCount;
            public int StateLeftRounds;
            public int ActiveCountPurchaseNum;
            public int ContentRefreshNum;
            public int ZhenqiSlotCurrValue;
            public int ZhenqiSlotMaxValue;
            public int ZhenqiOverflowValue;

            public bool StateChange;
            public int ZhenqiSlotAdd;
            public bool IsCritical;

            public  List<int> ContentList = new List<int>();
        }
        #endregion

        #region 利润返还VIP

        /// <summary>
        /// A display view of one VIP profit day. IsReceivable is only set to true by
        /// GetResidualVIPProfitGiftList, for the first unclaimed gift.
        /// </summary>
        public class VIPProfitGiftInfo
        {
            public VIPProfitGiftInfo(int indexDay, ProDropItemInfo giftContent, bool isReceivable, bool isFirstStage)
            {
                IndexDay = indexDay;
                GiftContent = giftContent;
                IsReceivable = isReceivable;
                IsFirstStageGift = isFirstStage;
            }

            /// <summary>
            /// Formats the day with the string table template. Days above 7 have 7 taken off, so
            /// day 9 shows as 2 and day 7 shows as 7.
            /// </summary>
            public string GetGiftIndexDayInfo()
            {
                ConfStringTable confStringTable = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_VIPProfitIndexDayInfo", string.Empty);
                return string.Format(confStringTable.Value, IndexDay > 7 ? IndexDay - 7 : IndexDay);
            }

            public int IndexDay { get; set; }

            public ProDropItemInfo GiftContent { get; set; }

            public bool IsReceivable { get; set; }

            public bool IsFirstStageGift { get; set; }

        }

        /// <summary>
        /// Updates the three VIP flags only when the result is SUCCESS. The event is raised either
        /// way, so the UI can react to a failed purchase.
        /// </summary>
        private void OnVIPProfitQualificateBuyAck(VIPProfitQualificateBuyAck ack)
        {
            if (ack.Result == (int) VIPPorfitQualificateResult.SUCCESS)
            {
                HasTakeTodayVIPProfitReward = ack.HasTakeRewardToday;
                FirstStageVIP = ack.FirstStageVIP;
                SecondStageVIP = ack.SecondStageVIP;
            }

            // call back
            if (EventOnVIPProfitQualificateBuyAck != null)
                EventOnVIPProfitQualificateBuyAck(ack);
        }


        /// <summary>
        /// One entry per profit day. The first VIPFirstStageProfitKeepDays entries (indices 0 to
        /// K-1) are the first stage and the rest are the second. The helpers below index into it
        /// directly, so it must be filled first.
        /// </summary>
        public  List<VIPProfitProfitInfoAck.GiftInfo> VIPProfitGiftList { get; private set;}
        public bool HasTakeTodayVIPProfitReward { get; private set;}

        public bool FirstStageVIP { get; private set;}

        public bool SecondStageVIP { get; private set;}

        /// <summary>
        /// Read from config on every access rather than cached.
        /// </summary>
        public int VIPFirstStageProfitKeepDays
        {
            get
            {
                ConfConfigableConst confConst = LogicDataHelper.ConfigDataLoader.GetConfigableConst(ConfigableConstId.ConstVIPFirstStageProfitMaxDays);
                return confConst.Value;
            }
        }

        /// <summary>
        /// Only sends the request; the reply is handled by its ack handler. A failed send is logged
        /// and nothing else happens.
        /// </summary>
        public void OnVIPProfitProfitInfoReq()
        {
            VIPProfitProfitInfoReq req = new VIPProfitProfitInfoReq();

            // server request
            if (!_serverConnection.SendMessage(req))
            {
                Debug.LogError("PlayerContext SendMessage OnVIPProfitProfitInfoReq fail");
            }
        }

        /// <summary>
        /// Sends a claim request with no parameters; any state change waits for the server reply.
        /// </summary>
        public void OnVIPProfitGiftGetReq()
        {
            VIPProfitGiftGetReq req = new VIPProfitGiftGetReq();

            // server request
            if (!_serverConnection.SendMessage(req))
            {
                Debug.LogError("PlayerContext SendMessage VIPProfitGiftGetReq fail");
            }

        }

        /// <summary>
        /// isFirstStage chooses which stage the server is asked to sell.
        /// </summary>
        public void OnVIPProfitQualificateBuyReq(bool isFirstStage)
        {
            VIPProfitQualificateBuyReq req = new VIPProfitQualificateBuyReq();
            req.FirstStage = isFirstStage;

            // server request
            if (!_serverConnection.SendMessage(req))
            {
                Debug.LogError("PlayerContext SendMessage VIPProfitQualificateBuyReq fail");
            }
        }

        /// <summary>
        /// True whenever the first stage has not yet been bought.
        /// </summary>
        public bool IsEnoughToBuyFirstStageGift()
        {
            return !FirstStageVIP;
        }

        /// <summary>
        /// True only when the second stage is not bought, the last first-stage gift (index K-1) is
        /// taken, and the first second-stage gift (index K) is not. With K = 7 it checks index 6
        /// taken and index 7 untaken. The list needs at least K+1 entries.
        /// </summary>
        public bool IsEnoughToBuySecondStageGift()
        {
            return !SecondStageVIP && VIPProfitGiftList[VIPFirstStageProfitKeepDays - 1].IsTaken && !VIPProfitGiftList[VIPFirstStageProfitKeepDays].IsTaken;
        }


        /// <summary>
        /// Lists the unclaimed gifts of the current stage. If the last first-stage gift is taken
        /// the window is indices K to Count-1, otherwise it is 0 to K-1. Each listed gift gets the
        /// server IndexDay plus 1, and only the first unclaimed gift can be marked receivable.
        /// </summary>
        public  List<VIPProfitGiftInfo> GetResidualVIPProfitGiftList()
        {
            List<VIPProfitGiftInfo> residualList = new List<VIPProfitGiftInfo>();

            int firstIndex;
            int indexLimit;
            VIPProfitGiftInfo tempGiftInfo = null;

            // The stage choice rests only on whether index K-1 is taken, not on which stages were
            // bought.
            if (VIPProfitGiftList[VIPFirstStageProfitKeepDays - 1].IsTaken)
            {
                firstIndex = VIPFirstStageProfitKeepDays;
                indexLimit = VIPProfitGiftList.Count;
            }
            else
            {
                firstIndex = 0;
                indexLimit = VIPFirstStageProfitKeepDays;
            }

            for (int i = firstIndex; i < indexLimit; i++)
            {
                VIPProfitProfitInfoAck.GiftInfo giftInfo = VIPProfitGiftList[i];

                if (giftInfo.IsTaken == false)
                {
                    // The stage flag comes from the list position (i < K), not from the shifted
                    // IndexDay.
                    VIPProfitGiftInfo profitGiftInfo = new VIPProfitGiftInfo(giftInfo.IndexDay + 1, giftInfo.GiftContent, false, i < VIPFirstStageProfitKeepDays);
                    residualList.Add(profitGiftInfo);

                    if (tempGiftInfo == null)
                        tempGiftInfo = profitGiftInfo;
                }
            }

            // Nothing is receivable once today's reward has been taken, or when the window has no
            // unclaimed gift.
            if (tempGiftInfo != null && !HasTakeTodayVIPProfitReward)
            {
                // Compares the shifted day with K. With K = 7, shifted day 3 needs FirstStageVIP,
                // and shifted day 10 needs SecondStageVIP.
                if (tempGiftInfo.IndexDay <= VIPFirstStageProfitKeepDays && FirstStageVIP)
                {
                    tempGiftInfo.IsReceivable = true;
                }
                else if (tempGiftInfo.IndexDay > VIPFirstStageProfitKeepDays && SecondStageVIP)
                {
                    tempGiftInfo.IsReceivable = true;
                }
            }

            return residualList;
        }

        /// <summary>
        /// Wraps the last entry of the list with both flags false. Unlike the residual list,
        /// IndexDay is passed here without the +1.
        /// </summary>
        public VIPProfitGiftInfo GetFinalVIPProfitGift()
        {
            VIPProfitProfitInfoAck.GiftInfo giftInfo = VIPProfitGiftList[VIPProfitGiftList.Count - 1];

            return new VIPProfitGiftInfo(giftInfo.IndexDay, giftInfo.GiftContent, false, false);
        }

        /// <summary>
        /// The feature counts as open until the last day's gift is taken; the list must not be
        /// empty.
        /// </summary>
        public bool IsOpenVIPProfit()
        {
            return VIPProfitGiftList[VIPProfitGiftList.Count - 1].IsTaken == false;
        }
        #endregion

        #region 游功局气

        /// <summary>
        /// A full refresh from the server. It overwrites the counters and content, and resets the
        /// select-only fields (StateChange, ZhenqiSlotAdd, IsCritical) so no stale select result
        /// shows. ZhenqiOverflowValue is not touched.
        /// </summary>
        public void OnYungongJuqiInfoAck(YungongJuqiInfoAck ack)
        {
            YungongJuqiCtx.ActiveCountLeft = ack.ActiveCountLeft;
            YungongJuqiCtx.ContentList.Clear();
            YungongJuqiCtx.ContentList.AddRange(ack.ContentList);

            YungongJuqiCtx.StateChange = false;
            YungongJuqiCtx.CurrentState = ack.State;
            YungongJuqiCtx.StateLeftRounds = ack.StateLeftRound;
            YungongJuqiCtx.XiuLianDanStateCount = ack.SelectXiulianDanStatusCount;
            YungongJuqiCtx.ZhenqiSlotAdd = 0;
            YungongJuqiCtx.IsCritical = false;
            YungongJuqiCtx.ActiveCountPurchaseNum = ack.ActiveCountPurchaseNum;
            YungongJuqiCtx.ContentRefreshNum = ack.ContentRefreshNum;

            YungongJuqiCtx.ZhenqiSlotCurrValue = ack.ZhenqiSlotCurrValue;
            YungongJuqiCtx.ZhenqiSlotMaxValue = ack.ZhenqiSlotMaxValue;

            // call back
            if (EventOnYungongJuqiInfoAck != null)
                EventOnYungongJuqiInfoAck(ack);
        }

        /// <summary>
        /// Both SUCCESS and BOX_OVERFLOW_SUCCESS apply the result. ZhenqiPoint is stored as the
        /// overflow value and the content list is replaced with the ack's ContentIdList.
        /// ContentRefreshNum and ActiveCountPurchaseNum are left unchanged.
        /// </summary>
        public void OnYungongJuqiSelectContentAck(YungongJuqiSelectContentAck ack)
        {
            if (ack.Result == (int) YungongJuqiSelectContentAck.ResultCode.SUCCESS || ack.Result == (int) YungongJuqiSelectContentAck.ResultCode.BOX_OVERFLOW_SUCCESS)
            {
                YungongJuqiCtx.ZhenqiOverflowValue = ack.ZhenqiPoint;

                YungongJuqiCtx.StateChange = ack.StateChange;
                YungongJuqiCtx.CurrentState = ack.State;
                YungongJuqiCtx.StateLeftRounds = ack.StateLeftRound;
                YungongJuqiCtx.XiuLianDanStateCount = ack.SelectXiulianDanStatusCount;
                YungongJuqiCtx.ZhenqiSlotAdd = ack.ZhenqiSlotAdd;
                YungongJuqiCtx.IsCritical = ack.IsCritical;
                YungongJuqiCtx.ZhenqiSlotCurrValue = ack.ZhenqiSlotCurrValue;
                YungongJuqiCtx.ZhenqiSlotMaxValue = ack.ZhenqiSlotMaxValue;
                YungongJuqiCtx.ActiveCountLeft = ack.ActiveCountLeft;

                YungongJuqiCtx.ContentList.Clear();
                YungongJuqiCtx.ContentList.AddRange(ack.ContentIdList);
            }

            // call back
            if (EventOnYungongJuqiSelectContentAck != null)
                EventOnYungongJuqiSelectContentAck(ack);
        }

        /// <summary>
        /// On success it replaces the offered content and the refresh count. Other results leave
        /// the context untouched but are still passed to listeners.
        /// </summary>
        public void OnYungongJuqiContentRefreshAck(YungongJuqiContentRefreshAck ack)
        {
            if (ack.Result == (int) YungongJuqiContentRefreshAck.ResultCode.SUCCESS)
            {
                YungongJuqiCtx.ContentList.Clear();
                YungongJuqiCtx.ContentList.AddRange(ack.ContentList);
                YungongJuqiCtx.ContentRefreshNum = ack.ContentRefreshNum;
            }

            // call back
            if (EventOnYungongJuqiContentRefreshAck != null)
                EventOnYungongJuqiContentRefreshAck(ack);
        }

        /// <summary>
        /// On success it updates only the purchase count and the remaining active count.
        /// </summary>
        public void OnYungongJuqiActiveCountPurchaseAck(YungongJuqiActiveCountPurchaseAck ack)
        {
            if (ack.Result == (int) YungongJuqiActiveCountPurchaseAck.ResultCode.SUCCESS)
            {
                YungongJuqiCtx.ActiveCountPurchaseNum = ack.ActiveCountPurchaseNum;
                YungongJuqiCtx.ActiveCountLeft = ack.ActiveCountLeft;
            }

            // call back
            if (EventOnYungongJuqiActiveCountPurchaseAck != null)
                EventOnYungongJuqiActiveCountPurchaseAck(ack);
        }

        /// <summary>
        /// Asks for the full activity state, which arrives in OnYungongJuqiInfoAck.
        /// </summary>
        public void OnYungongJuqiInfoReq()
        {
            YungongJuqiInfoReq req = new YungongJuqiInfoReq();
            // server request
            if (!_serverConnection.SendMessage(req))
            {
                Debug.LogError("PlayerContext SendMessage YungongJuqiInfoReq fail");
            }
        }

        /// <summary>
        /// idx must be a valid index into the current ContentList, otherwise the indexer throws
        /// before anything is sent. The request carries both the position and the content id
        /// currently at that position.
        /// </summary>
        public void OnYungongJuqiSelectContentReq(int idx)
        {
            YungongJuqiSelectContentReq req = new YungongJuqiSelectContentReq();
            req.Index = idx;
            req.ContentId = YungongJuqiCtx.ContentList[idx];
            // server request
            if (!_serverConnection.SendMessage(req))
            {
                Debug.LogError("PlayerContext SendMessage OnYungongJuqiSelectContentReq fail");
            }
        }

        /// <summary>
        /// Asks for new content; the reply replaces ContentList in OnYungongJuqiContentRefreshAck.
        /// </summary>
        public void OnYungongJuqiContentRefreshReq()
        {
            YungongJuqiContentRefreshReq req = new YungongJuqiContentRefreshReq();
            // server request
            if (!_serverConnection.SendMessage(req))
            {
                Debug.LogError("PlayerContext SendMessage OnYungongJuqiContentRefreshReq fail");
            }
        }

        /// <summary>
        /// Asks to buy one more active count; the reply updates the counts in
        /// OnYungongJuqiActiveCountPurchaseAck.
        /// </summary>
        public  void OnYungongJuqiActiveCountPurchaseReq()
        {
            YungongJuqiActiveCountPurchaseReq req = new YungongJuqiActiveCountPurchaseReq();
            // server request
            if (!_serverConnection.SendMessage(req))
            {
                Debug.LogError("PlayerContext SendMessage YungongJuqiActiveCountPurchaseReq fail");
            }
        }


        #endregion
        #endregion

        /// <summary>
        /// Orders instances by ascending SortId, returning -1, 0 or 1; for example, SortId 3
        /// against 5 gives -1.
        /// </summary>
        private static int CompareInstanceInfoBySortId(ClientPveInstanceInfo item1, ClientPveInstanceInfo item2)
        {
            uint sortId1 = item1.ConfPveInstanceInfo.SortId;
            uint sortId2 = item2.ConfPveInstanceInfo.SortId;
            if (sortId1 == sortId2) return 0;
            return sortId1 < sortId2 ? -1 : 1;
        }
    }

    /// <summary>
    /// Item1 to Item4 hold insId, subStar, enhanceLevel and configId, in constructor order.
    /// CompareTo sorts by Item2 descending, then Item3 descending, then Item1 descending. Item4 is
    /// not used in the comparison.
    /// </summary>
    class MyTuple : IComparable
    {
        public MyTuple(ulong insId, int subStar, uint enhanceLevel, int configId)
        {
            Item1 = insId;
            Item2 = subStar;
            Item3 = enhanceLevel;
            Item4 = configId;
        }
        public ulong Item1 { get; set; }

        public int Item2 { get; set; }

        public uint Item3 { get; set; }

        public int Item4 { get; set; }
        /// <summary>
        /// Comparing with an object of another type always returns -1. For Item2, this = 5 and
        /// other = 3 gives 3 - 5 = -2, so the higher value sorts first.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj.GetType() != GetType())
            {
                return -1;
            }
            MyTuple tmpTuple = (MyTuple)obj;
            if (tmpTuple.Item2 != Item2)
            {
                return tmpTuple.Item2 - Item2;
            }
            if (tmpTuple.Item3 != Item3)
            {
                return (int)(tmpTuple.Item3 - Item3);
            }
            return tmpTuple.Item1.CompareTo(Item1);
        }
    }

    /// <summary>
    /// Points at one place where a fragment drops. The methods combine config lookups with the
    /// player's instance progress from GameClient.
    /// </summary>
    public class FragmentDropInfo
    {
        public ItemType ItemType { get; set; }
        public int ItemId { get; set; }
        public int PveInstanceId { get; set; }
        public int difficultyId { get; set; }
        public int PveLevelId { get; set; }

        public string GetPveInstanceName()
        {
            ConfPveInstanceInfo confPveInstanceInfo = LogicDataHelper.ConfigDataLoader.GetPveInstanceInfo(PveInstanceId);
            return confPveInstanceInfo.Name;
        }

        /// <summary>
        /// difficultyId 0, 1 and 2 map to the Easy, Hard and Hell string keys; any other value
        /// returns null.
        /// </summary>
        public string GetPveInstanceDifficultyInfo()
        {
            string returnValue = null;
            if (difficultyId == 0)
            {
                ConfStringTable confStringTable = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("PveLevelDifficulty_Easy", string.Empty);
                returnValue = confStringTable.Value;
            }
            else if (difficultyId == 1)
            {
                ConfStringTable confStringTable = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("PveLevelDifficulty_Hard", string.Empty);
                returnValue = confStringTable.Value;
            }
            else if (difficultyId == 2)
            {
                ConfStringTable confStringTable = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("PveLevelDifficulty_Hell", string.Empty);
                returnValue = confStringTable.Value;
            }

            return returnValue;
        }

        public string GetPveLevelName()
        {
            ConfPveLevelInfo confPveLevelInfo = LogicDataHelper.ConfigDataLoader.GetPveLevelInfo(PveLevelId);
            return confPveLevelInfo.Name;
        }

        /// <summary>
        /// difficultyId is used directly as an index into DifficultList, so the instance must exist
        /// in the player context and have that many difficulties.
        /// </summary>
        public bool GetPveLevelLockState()
        {
            ClientPveInstanceInfo clientPveInstanceInfo = GameClient.instance.playerContext.GetInstanceInfoById(PveInstanceId);
            ClientPveInstanceDifficultInfo clientPveInstanceDifficultInfo = clientPveInstanceInfo.DifficultList[difficultyId];
            return clientPveInstanceDifficultInfo.GetLevelById(PveLevelId).IsLock;
        }
        /// <summary>
        /// Reads the current star count for this instance and difficulty from player progress, with
        /// the same index rule as the lock check.
        /// </summary>
        public int GetCurrentStarNum()
        {
            ClientPveInstanceInfo clientPveInstanceInfo = GameClient.instance.playerContext.GetInstanceInfoById(PveInstanceId);
            return clientPveInstanceInfo.DifficultList[difficultyId].StarNumCurr;
        }

        /// <summary>
        /// Shows the remaining count over the maximum; a maximum of 5 with 2 completed today gives
        /// "3/5".
        /// </summary>
        public string GetChallengeCountInfo()
        {
            ClientPveInstanceInfo clientPveInstanceInfo = GameClient.instance.playerContext.GetInstanceInfoById(PveInstanceId);
            ClientPveInstanceDifficultInfo clientPveInstanceDifficultInfo = clientPveInstanceInfo.DifficultList[difficultyId];
            ClientPveLevelInfo clientPveLevelInfo = clientPveInstanceDifficultInfo.GetLevelById(PveLevelId);

            return (clientPveLevelInfo.MaxChallengeCount - clientPveLevelInfo.CompletedCountToday) + "/" + clientPveLevelInfo.MaxChallengeCount;
        }

        /// <summary>
        /// A locked level uses LockPicture and an unlocked one uses Picture. An empty path on the
        /// chosen side returns null; there is no fallback to the other picture.
        /// </summary>
        public string GetPveInstancePicturePath()
        {
            ConfPveInstanceInfo confPveInstanceInfo = LogicDataHelper.ConfigDataLoader.GetPveInstanceInfo(PveInstanceId);

            string result = null;

            if (GetPveLevelLockState())
            {
                if (!string.IsNullOrEmpty(confPveInstanceInfo.LockPicture))
                {
                    result = confPveInstanceInfo.LockPicture;
                }
            }
            else if (!string.IsNullOrEmpty(confPveInstanceInfo.Picture))
            {
                result = confPveInstanceInfo.Picture;
            }

            return result;
        }

    }
    /// <summary>
    /// One chat line. The message type decides whether UserMessage or Notification supplies the
    /// text.
    /// </summary>
    public class ChatLogItem
    {
        public enum ChatLogType
        {
            System,

            Word,

            Private,

            Guild
        }

        public int Seq;

        public string FormUserID;

        public string FormUserName;

        public string FormUserLevel;

        public string FormUserGuildID;

        public string FormUserGuildName;

        public GuildTitle FormGuildTitle;

        private ChatLogType mChatMessageType;

        public ChatLogType ChatMessageType
        {
            get { return mChatMessageType; }
            set { mChatMessageType = value; }
        }

        public UserChatInfoNtf UserMessage;

        public PlayerAnnouncementNtf Notification;

        public ProPVPFightInfo PVPFightInfo;

        /// <summary>
        /// System, World and Guild map to string table entries, with the key used as the default.
        /// Private and any other type return an empty string.
        /// </summary>
        public string GetChanleName()
        {
            if (ChatMessageType == ChatLogType.System)
            {
                ConfStringTable confStringTable = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("ChatFontSystem", "ChatFontSystem");
                return confStringTable.Value;
            }
            if (ChatMessageType == ChatLogType.Word)
            {
                ConfStringTable confStringTable = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("ChatFontWorld", "ChatFontWorld");
                return confStringTable.Value;
            }
            if (ChatMessageType == ChatLogType.Guild)
            {
                ConfStringTable confStringTable = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("ChatFontGuild", "ChatFontGuild");
                return confStringTable.Value;
            }
            return string.Empty;
        }

        /// <summary>
        /// World and Guild read UserMessage and System reads Notification, so the matching field
        /// must be set for the type. Private returns an empty string.
        /// </summary>
        public string GetContent()
        {
            string content = string.Empty;
            switch (ChatMessageType)
            {
                case ChatLogType.Word:
                case ChatLogType.Guild:
                    content = UserMessage.Content;
                    if (string.IsNullOrEmpty(content))
                    {
                        if (PVPFightInfo != null)
                        {
                            content = string.Format("{0}   {1}", string.Empty, string.Empty);
                        }
                    }
                    break;
                case ChatLogType.System:
                    content = Notification.Content;
                    break;
                default:
                    break;
            }
            return content;
        }
    }
}
