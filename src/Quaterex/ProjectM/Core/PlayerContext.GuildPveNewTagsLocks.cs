/*
 * Keeps the player's guild dungeon chapter list and PVE instance lock flags in step with server
 * acknowledgements, and computes the red-dot flags and client lock flags the UI asks for. Each ack
 * handler first updates shared PlayerContext state and only then raises its event, so subscribers
 * read the updated data. That state includes GuildCtx.guildPveChapterList, clientInstanceDict, the
 * guild token total and challenge counts. OnGuildInstanceInfoAck builds its chapter list from
 * clientInstanceDict, so OnInstanceInfoAck must have filled that dictionary first or no guild
 * chapter appears. HasNewTag_FightPowerGift also writes a gift's State while it checks.
 */
using System;
using System.Collections.Generic;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Protocol;
using Quaterex.ProjectM.LibClient;

namespace Quaterex.ProjectM.Core
{
    public partial class PlayerContext : IClientEventHandler
    {
        #region 公会pve

        /// <summary>
        /// Exposes the guild state object that the guild PVE handlers below read and write; only
        /// this class can replace it, through the private setter.
        /// </summary>
        public PlayerContext.GuildContext GuildCtx
        {
            get { return this.guildCtx; }
            private set { this.guildCtx = value; }
        }

        
        /// <summary>
        /// Rebuilds the guild chapter list from scratch on every ack, so entries from an earlier
        /// ack never linger.
        /// </summary>
        private void OnGuildInstanceInfoAck(GuildInstanceInfoAck guildInstanceInfoAck)
        {
            ProGuildInstanceInfo info = new ProGuildInstanceInfo();
            // Clearing first means the AddRange calls below start from fresh objects. This holds
            // unless the ack repeats an instance id: the later copy then overwrites the scalar
            // fields and appends its lists a second time.
            this.GuildCtx.guildPveChapterList.Clear();
            // Seeds one entry for every client PVE instance whose config marks it as a guild
            // instance. Because the source is clientInstanceDict, the list stays empty until
            // OnInstanceInfoAck has populated it.
            foreach(KeyValuePair<int, ClientPveInstanceInfo> kvp in GameClient.instance.playerContext.clientInstanceDict)
            {
                if(kvp.Value.ConfPveInstanceInfo.IsInGuildInstance == 0)
                {
                    continue;
                }
                info = new ProGuildInstanceInfo();
                info.InstanceId = kvp.Value.InstanceId;

                // Local unlock guess from the guild level. For example, with guild level 3 and
                // UnlockInstanceGuildLevel 5, Status is 0, and server data below may still
                // overwrite it.
                if (this.GuildCtx.proGuildDetailInfo.Level >= kvp.Value.ConfPveInstanceInfo.UnlockInstanceGuildLevel)
                {
                    //解锁
                    info.Status = 1;
                }
                else
                {
                    info.Status = 0;
                }
                this.GuildCtx.guildPveChapterList.Add(info);
            }
            
            // Merges the server's chapters into the seeded list by InstanceId. Server chapters
            // with no seeded entry are dropped, and seeded entries the server omits keep the
            // level-based Status with default progress fields.
            foreach(Protocol.ProGuildInstanceInfo proGuildInstanceInfo in guildInstanceInfoAck.Chapters)
            {
                foreach(Protocol.ProGuildInstanceInfo proGuildInstanceInfoTemp in this.GuildCtx.guildPveChapterList)
                {
                    if(proGuildInstanceInfo.InstanceId == proGuildInstanceInfoTemp.InstanceId)
                    {
                        proGuildInstanceInfoTemp.ChallengeCountLeft = proGuildInstanceInfo.ChallengeCountLeft;
                        proGuildInstanceInfoTemp.InstancePassTime = proGuildInstanceInfo.InstancePassTime;
                        proGuildInstanceInfoTemp.ProgressPercent = proGuildInstanceInfo.ProgressPercent;
                        proGuildInstanceInfoTemp.QuickyPassTime = proGuildInstanceInfo.QuickyPassTime;
                        proGuildInstanceInfoTemp.Status = proGuildInstanceInfo.Status;
                        // LevelInfo and PassRewardList are appended rather than assigned, which is
                        // correct only because the target entry was freshly created above.
                        proGuildInstanceInfoTemp.LevelInfo.AddRange(proGuildInstanceInfo.LevelInfo);
                        proGuildInstanceInfoTemp.PassRewardList.AddRange(proGuildInstanceInfo.PassRewardList);
                    }
                }
            }
            
            // Raised after the list is rebuilt, so handlers can query
            // GetGuildInstanceInfoForInstanceID straight away.
            if (this.EventOnGuildInstanceInfoAck != null)
            {
                this.EventOnGuildInstanceInfoAck(guildInstanceInfoAck);
            }
        }

        /// <summary>
        /// Applies a successful chapter open locally instead of waiting for a new info ack, and
        /// raises the event whatever the Result is.
        /// </summary>
        private void OnGuildInstanceOpenAck(GuildInstanceOpenAck guildInstanceOpenAck)
        {
            if(guildInstanceOpenAck.Result == 0)
            {
                // Looks the chapter up in the list built by OnGuildInstanceInfoAck, so that ack
                // must have arrived earlier.
                ProGuildInstanceInfo proGuildInstanceInfo = GameClient.instance.playerContext.GetGuildInstanceInfoForInstanceID(guildInstanceOpenAck.InstanceId);
                proGuildInstanceInfo.Status = 2;
                proGuildInstanceInfo.ProgressPercent = 0;

                // 扣 guildToken
                ConfPveInstanceInfo info = Quaterex.ProjectM.LogicData.LogicDataHelper.ConfigDataLoader.GetPveInstanceInfo(guildInstanceOpenAck.InstanceId);
                if (info != null)
                {
                    // Deducts the configured open cost from the guild's token total. It is skipped
                    // when the instance has no config entry, which leaves the total unchanged.
                    this.GuildCtx.proGuildDetailInfo.TotalGIToken -= info.UnlockInstanceNeedGIToken;
                }

                // Resets every level's run and progress, so the reopened chapter shows as fresh.
                foreach (ProGuildInstanceLevelInfo levelInfo in proGuildInstanceInfo.LevelInfo)
                {
                    levelInfo.CurrentRun = 0;
                    levelInfo.ProgressPercent = 0;
                }

            }
            if (this.EventOnGuildInstanceOpenAck != null)
            {
                this.EventOnGuildInstanceOpenAck(guildInstanceOpenAck);
            }
        }

        /// <summary>
        /// Does no local bookkeeping; it only forwards the ack to subscribers.
        /// </summary>
        private void OnGuildInstancePassRewardChooseAck(GuildInstancePassRewardChooseAck guildInstancePassRewardChooseAck)
        {
            if (this.EventOnGuildInstancePassRewardChooseAck != null)
            {
                this.EventOnGuildInstancePassRewardChooseAck(guildInstancePassRewardChooseAck);
            }
        }

        

        /// <summary>
        /// Forwards the damage ranking ack unchanged.
        /// </summary>
        private void OnGuildInstanceDamageRankListAck(GuildInstanceDamageRankListAck guildInstanceDamageRankListAck)
        {
            if (this.EventOnGuildInstanceDamageRankListAck != null)
            {
                this.EventOnGuildInstanceDamageRankListAck(guildInstanceDamageRankListAck);
            }
        }

        /// <summary>
        /// Forwards the level ranking ack unchanged.
        /// </summary>
        private void OnGuildInstanceLevelRankListAck(GuildInstanceLevelRankListAck guildInstanceLevelRankListAck)
        {
            if (this.EventOnGuildInstanceLevelRankListAck != null)
            {
                this.EventOnGuildInstanceLevelRankListAck(guildInstanceLevelRankListAck);
            }
        }

        /// <summary>
        /// Reads CurrGuildInstanceInfo and GuildCtx.lastGuildInstanceLevelInfo. Both must be set
        /// before the fight start request goes out, or the branches below dereference null.
        /// </summary>
        private void OnPVEGuildInstanceFightStartAck(PVEGuildInstanceFightStartAck ack)
        {
            if (ack.Result == 0)
            {
                // Counts the started fight against the chapter's remaining challenges. The clamp
                // keeps it at zero: 0 would become -1 and is reset to 0.
                GameClient.instance.playerContext.CurrGuildInstanceInfo.ChallengeCountLeft--;
                if (GameClient.instance.playerContext.CurrGuildInstanceInfo.ChallengeCountLeft < 0)
                {
                    GameClient.instance.playerContext.CurrGuildInstanceInfo.ChallengeCountLeft = 0;
                }
            }
            else if (ack.Result == -3) //变更回合数需要设置进度
            {

                // On result -3 the last recorded level's progress is forced to 10000.
                GameClient.instance.playerContext.GuildCtx.lastGuildInstanceLevelInfo.ProgressPercent = 10000;
                
            }
            // Subscribers are notified for every result, after the count or progress change.
            if (this.EventOnGuildInstanceFightStartAck != null)
            {
                this.EventOnGuildInstanceFightStartAck(ack);
            }
        }

        /// <summary>
        /// Maps a guild title to its localized text from the string table, using the same text as
        /// key and default. Any title outside the three cases returns an empty string.
        /// </summary>
        public static string GetGuildTitleStr(GuildTitle title)
        {
            string titleStr = string.Empty;
            switch (title)
            {
                case GuildTitle._CEO:
                    titleStr = Quaterex.ProjectM.LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GuildTitleCEO", "GuildTitleCEO").Value;
                    break;
                case GuildTitle._VP:
                    titleStr = Quaterex.ProjectM.LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GuildTitleVP", "GuildTitleVP").Value;
                    break;
                case GuildTitle._Staff:
                    titleStr = Quaterex.ProjectM.LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GuildTitleStaff", "GuildTitleStaff").Value;
                    break;
            }
            return titleStr;
        }

        /// <summary>
        /// Linear search of the guild chapter list; returns the first entry with a matching id, or
        /// null when none matches or the list is empty.
        /// </summary>
        public Protocol.ProGuildInstanceInfo GetGuildInstanceInfoForInstanceID(int id)
        {
            foreach(Protocol.ProGuildInstanceInfo proGuildInstanceInfo in GuildCtx.guildPveChapterList)
            {
                if(proGuildInstanceInfo.InstanceId == id)
                {
                    return proGuildInstanceInfo;
                }
            }
            return null;
        }

        /// <summary>
        /// Linear search of one chapter's LevelInfo by LevelId; returns null when nothing matches.
        /// The chapter argument must not be null.
        /// </summary>
        public Protocol.ProGuildInstanceLevelInfo GetGuildInstanceLevelInfoForID(ProGuildInstanceInfo proGuildInstanceInfo, int id)
        {
            foreach(Protocol.ProGuildInstanceLevelInfo proGuildInstanceLevelInfo in proGuildInstanceInfo.LevelInfo)
            {
                if(proGuildInstanceLevelInfo.LevelId == id)
                {
                    return proGuildInstanceLevelInfo;
                }
            }
            return null;
        }

        /// <summary>
        /// PVEGuildInstanceFightStart时需要记录 用于首次通关公会奖励
        /// </summary>
        public int CurrGuildInstanceId { get; set; }

        /// <summary>
        /// PVEGuildInstanceFightStart时需要记录
        /// </summary>
        public Protocol.ProGuildInstanceInfo CurrGuildInstanceInfo { get; set; }

        #endregion

        #region 红点逻辑
        //mall
        public bool HasNewTag_Mall()
        {
            // Each gated check reads the function's configured NeedLevel and hides the dot while
            // bjLevel is below it.
            ConfMainSceneUIFunctionLevelRequirement info = Quaterex.ProjectM.LogicData.LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(UIFunctionType._Mall);
            if (this.bjLevel < info.NeedLevel)
            {
                return false;
            }
            // No mall data yet means no dot, instead of a null dereference.
            if (this.MallInfo == null)
            {
                return false;
            }
            if (this.MallInfo.GachaCountLeft > 0 || this.MallInfo.RareGachaCountLeft > 0 || this.MallInfo.SuperRareGachaCountLeft > 0)
            {
                return true;
            }
            return false;
        }

        //daily task
        public bool HasNewTag_dailyTask()
        {
            // The dot shows when any unlocked task is complete but unclaimed, or when a bonus box
            // is reachable and not yet taken.
            ConfMainSceneUIFunctionLevelRequirement info = Quaterex.ProjectM.LogicData.LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(UIFunctionType._DailyTask);
            if (this.bjLevel < info.NeedLevel)
            {
                return false;
            }
            int finishTaskTypeCount = 0;
            foreach (var proTask in DailyTaskInfoList)
            {
                // Tasks with no config entry are logged and skipped, so one bad type does not hide
                // the rest.
                var confTask = Quaterex.ProjectM.LogicData.LogicDataHelper.ConfigDataLoader.GetDailyTaskInfo((DailyTaskType)proTask.Type);
                if(confTask == null)
                {
                    Debug.LogError("task not found, type:" + (DailyTaskType)proTask.Type);
                    continue;
                }

                if(confTask.NeedLevel > GameClient.instance.playerContext.bjLevel)
                {
                    continue;
                }
                // A completed, unclaimed task returns at once. finishTaskTypeCount therefore
                // counts only completed tasks that are already claimed.
                if (proTask.CompletedNumToday >= confTask.AchieveNum)
                {
                    if (!proTask.HasRewarded)
                    {
                        return true;
                    }
                    else
                    {
                        finishTaskTypeCount++;
                    }
                }

            }
            // Reads the thresholds for bonus boxes 0, 1 and 2; the loop below assumes exactly
            // three boxes exist.
            int[] acheveNumArray = { Quaterex.ProjectM.LogicData.LogicDataHelper.ConfigDataLoader.GetDailyTaskBonusBox(0).AchieveNum , Quaterex.ProjectM.LogicData.LogicDataHelper.ConfigDataLoader.GetDailyTaskBonusBox(1).AchieveNum, 
                Quaterex.ProjectM.LogicData.LogicDataHelper.ConfigDataLoader.GetDailyTaskBonusBox(2).AchieveNum};
            for (int i = 0; i < 3; i++)
            {
                // BonusTakenCount is a bit mask, and the shift binds tighter than the AND, so this
                // tests bit i. Example: mask 5 (binary 101) marks boxes 0 and 2 as taken, so only
                // box 1 is checked, and it is true once finishTaskTypeCount reaches its
                // AchieveNum.
                if ((1 << i & this.BonusTakenCount) == 0 && finishTaskTypeCount >= acheveNumArray[i])
                {
                    return true;
                }
            }

            return false;
        }

        //sign
        public bool HasNewTag_Sigin()
        {
            ConfMainSceneUIFunctionLevelRequirement info = Quaterex.ProjectM.LogicData.LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(UIFunctionType._SignIn);
            if (this.bjLevel < info.NeedLevel)
            {
                return false;
            }
            // Past the level gate, the dot simply mirrors whether today's sign-in is still open.
            return !this.HasSignInToday;
        }

        //新邮件
        public bool HasNewTag_Mail()
        {
            // The new-mail flag wins first; otherwise any unread brief in the mailbox shows the
            // dot.
            if (NewMailFlag == true)
            {
                return true;
            }
            foreach (KeyValuePair<ulong, ProMailBriefInfo> keyValuePair in MailBriefInfoDic)
            {
                if (keyValuePair.Value.IsRead == false)
                {
                    return true;
                }
            }

            return false;
        }

        public bool HasNewTag_ChatLog()
        {
            return this.hasNewChatLog;
        }

        /// <summary>
        /// ORs the individual activity checks with short-circuiting, so the checks run in this
        /// order and stop at the first true one.
        /// </summary>
        public bool HasNewTag_GameActivity()
        {
            //御膳房
            if (HasNewTag_Messhall())
            {
                return true;
            }
            //累计充值
            if(HasNewTag_TotalRecharge())
            {
                return true;
            }

            //抽了么
            if (this.TimeLimitedGachaCountLeft > 0)
            {
                return true;
            }

            //monthVIP
            if(HasNewTag_MonthVIP())
            {
                return true;
            }

            //镖局利润累计
            if (HasNewTag_BiaoJuProfit())
            {
                return true;
            }

            if (HasNewTag_TresureHunt())
            {
                return true;
            }

            if (HasNewTag_FightPowerGift())
            {
                return true;
            }

            if (HasNewTag_DailyRechargeReward())
            {
                return true;
            }

            if (HasNewTag_VIPProfit())
            {
                return true;
            }

            if (HasNewTag_MysteryBussinessman())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Gated by the PVE function level first; each sub-check then applies its own level gate as
        /// well.
        /// </summary>
        public bool HasNewTag_PVEEvent()
        {
            ConfMainSceneUIFunctionLevelRequirement info = Quaterex.ProjectM.LogicData.LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(UIFunctionType._PVE);
            if (this.bjLevel < info.NeedLevel)
            {
                return false;
            }
            return HasNewTag_ChuangWangBaoZang() || HasNewTag_JieBiao() || HasNewTag_JuXianZhuang() || HasNewTag_Adventure() || HasNewTag_SFExpressage() || HasNewTag_DaoChangActivity() || HasNewTag_YungongJuqi();
        }
        
        //卡牌分解
        public bool HasNewTag_Decompose()
        {
            ConfMainSceneUIFunctionLevelRequirement info = Quaterex.ProjectM.LogicData.LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(UIFunctionType._CardDecompose);
            if (this.bjLevel < info.NeedLevel)
            {
                return false;
            }
            // Shows while at least one free refresh of the card soul shop remains.
            return this.CardSoulShopFreeRefreshCount > 0;
        }

        // PVP
        public bool HasNewTag_PVP()
        {
            return this.IsExistNewArenaRecord;
        }

        //创望宝藏
        public bool HasNewTag_ChuangWangBaoZang()
        {
            // Uses its own level gate even when reached through HasNewTag_PVEEvent.
            ConfMainSceneUIFunctionLevelRequirement info = Quaterex.ProjectM.LogicData.LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(UIFunctionType.InstanceMoneyOrExp);
            if (GameClient.instance.playerContext.bjLevel < info.NeedLevel)
            {
                return false;
            }
            // Instance id 1 selects the money instance's count and any other id the exp instance's
            // count. Only a count of exactly zero hides the dot.
            if (this.ChuangWangBaoZangInstanceId == 1)
            {
                if (this.MoneyInstanceChallengeCount == 0)
                    return false;
            }
            else
            {
                if (this.ExpInstanceChallengeCount == 0)
                    return false;
            }
            return true;
        }

        public bool HasNewTag_JieBiao()
        {
            ConfMainSceneUIFunctionLevelRequirement info = Quaterex.ProjectM.LogicData.LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(UIFunctionType.EncounterMonster);
            if (GameClient.instance.playerContext.bjLevel < info.NeedLevel)
            {
                return false;
            }
            // Shows only when energy has reached or exceeded energyMax. For example, 59 of 60
            // gives no dot.
            if (GameClient.instance.playerContext.energy < GameClient.instance.playerContext.energyMax)
                return false;
            return true;
        }

        public bool HasNewTag_JuXianZhuang()
        {
            ConfMainSceneUIFunctionLevelRequirement info = Quaterex.ProjectM.LogicData.LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(UIFunctionType.JuXianZhuang);
            if (GameClient.instance.playerContext.bjLevel < info.NeedLevel)
            {
                return false;
            }
            // Shows while challenges remain; zero or a negative count gives no dot.
            return this.JuXianZhuangRemainChallengeCount > 0;
        }


        public bool HasNewTag_MoJiaoRuQin()
        {
            ConfMainSceneUIFunctionLevelRequirement info = Quaterex.ProjectM.LogicData.LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(UIFunctionType.MoJiaoRuQin);
            if (GameClient.instance.playerContext.bjLevel < info.NeedLevel)
            {
                return false;
            }

            return false;
        }

        //奇遇
        public bool HasNewTag_Adventure()
        {
            //条件
            ConfMainSceneUIFunctionLevelRequirement info = Quaterex.ProjectM.LogicData.LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(UIFunctionType.Adventure);
            // Checks are ordered: the level gate, then refreshes, then states that need no action,
            // then a loss with no retries left.
            if (GameClient.instance.playerContext.bjLevel < info.NeedLevel)
            {
                return false;
            }

            //刷新次数
            if (this.clientAdventrueInfo.RefreshCountLeftNum != 0)
                return true;

            //宝箱 和 逃跑等待
            if (this.clientAdventrueInfo.State == AdventrueState._BuyReward || this.clientAdventrueInfo.State == AdventrueState._BetrayWait)
            {
                return false;
            }
            //战败
            if (clientAdventrueInfo.State == AdventrueState._ChallengeLose)
            {
                //重试
                if (clientAdventrueInfo.RebornCountLeftNum == 0)
                    return false;
            }
            //默认 发现 + 战胜
            return true;
        }

        /// <summary>
        /// Shows when any express slot is in state 1 or 3.
        /// </summary>
        public bool HasNewTag_SFExpressage()
        {
            ConfMainSceneUIFunctionLevelRequirement info = Quaterex.ProjectM.LogicData.LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(UIFunctionType.SFExpressage);
            if (this.bjLevel < info.NeedLevel)
            {
                return false;
            }
            foreach (var expInfo in SFExpressCtx.SFExpressTaskSlotInfoList)
            {
                if (expInfo.State == 1 || expInfo.State == 3)
                    return true;
            }
                return false;
        }

        /// <summary>
        /// 道场
        /// </summary>
        /// <returns></returns>
        public bool HasNewTag_DaoChangActivity()
        {
            //条件
            ConfMainSceneUIFunctionLevelRequirement info = Quaterex.ProjectM.LogicData.LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(UIFunctionType.DaoChangActivity);
            if (this.bjLevel < info.NeedLevel)
            {
                return false;
            }
            // Two cases show the dot: application is open and the player has not applied, or the
            // release phase is under way after applying with challenges left.
            var daochangInfo = GameClient.instance.playerContext.clientDaoChangInfo;

            //活动未开始
            if(!daochangInfo.ApplicationFinished && daochangInfo.State == DaoChangActivityState._Application)
            {
                return true;
            }

            if(daochangInfo.ApplicationFinished && daochangInfo.State == DaoChangActivityState._Release
                && daochangInfo.ReleaseChallengeCount > 0)
            {
                return true;
            }

            return false;

        }


        /// <summary>
        /// 孕功聚气
        /// </summary>
        /// <returns></returns>
        public bool HasNewTag_YungongJuqi()
        {
            //条件
            ConfMainSceneUIFunctionLevelRequirement info = Quaterex.ProjectM.LogicData.LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(UIFunctionType.YungongJuqi);
            if (this.bjLevel < info.NeedLevel)
            {
                return false;
            }

            // Compares the remaining count with a configured box number; reaching it exactly
            // counts, so remaining 3 against a constant of 3 shows the dot.
            if (GameClient.instance.playerContext.YungongJuqiCtx.ActiveCountLeft >= LogicDataHelper.ConfigDataLoader.GetConfigableConst(ConfigableConstId.YungongJuqiQigongBoxNum).Value)
                return true;
            
            return false;

        }



        //御膳房
        public bool HasNewTag_Messhall()
        {
            // Lunch and supper are checked in turn against configured hours in server time. For
            // example, with a lunch hour of 11 and a server hour of 12, unfinished lunch shows the
            // dot.
            if (IsLunchFinished == false)
            {
                if (CurrentServerTime.Hour >= Quaterex.ProjectM.LogicData.LogicDataHelper.ConfigDataLoader.GetConfigableConst(ConfigableConstId.MealRewardTimeLunch).Value)
                {
                    return true;
                }
            }
            if (IsSupperFinished == false)
            {
                if (CurrentServerTime.Hour >= Quaterex.ProjectM.LogicData.LogicDataHelper.ConfigDataLoader.GetConfigableConst(ConfigableConstId.MealRewardTimeSupper).Value)
                {
                    return true;
                }
            }
            return false;
        }

        //累计充值
        public bool HasNewTag_TotalRecharge()
        {
            //累计充值金额大于0，并且有未领取的礼包时，活动按钮上有新标记
            if (this.RechargeActivityCtx.TotalRechargeNum > 0)
            {
                //先判断当前累计充值金额是否达到领取礼包要求，再判断对应礼包是否已经领取
                foreach (var giftInfo in RechargeActivityCtx.ActiveGiftBoxInfoList)
                {
                    if (!giftInfo.IsOpen && RechargeActivityCtx.TotalRechargeNum >= giftInfo.AchieveNum)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        //MonthVIP
        public bool HasNewTag_MonthVIP()
        {
            //是否是vip 和 今日奖励 来确定
            if (MonthVIPExpireDayNum > 0 && !IsTodayMonthVIPBonusTaken)
            {
                return true;
            }
            return false;
        }

        //镖局利润累计
        public bool HasNewTag_BiaoJuProfit()
        {
            // Any profit entry in state 2 shows the dot.
            foreach (var BJProfitInfo in BiaoJuProfitInfoList)
            {
                if (BJProfitInfo.State == 2)
                {
                    return true;
                }
            }
            return false;
        }

        //护宝玲
        public bool HasNewTag_TresureHunt()
        {
            ConfMainSceneUIFunctionLevelRequirement info = Quaterex.ProjectM.LogicData.LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(UIFunctionType._TreasureHunt);
            if (GameClient.instance.playerContext.bjLevel < info.NeedLevel)
            {
                return false;
            }
            // Shows while the treasure hunt still has food.
            return this.treasureHuntContext.CurrentFood > 0;
        }

        //战力礼包
        public bool HasNewTag_FightPowerGift()
        {
            ConfMainSceneUIFunctionLevelRequirement info = Quaterex.ProjectM.LogicData.LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(UIFunctionType.FightPowerGift);
            if (GameClient.instance.playerContext.bjLevel < info.NeedLevel)
            {
                return false;
            }
            // Checking has a side effect: the first gift whose power threshold is met while in
            // State 0 is moved to State 2 before returning, so later calls find it through the
            // State 2 test. Only one gift is promoted per call.
            foreach (var info2 in FightPowerGiftInfoList)
            {
                if (this.fightPower >= info2.ConfPlayerFightPowerGift.FightPower && info2.State == 0)
                {
                    info2.State = 2;
                    return true;
                }
                if (info2.State == 2)
                {
                    return true;
                }
            }
            return false;
        }

        //每日累计充值
        public bool HasNewTag_DailyRechargeReward()
        {
            foreach (var giftInfo in DailyRechargeActivityCtx.ActivityRewardBoxInfoList)
            {
                // Same pattern as the cumulative recharge check, but against today's recharge
                // amount and the IsTaken flag.
                if (!giftInfo.IsTaken && DailyRechargeActivityCtx.DailyRechargeNum >= giftInfo.AchieveNum) return true;
            }
            return false;
        }

        //军团释放次数
        public bool HasNewTag_GuildPrayCount()
        {
            // Shows while any bought pray releases remain.
            int relaseTimes = GuildCtx.releasePrayBuyCount;

            if (relaseTimes > 0) return true;

            return false;
        }

        //代金卷消费活动（累计充值奖励？）
        public bool HasNewTag_CumulativeConsumeReward()
        {
            foreach (ConsumeActiveInfoAck.GiftInfo GiftBox in ConsumeActivityCtx.ActivityGiftBoxInfoList)
            {
                // A gift box counts once total consumption reaches its AchieveNum and it has not
                // been taken.
                if (!GiftBox.IsTaken && ConsumeActivityCtx.TotalConsumeNum >= GiftBox.AchieveNum) return true;
            }
            return false;
        }

        public bool HasNewTag_RemindActivity()
        {
            return false;
        }

        //VIP每日福利（英雄级）
        public bool HasNewTag_VIPProfit()
        {
            // Once today's reward is taken, no dot shows for either VIP stage.
            if (HasTakeTodayVIPProfitReward)
                return false;

            // The second stage is tested before the first, so a player flagged for both uses the
            // second-stage range. With VIPFirstStageProfitKeepDays 2 and five gifts, the second
            // stage checks indices 2 to 4 and the first stage checks 0 and 1.
            if (SecondStageVIP)
            {
                //如果是二级VIP 则多余的天数要 前两天的标记不会出现
                for (int i = VIPFirstStageProfitKeepDays; i < VIPProfitGiftList.Count; i++)
                {
                    if (!VIPProfitGiftList[i].IsTaken)
                    {
                        return true;
                    }
                }
            }
            else if (FirstStageVIP)
            {
                for (int i = 0; i < VIPFirstStageProfitKeepDays; i++)
                {
                    if (!VIPProfitGiftList[i].IsTaken)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        

        /// <summary>
        /// Thin wrapper over the slot auto-equip test for one battle team slot.
        /// </summary>
        public bool HasNewTag_BattleTeamCardAutoEquip(int index)
        {
            return TestBattleTeamSlotNeedAutoEquip(index);
        }

        public bool HasNewTag_BattleTeamAccompanyAutoEquip(int index)
        {
            // Passes the current player level to the accompany auto-equip test.
            return TestBattleTeamAccompanyNeedAutoEquip(index, GameClient.instance.playerContext.bjLevel);
        }

        public bool HasNewTag_MainSceneFormationButton()
        {
            // The formation button shows if any slot from 0 to BattleTeamSize - 1 could
            // auto-equip.
            for (int i = 0; i < ConstDefine.BattleTeamSize; i++)
            {
                if (TestBattleTeamSlotNeedAutoEquip(i))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Unlike HasNewTag_DaoChangActivity, this has no level gate. Its release case does not
        /// require ApplicationFinished and shows for any nonzero challenge count.
        /// </summary>
        public bool HasNewTag_MainSceneDaoChangButton()
        {
            if (clientDaoChangInfo.State == DaoChangActivityState._Application
                && !clientDaoChangInfo.ApplicationFinished)
            {
                return true;
            }

            if (clientDaoChangInfo.State == DaoChangActivityState._Release
                && clientDaoChangInfo.ReleaseChallengeCount != 0) 
            {
                return true;
            }

            return false;
        }

        
        public bool HasNewTag_MysteryBussinessman()
        {
            // All three conditions must hold: the shop is open, free refreshes remain and the
            // merchant has not left.
            bool flag = isOpenMysteryBussiness()
                && MysteryBussinessmanFreeRefreshCount > 0 && MysteryBussinessmanCtx.IsLeave==false;

            return flag;
        }

        //限时 短期充值
        public bool HasNewTag_ShortTermRecharge()
        {
            //累计充值金额大于0，并且有未领取的礼包时，活动按钮上有新标记
            if (this.ShortTermRechargeActivityCtx.TotalRechargeNum > 0)
            {
                //先判断当前累计充值金额是否达到领取礼包要求，再判断对应礼包是否已经领取
                foreach (var giftInfo in ShortTermRechargeActivityCtx.ActiveGiftBoxInfoList)
                {
                    if (!giftInfo.IsOpen && ShortTermRechargeActivityCtx.TotalRechargeNum >= giftInfo.AchieveNum)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public bool HasNewTag_TimeLimitedDiscount()
        {
            return false;
        }

        #endregion

        #region 锁以及开启动画相关逻辑

        /// <summary>
        /// Each lock query returns the configured IsClientLock flag for its UI function, with no
        /// level comparison.
        /// </summary>
        public bool IsClientLock_DaoChang()
        {
            ConfMainSceneUIFunctionLevelRequirement info = Quaterex.ProjectM.LogicData.LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(UIFunctionType.DaoChangActivity);
            return info.IsClientLock;
        }

        public bool IsClientLock_YungongJuqi()
        {
            ConfMainSceneUIFunctionLevelRequirement info = Quaterex.ProjectM.LogicData.LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(UIFunctionType.YungongJuqi);
            return info.IsClientLock;
        }


        public bool IsClientLock_JinmaiChongxue()
        {
            ConfMainSceneUIFunctionLevelRequirement info = Quaterex.ProjectM.LogicData.LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(UIFunctionType.JinmaiChongxue);
            return info.IsClientLock;
        }
        #endregion


        #region PVE


        /// <summary>
        /// Builds client PVE instance state once from config, applies the server's chapter data,
        /// then derives lock flags. Flags are only ever cleared after the initial build, never set
        /// back.
        /// </summary>
        protected void OnInstanceInfoAck(InstanceInfoAck instanceInfoAck)
        {
            // An empty dictionary marks the first ack. Later acks reuse the existing objects, so
            // unlocks from earlier passes persist.
            if (this.clientInstanceDict.Count == 0)
            {
                IEnumerable<KeyValuePair<int, ConfPveInstanceInfo>> list = Quaterex.ProjectM.LogicData.LogicDataHelper.ConfigDataLoader.GetPveInstanceInfoMap();

                foreach (KeyValuePair<int, ConfPveInstanceInfo> aKvp in list)
                {
                    if (aKvp.Value.SortId == 1)
                    {
                        // Remembers the config id with SortId 1; the empty-chapters path below
                        // unlocks it.
                        firstInstanceConfigId = aKvp.Key;
                    }

                    ClientPveInstanceInfo clientPveInstanceInfo = new ClientPveInstanceInfo(aKvp.Value);//第一次创建为全锁， 后续每次刷都是解锁
                    clientPveInstanceInfo.IsLock = (clientPveInstanceInfo.ConfPveInstanceInfo.UnlockInstanceId == 0 ? false : true);//id为0的关卡默认解锁
                    this.clientInstanceDict.Add(aKvp.Key, clientPveInstanceInfo);
                }
            }
            
            // Server chapters whose id has no config entry are ignored.
            foreach (ProPveInstanceInfo proInfo in instanceInfoAck.Chapters)
            {
                if (this.clientInstanceDict.ContainsKey(proInfo.InstanceId))
                {
                    this.clientInstanceDict[proInfo.InstanceId].UpdateByProtocolData(proInfo);
                }
            }

            // Empty chapter data is treated as a fresh player: only the first instance and its
            // first easy level are opened, and the cascade below is skipped.
            if (instanceInfoAck.Chapters.Count == 0) //刷副本基础信息
            {
                clientInstanceDict[firstInstanceConfigId].IsLock = false;
                var commonInfo = clientInstanceDict[firstInstanceConfigId].DifficultEasyInfo;
                if (commonInfo != null)
                {
                    commonInfo.LevelList[0].IsLock = false;
                }
                return;
            }

            foreach (var kvp in clientInstanceDict)
            {
                foreach (var difficultInfo in kvp.Value.DifficultList) // isLock
                {
                    int levelInfoCount = difficultInfo.LevelList.Count;
                    // Walks upward, so unlocks cascade within one pass. For example, [done, done,
                    // locked, locked] unlocks the third level but leaves the fourth locked.
                    for (int i = 0; i < levelInfoCount; i++)
                    {
                        if (difficultInfo.LevelList[i].IsCompleted && i + 1 < levelInfoCount && difficultInfo.LevelList[i + 1].IsLock)
                        {
                            difficultInfo.LevelList[i + 1].IsLock = false;
                        }
                    }
                    //普通全开启条 解锁困难
                    if (difficultInfo.diffcultType == InstanceDifficultType._Difficult)
                    {
                        var hardInfo = kvp.Value.DifficultHardInfo;
                        // 判断是否解锁 下一章节
                        if (difficultInfo.LevelList[levelInfoCount - 1].IsCompleted)
                        {
                            if (difficultInfo.StarNumMax == difficultInfo.StarNumCurr && hardInfo != null)
                            {
                                this.clientInstanceDict[kvp.Key].DifficultHardInfo.LevelList[0].IsLock = false;//解锁章节中地一个困难副本
                            }
                            //困难解锁了 才解锁
                            var nextInstanceInfo = GetNextInstanceInfo(kvp.Key);
                            if (nextInstanceInfo != null && nextInstanceInfo.IsLock)
                            {
                                nextInstanceInfo.IsLock = false;
                                //解开章节的 简单副本第一个关卡
                                var nextCommonInfo = nextInstanceInfo.DifficultEasyInfo;
                                if (nextCommonInfo != null)
                                {
                                    nextCommonInfo.LevelList[0].IsLock = false;
                                }
                            }
                        }
                    }
                    //困难开启条件
                    if (difficultInfo.diffcultType == InstanceDifficultType._die)
                    {
                        // Needs the last level completed with full stars; the continue skips to
                        // the next difficulty when stars are missing.
                        if (difficultInfo.LevelList[levelInfoCount - 1].IsCompleted)
                        {
                            if (difficultInfo.StarNumCurr != difficultInfo.StarNumMax) continue;
                            var nightmareInfo = kvp.Value.DifficultHellInfo;
                            if (nightmareInfo != null)
                            {
                                kvp.Value.DifficultHellInfo.LevelList[0].IsLock = false;
                            }
                        }
                    }
                }
            }
        }
    }
}
#endregion
