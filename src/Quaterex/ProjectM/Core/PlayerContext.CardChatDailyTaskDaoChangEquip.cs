/*
 * Keeps the player's client-side state for cards, chat, activity instances, daily tasks, the Dao
 * Chang activity, equipment and equipment fragments, and exchanges protocol messages with the
 * server about them. Each Req method builds a message and passes it to
 * _serverConnection.SendMessage, logging an error when that returns false, with no retry. Most Ack
 * and Ntf handlers write the reply into cached collections and counters and then raise the
 * matching event if a handler is subscribed. Cards live in both clientCardInfoList, for ordered
 * iteration, and clientCardInfoDict, for lookup by instance id, and the add and remove helpers
 * keep the two in step. Some replies rely on state saved when the request was sent, such as
 * levelType for sweeps and SendTime for chat timing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Quaterex.ProjectM.Core
{
    using Quaterex.ProjectM.BattleSimulater;
    using Quaterex.ProjectM.Config;
    using Quaterex.ProjectM.ClientLogicData;
    using Quaterex.ProjectM.LibClient;
    using Quaterex.ProjectM.LogicData;
    using Quaterex.ProjectM.Protocol;
    using System;


    public partial class PlayerContext : IClientEventHandler
    {

        #region Card

        /// <summary>
        /// Removes the card from both the list and the dictionary so they stay in step; an unknown
        /// id finds nothing and changes nothing.
        /// </summary>
        private void RemoveCard(ulong cardInstanceId)
        {
            ClientCardInfo tempCardInfo = GetClientCardInfoById(cardInstanceId);
            if (tempCardInfo != null)
            {
                clientCardInfoList.Remove(tempCardInfo);
                clientCardInfoDict.Remove(cardInstanceId);
            }

        }

        private bool HasCard(ulong cardInstanceId)
        {
            return clientCardInfoDict.ContainsKey(cardInstanceId);
        }

        /// <summary>
        /// Adds to the list and dictionary together; a card whose instance id is already present is
        /// rejected with false, so duplicates never reach either collection.
        /// </summary>
        private bool AddCard(ClientCardInfo card)
        {
            if (!clientCardInfoDict.ContainsKey(card.CardInstanceId) )
            {
                clientCardInfoList.Add(card);
                clientCardInfoDict.Add(card.CardInstanceId, card);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Counts cards of the given config id that pass every check: not in a battle team, not
        /// locked, not IsInSFExpress, with EvolutionLevel and OverFlyLevel both 0, and not
        /// exceptCard. exceptCard is compared by reference, so a caller can leave out the card it
        /// is working on. For example, three unlocked spare copies where one is exceptCard gives 2.
        /// </summary>
        public uint GetUnEquipedAndUnlockCardCountById(int cardId, ClientCardInfo exceptCard=null)
        {
            uint retVal =0;
            clientCardInfoList.ForEach((elem)=>{
                if (elem.CardId == cardId && (!elem.IsInBattleTeam()) && !elem.IsLock && !elem.IsInSFExpress && elem != exceptCard && elem.EvolutionLevel == 0 && elem.OverFlyLevel == 0)
                {
                    retVal++;
                }
            });
            return retVal;
        }
        /// <summary>
        /// Returns null rather than throwing when the id is not cached.
        /// </summary>
        public ClientCardInfo GetClientCardInfoById(ulong cardInstanceId)
        {
            if (clientCardInfoDict.ContainsKey(cardInstanceId))
            {
                return clientCardInfoDict[cardInstanceId];
            }
            return null;
        }

        /// <summary>
        /// Linear search that returns the first fragment with this card id, or null if there is
        /// none.
        /// </summary>
        public ClientCardFragmentInfo GetClientCardFragmentInfoById(int cardId)
        {
            foreach (var tempCardFragmentInfo in clientCardFragmentList)
            {
                if (tempCardFragmentInfo.CardId == cardId)
                {
                    return tempCardFragmentInfo;
                }
            }
            return null;
        }

		// 排序
		public void SortCard(List<ClientCardInfo> cardList, SortType sortType = SortType.Default){
            // A sortType without a case here leaves the list in its current order. List.Sort is
            // unstable, so cards that compare equal may swap places.
            switch(sortType)
            {
                case SortType.Default:
                    cardList.Sort(SortComparisons.CardSortByDefalut);
                    break;
                case SortType.Profession:
                    cardList.Sort(SortComparisons.CardSortByProfession);
                    break;
                case SortType.Hp:
                    cardList.Sort(SortComparisons.CardSortByHP);
                    break;
                case SortType.Star:
                    cardList.Sort(SortComparisons.CardSortBySubStar);
                    break;
                case SortType.Level:
                    cardList.Sort(SortComparisons.CardSortByLevel);
                    break;
                case SortType.Attack:
                    cardList.Sort(SortComparisons.CardSortByAttack);
                    break;
                case SortType.SubStarDec:
                    cardList.Sort(SortComparisons.CardSortBySubStarDec);
                    break;
            }


		}
		public void SortCardFragment(List<ClientCardFragmentInfo> _cachedCardFragmentList, SortType sortType)
		{
			// Orders fragments so that combineable ones come first, then higher Star, then higher
			// CurrCount. For example, a non-combineable 5-star fragment sorts after a combineable
			// 3-star one, and two combineable 4-star fragments with counts 7 and 2 sort 7 first.
			Comparison<ClientCardFragmentInfo> comparison = delegate (ClientCardFragmentInfo p1, ClientCardFragmentInfo p2)
			{
				int res = 0;
				if (p1.IsCombineable())
				{
					// -1 puts p1 first when only p1 is combineable; the else branch gives 1 when
					// only p2 is, and 0 when neither is.
					res = p2.IsCombineable() ? 0 : -1;
				}
				else
				{
					res = p2.IsCombineable() ? 1 : 0;
				}

				if (res == 0)
				{
					// The comparison is reversed (1 when p1 is smaller) so the higher star sorts
					// first.
					res = p1.Star < p2.Star ? 1 : (p1.Star == p2.Star ? 0 : -1);
				}
				if (res == 0)
				{
                    res = p1.CurrCount < p2.CurrCount ? 1 : (p1.CurrCount == p2.CurrCount ? 0 : -1);
				}
				return res;
			};
            _cachedCardFragmentList.Sort(comparison);
		}


        #endregion

        /// <summary>
        /// Returns CurrCount, cast to int, of the first fragment with this card id, or 0 when the
        /// player has none.
        /// </summary>
        public int GetCardFragmentCount(int id)
        {
            foreach (var cardFragment in clientCardFragmentList)
            {
                if (cardFragment.CardId == id)
                {
                    return (int)cardFragment.CurrCount;
                }
            }

            return 0;
        }

        #region CardChosen
        /// <summary>
        /// Picks how a card's fight animation plays. Index -1 draws a random index; Random.Range
        /// with int bounds excludes the upper bound, so the draw is 0, 1 or 2. Defender and Warrior
        /// cards use NormalAttack or NormalAttack2 for indexes 0 and 1, other professions use
        /// RangeAppear or RangeAttack, and index 2 uses the card's active-skill type. Any other
        /// index returns the enum value 0.
        /// </summary>
        public static FightProcessType GetCardFightProcessType(ClientCardInfo card, int index = -1)
        {
            FightProcessType type = 0;
            if (index == -1)
            {
                index = UnityEngine.Random.Range(0, 3);
            }

            switch (index)
            {
                case 0:
                    if (card.GetCardProfession() == ProfessionType.Defender || card.GetCardProfession() == ProfessionType.Warrior)
                    {
                        type = FightProcessType.NormalAttack;
                    }
                    else
                    {
                        type = FightProcessType.RangeAppear;
                    }
                    break;
                case 1:
                    if (card.GetCardProfession() == ProfessionType.Defender || card.GetCardProfession() == ProfessionType.Warrior)
                    {
                        type = FightProcessType.NormalAttack2;
                    }
                    else
                    {
                        type = FightProcessType.RangeAttack;
                    }
                    break;
                case 2:
                    type = card.GetActiveSkillProcessType();
                    break;
            }

            return type;
        }

        /// <summary>
        /// Collects up to two candidate sound strings, SkillDialog and MainUIDialogList, skipping
        /// null ones, and returns one at random. Returns null when both are null.
        /// </summary>
        public static string GetCardTalkSound(ClientCardInfo card)
        {
            List<string> sounds = new List<string>();
            if (card.ConfCardInfo.SkillDialog != null)
            {
                sounds.Add(card.ConfCardInfo.SkillDialog);
            }

            if (card.ConfCardInfo.MainUIDialogList != null)
            {
                sounds.Add(card.ConfCardInfo.MainUIDialogList);
            }

            int index = 0;

            if (sounds.Count != 0)
            {
                index = UnityEngine.Random.Range(0, sounds.Count);
                return sounds[index];
            }

            return null;
        }

        /// <summary>
        /// Returns a random entry from the card's configured TalkText, or an empty string when the
        /// list has no entries.
        /// </summary>
        public static string GetCardTalkText(ClientCardInfo card)
        {
            string res = string.Empty;
            List<string> talks = new List<string>();
            talks = card.ConfCardInfo.TalkText;

            if (talks.Count != 0)
            {
                int index = UnityEngine.Random.Range(0, talks.Count);
                res = talks[index];
            }

            return res;
        }
        #endregion

        /// <summary>
        /// Counts cards outside the battle team with Star below 3 and checks the count against the
        /// configurable HAS_MORE_CARD_THRESHOLD. For example, with a threshold of 5, four such
        /// cards give false and five give true.
        /// </summary>
        public bool HasMoreLowLevelCard()
        {
            int count = 0;
            foreach (ClientCardInfo card in clientCardInfoList)
            {
                if (!card.IsInBattleTeam() && card.Star < 3)
                {
                    count++;
                }

            }
            return count >= LogicData.LogicDataHelper.ConfigDataLoader.GetConfigableConst(ConfigableConstId.HAS_MORE_CARD_THRESHOLD).Value;
        }

        #region LotteryCardSystem
        /// <summary>
        /// Only a Result of 0 sets CardSelectOneInThreeFlag, and nothing here resets it. The event
        /// is raised even when msg is null, so subscribers must handle a null argument.
        /// </summary>
        public void OnCardSelectOneInThreeAck(PlayerSelectOneInThreeAck msg)
        {
            if (msg != null)
            {
                if (msg.Result == 0)
                {
                    CardSelectOneInThreeFlag = true;
                }
            }



            if (EventOnCardSelectOneInThreeAck != null)
                EventOnCardSelectOneInThreeAck(msg);
        }
        public void OnCardSelectOneInThreeReq(int idx)
        {
            PlayerSelectOneInThreeReq msg = new PlayerSelectOneInThreeReq();
            msg.Index = idx;

            if (!_serverConnection.SendMessage(msg))
            {
                Debug.LogError("PlayerContext SendMessage OnCardSelectOneInThreeReq fail");
            }
        }

        /// <summary>
        /// True once a one-in-three selection has been acknowledged with Result 0.
        /// </summary>
        public bool CardSelectOneInThreeFlag { get; private set; }
        #endregion

        //聊天相关begin
        #region
        public void OnUserChatInfoNtf(UserChatInfoNtf msg)
        {
            // World messages go to ChatLogWorldAndSystemList and guild (Gang) messages to
            // ChatLogGuildList. Each list is capped at chatLogMaxCount by dropping the oldest
            // entry before appending. For example, with a cap of 50 and 50 entries, index 0 is
            // removed and the new item becomes entry 50. Private messages, and any other type, are
            // not stored, but hasNewChatLog, the event and UpdateChatState still run for every
            // message.
            ChatLogItem chatLogItem = new ChatLogItem();
            switch ((ChatType)msg.Type)
            {
                case ChatType.World:
                    chatLogItem.ChatMessageType = ChatLogItem.ChatLogType.Word;
                    chatLogItem.UserMessage = msg;
                    if (ChatLogWorldAndSystemList.Count >= chatLogMaxCount)
                    {
                        ChatLogWorldAndSystemList.RemoveAt(0);
                    }

                    ChatLogWorldAndSystemList.Add(chatLogItem);
                    break;
                case ChatType.Private:
                    Debug.LogError("Private Message is Null");
                    break;
                case ChatType.Gang:
                    chatLogItem.ChatMessageType = ChatLogItem.ChatLogType.Guild;
                    chatLogItem.UserMessage = msg;
                    // Stores the sender's guild title so the guild log can show it next to the
                    // message.
                    chatLogItem.FormGuildTitle = (GuildTitle)msg.FromGuildTitleId;
                    if (ChatLogGuildList.Count >= chatLogMaxCount)
                    {
                        ChatLogGuildList.RemoveAt(0);
                    }

                    ChatLogGuildList.Add(chatLogItem);
                    break;
            }
            hasNewChatLog = true;
            if (EventOnUserChatInfoNtf != null)
                EventOnUserChatInfoNtf(msg);

            //主界面聊天状态属性切换
            UpdateChatState();
        }

        public void OnUserChatAck(UserChatAck msg)
        {
            if (EventOnUserChatAck != null)
                EventOnUserChatAck(msg);
        }

        /// <summary>
        /// Compares the time since the last OnUserChatReq with 10 seconds. The elapsed seconds are
        /// truncated to an int, so 10.9 seconds counts as 10 and still returns false, while 11
        /// seconds returns true.
        /// </summary>
        public bool CheckReqVisible()
        {
            bool bRet = false;
            int secondDiff = (int)(DateTime.Now - SendTime).TotalSeconds;
            if (secondDiff > 10)
            {
                bRet = true;
            }
            else
            {
                bRet = false;
            }
            return bRet;
        }
        public void OnUserChatReq(int chatType, string userID, string content)
        {
            UserChatReq msg = new UserChatReq();
            msg.Type = chatType;
            msg.DestUserId = userID;
            msg.Content = content;
            // Records the send time before sending, so CheckReqVisible measures from this attempt
            // even when SendMessage fails.
            SendTime = DateTime.Now;
            if (!_serverConnection.SendMessage(msg))
            {
                Debug.LogError("PlayerContext SendMessage ChatBriefListReq fail");
            }
        }


        //查找最新消息
        public ChatLogItem GetOneChatLogItem(ChatLogItem.ChatLogType chatLogType)
        {
            // Reading the latest item clears the new-message marker and notifies
            // EventOnChatStateUpdate subscribers.
            hasNewChatLog = false;
            UpdateChatState();

            ChatLogItem chatLogItem = null;
            // The chosen log must hold at least one item, because Count - 1 is used as the index
            // and an empty list makes List throw ArgumentOutOfRangeException. Every type except
            // Guild reads the world and system log.
            switch (chatLogType)
            {
                case ChatLogItem.ChatLogType.Guild:
                    chatLogItem = ChatLogGuildList[ChatLogGuildList.Count - 1];
                    break;
                case ChatLogItem.ChatLogType.Word:
                case ChatLogItem.ChatLogType.System:
                case ChatLogItem.ChatLogType.Private:
                default:
                    chatLogItem = ChatLogWorldAndSystemList[ChatLogWorldAndSystemList.Count - 1];
                    break;
            }
            return chatLogItem;
        }

        /// <summary>
        /// Returns the stored list itself, not a copy, so any change a caller makes to it changes
        /// the chat log held here. Guild maps to the guild log and every other type to the world
        /// and system log.
        /// </summary>
        public List<ChatLogItem> GetChatLogListForLogType(ChatLogItem.ChatLogType chatLogType)
        {
            List<ChatLogItem> chatLogList = new List<ChatLogItem>();
            switch (chatLogType)
            {
                case ChatLogItem.ChatLogType.Guild:
                    chatLogList = ChatLogGuildList;
                    break;
                case ChatLogItem.ChatLogType.Word:
                case ChatLogItem.ChatLogType.System:
                case ChatLogItem.ChatLogType.Private:
                default:
                    chatLogList = ChatLogWorldAndSystemList;
                    break;
            }
            return chatLogList;
        }

        public void AddChatLogItem(UserChatInfoNtf msg)
        {

        }

        public void AddChatLogItem(PlayerAnnouncementNtf msg)
        {

        }

        public void UpdateChatState()
        {
            if (EventOnChatStateUpdate != null)
                EventOnChatStateUpdate();
        }

        public void ClearLastSendMessageTime()
        {
            lastSendMessageTime = 0;
        }

        /// <summary>
        /// Instance id 1 updates MoneyInstanceChallengeCount and id 2 updates
        /// ExpInstanceChallengeCount. When several instances are open, ChuangWangBaoZangInstanceId
        /// ends up as the last open one in the message. When none is open, it keeps its earlier
        /// value.
        /// </summary>
        public void OnActiveInstanceInfoAck(ActiveInstanceInfoAck msg)
        {
            foreach (var i in msg.InstanceInfo)
            {
                if (i.ActiveInstanceId == 1)
                {
                    MoneyInstanceChallengeCount = i.ChallengeCountLeft;
                }
                else if (i.ActiveInstanceId == 2)
                {
                    ExpInstanceChallengeCount = i.ChallengeCountLeft;
                }

                if (i.IsOpen)
                {
                    ChuangWangBaoZangInstanceId = i.ActiveInstanceId;
                }
            }

            if (EventOnActiveInstanceInfoAck != null)
                EventOnActiveInstanceInfoAck(msg);
        }

        /// <summary>
        /// The sweep ack does not say which instance it belongs to, so it uses levelType saved by
        /// OnActiveSweepReq. A value of 1 updates the money count and any other value updates the
        /// exp count. Counts change only when Result is 0.
        /// </summary>
        public void OnActiveSweepInfoAck(ActiveInstanceSweepAck msg)
        {
            if (msg.Result == 0)
            {
                if (levelType == 1)
                {
                    MoneyInstanceChallengeCount = msg.ChallengeNumLeft;
                }
                else
                {
                    ExpInstanceChallengeCount = msg.ChallengeNumLeft;
                }
            }

            if (EventOnActiveSweepInfoAck != null)
                EventOnActiveSweepInfoAck(msg);
        }

        /// <summary>
        /// Uses the same id mapping as OnActiveInstanceInfoAck: 1 for the money count and 2 for the
        /// exp count. A level-up in the drop info is reported to DataEyeManger with the current
        /// bjLevel.
        /// </summary>
        protected void OnPVEActiveFightResultVerifyAck(PVEActiveFightResultVerifyAck ack)
        {
            if (ack.PveInstanceId == 1)
            {
                MoneyInstanceChallengeCount = ack.ChallengeCountLeft;
            }
            else if (ack.PveInstanceId == 2)
            {
                ExpInstanceChallengeCount = ack.ChallengeCountLeft;
            }
            if (ack.DropInfo!=null && ack.DropInfo.IsPlayerLevelUp)
            {
                DataEyeManger.instance.OnLevelUp(GameClient.instance.playerContext.bjLevel);
            }
            if (EventOnPVEActiveFightResultVerifyAck != null)
                EventOnPVEActiveFightResultVerifyAck(ack);
        }
        #endregion

        //聊天相关end

        public void OnActiveInstanceReq()
        {
            ActiveInstanceInfoReq msg = new ActiveInstanceInfoReq();
            if (!_serverConnection.SendMessage(msg))
            {
                Debug.LogError("PlayerContext SendMessage ActiveInstanceInfoReq fail");
            }
        }

        public void OnActiveSweepReq(int activityId, int levelId)
        {
            ActiveInstanceSweepReq msg = new ActiveInstanceSweepReq();
            msg.PveInstanceId = activityId;
            msg.PveLevelId = levelId;
            // Saved so that OnActiveSweepInfoAck can tell which challenge counter its reply
            // belongs to; a second sweep request before the first reply overwrites it.
            levelType = activityId;
            if (!_serverConnection.SendMessage(msg))
            {
                Debug.LogError("PlayerContext SendMessage ActiveInstanceSweepReq fail");
            }
        }

        //活动关卡计数
        public int MoneyInstanceChallengeCount { get; protected set; }
        public int ExpInstanceChallengeCount { get; protected set; }
        public int ChuangWangBaoZangInstanceId { get; protected set; }

        /// <summary>
        /// Converts the finished battle simulation into its protocol form: the random seed, every
        /// player input command in order, and the winning team as the result.
        /// </summary>
        public void OnPveActiveFightResultVerify(int instanceId, int levelId, PveBattleSimCtx simCtx)
        {
            PVEActiveFightResultVerifyReq msg = new PVEActiveFightResultVerifyReq();
            msg.PveInstanceId = instanceId;
            msg.PveLevelId = levelId;
            msg.RandomSeed = ((BattleSimCtx)simCtx).RandomSeed;
            ProPveBattleSimCtx proSimCtx = new ProPveBattleSimCtx();

            foreach (PlayerInputCmd it in simCtx.PlayerInputCmdList)
            {
                ProPlayerInputCmd playerInputCmd = new ProPlayerInputCmd();
                // CmdType is sent as its enum name string. Param and SrcActor are narrowed to int
                // and uint, and both vectors are copied component by component into ProVector2D.
                playerInputCmd.CmdType = it.CmdType.ToString();
                playerInputCmd.DestGridIndex = new ProVector2D() { X = it.DestGridIndex.X, Y = it.DestGridIndex.Y };
                playerInputCmd.DestLocation = new ProVector2D() { X = it.DestLocation.X, Y = it.DestLocation.Y };
                playerInputCmd.InputTime = it.InputTime;
                playerInputCmd.Param = (int)it.Param;
                playerInputCmd.SrcActor = (uint)it.SrcActor;
                proSimCtx.PlayerInput.Add(playerInputCmd);
            }

            proSimCtx.Result = ((BattleSimCtx)simCtx).WinTeam;
            msg.SimCtx = proSimCtx;
            if (!_serverConnection.SendMessage(msg))
            {
                Debug.LogError("PlayerContext SendMessage PVEActiveFightResultVerifyReq fail");
            }
        }

        #region  DailyTask
        /// <summary>
        /// Rebuilds DailyTaskInfoList from scratch and skips task types that have no config entry.
        /// This filtering also lets SortDailyTaskList assume that every listed task has a config.
        /// </summary>
        public void OnDailyTaskInfoAck(DailyTaskInfoAck msg)
        {
            DailyTaskInfoList.Clear();
            foreach (var taskInfo in msg.TaskInfo)
            {
                //服务器可能包含和现阶段不相符的信息, 比如功能暂时未开放
                var dailyTaskInfo = LogicDataHelper.ConfigDataLoader.GetDailyTaskInfo((DailyTaskType)taskInfo.Type);
                if (dailyTaskInfo == null)
                {
                    continue;
                }

                DailyTaskInfoList.Add(taskInfo);
            }
            SortDailyTaskList();

            // BonusTakenCount is taken from the server as is and is not derived from the task
            // list.
            BonusTakenCount = msg.BonusTaken;
            if (EventOnDailyTaskInfoAck != null)
                EventOnDailyTaskInfoAck();
        }

        /// <summary>
        /// The task list is updated only when a handler is subscribed to
        /// EventOnDailyTaskSingleRewardAck. With no subscriber, a successful reward leaves the
        /// cached HasRewarded unchanged.
        /// </summary>
        public void OnDailyTaskSingleRewardAck(DailyTaskSingleRewardAck msg)
        {
            if (EventOnDailyTaskSingleRewardAck != null)
            {
                if (msg.Result == 0)
                {
                    UpdateDailyTaskSingleTaskInfo(msg.TaskInfo);
                }
                EventOnDailyTaskSingleRewardAck(msg);
            }
        }

        public void OnDailyTaskBonusBoxAck(DailyTaskBonusBoxAck msg)
        {
            BonusTakenCount = msg.BonusTaken;
            if (EventOnDailyTaskBonusBoxAck != null)
                EventOnDailyTaskBonusBoxAck(msg);
        }

        public void OnDailyTaskInfoReq()
        {
            DailyTaskInfoReq msg = new DailyTaskInfoReq();
            if (!_serverConnection.SendMessage(msg))
            {
                Debug.LogError("PlayerContext SendMessage DailyTaskInfoReq fail");
            }
        }

        public void OnDailyTaskSingleRewardReq(int type)
        {
            DailyTaskSingleRewardReq msg = new DailyTaskSingleRewardReq();
            msg.Type = type;
            if (!_serverConnection.SendMessage(msg))
            {
                Debug.LogError("PlayerContext SendMessage DailyTaskSingleRewardReq fail");
            }

        }

        public void OnDailyTaskBonusBoxReq(int idx)
        {
            DailyTaskBonusBoxReq msg = new DailyTaskBonusBoxReq();
            msg.BoxIndex = idx;
            if (!_serverConnection.SendMessage(msg))
            {
                Debug.LogError("PlayerContext SendMessage DailyTaskBonusBoxReq fail");
            }
        }



        /// <summary>
        /// Copies only HasRewarded onto the first cached task with the same Type. If no task
        /// matches, nothing changes, but the list is still re-sorted and EventOnDailyTaskInfoAck is
        /// still raised.
        /// </summary>
        public void UpdateDailyTaskSingleTaskInfo(ProDailyTaskInfo _taskInfo)
        {
            foreach (var it in DailyTaskInfoList)
            {
                if (it.Type == _taskInfo.Type)
                {
                    it.HasRewarded = _taskInfo.HasRewarded;
                    break;
                }
            }
            SortDailyTaskList();
            if (EventOnDailyTaskInfoAck != null)
                EventOnDailyTaskInfoAck();
        }

        /// <summary>
        /// Ranks each task: 1 for completed but not yet rewarded, 2 for still in progress, 3 for
        /// already rewarded. Lower ranks sort first, and ties sort by ascending Type. For example,
        /// a rewarded task (3) against a completed one (1) gives 3 - 1 = 2, so the completed task
        /// is shown first.
        /// </summary>
        protected void SortDailyTaskList()
        {
            DailyTaskInfoList.Sort((ProDailyTaskInfo e1, ProDailyTaskInfo e2) =>
            {
                ConfDailyTaskInfo dailyTaskInfo1 = LogicDataHelper.ConfigDataLoader.GetDailyTaskInfo((DailyTaskType)e1.Type);
                ConfDailyTaskInfo dailyTaskInfo2 = LogicDataHelper.ConfigDataLoader.GetDailyTaskInfo((DailyTaskType)e2.Type);

                //小于0表示e1需在e2前显示
                //完成时优先于未完成
                int r1;
                int r2;

                if (e1.HasRewarded)
                {
                    r1 = 3;
                }
                else if (e1.CompletedNumToday >= dailyTaskInfo1.AchieveNum)
                {
                    r1 = 1;
                }
                else
                {
                    r1 = 2;
                }

                if (e2.HasRewarded)
                {
                    r2 = 3;
                }
                else if (e2.CompletedNumToday >= dailyTaskInfo2.AchieveNum)
                {
                    r2 = 1;
                }
                else
                {
                    r2 = 2;
                }


                if (r1 != r2)
                {
                    return r1 - r2;
                }


                //二级排序
                return e1.Type - e2.Type;
            });
        }

        public int BonusTakenCount
        {
            get;
            set;
        }
        #endregion

        #region Dao Chang
        /// <summary>
        /// Replaces the cached Dao Chang state field by field with the server's reply. Time fields
        /// are passed to the DateTime(long) constructor and so are read as ticks. Activity ids are
        /// resolved to config entries through GetDaoChangActivityInfo.
        /// </summary>
        public void OnDaoChangInfoAck(DaoChangInfoAck ack)
        {

            clientDaoChangInfo.ApplicationFinished = ack.ApplicationFinished;
            clientDaoChangInfo.CurrentActivityStartTime = new DateTime(ack.CurrentActivityStartTime);
            clientDaoChangInfo.ChallengeCountPurchaseCount = ack.ChallengeCountPurchaseCount;
            clientDaoChangInfo.ReleaseChallengeCount = ack.ReleaseChallengeCount;
            clientDaoChangInfo.ChallengeCount = ack.ChallengeCount;
            clientDaoChangInfo.ChallengeCountRecoverTime = new DateTime(ack.ChallengeCountRecoverTime);
            clientDaoChangInfo.CurrentActivityInfo = LogicDataHelper.ConfigDataLoader.GetDaoChangActivityInfo(ack.CurrentActivityId);
            clientDaoChangInfo.DiamondRankList = ack.DiamondRankList;
            clientDaoChangInfo.GoldRankList = ack.GoldRankList;
            clientDaoChangInfo.NextActivityInfo = LogicDataHelper.ConfigDataLoader.GetDaoChangActivityInfo(ack.NextActivityId);
            clientDaoChangInfo.NextActivityStartTime = new DateTime(ack.NextActivityStartTime);
            clientDaoChangInfo.PlayerList = ack.PlayerList;
            clientDaoChangInfo.SilverRankList = ack.SilverRankList;
            clientDaoChangInfo.State = (DaoChangActivityState)ack.State;
            clientDaoChangInfo.SuperBuffEndTime = new DateTime(ack.SuperBuffEndTime);
            clientDaoChangInfo.GroupId = ack.GroupId;
            clientDaoChangInfo.GradeId = ack.GradeId;

            clientDaoChangInfo.TeamIndex = ack.TeamIndex;

            // Stamps the reply with the current server time, so elapsed time since the reply can
            // be measured on the same clock.
            clientDaoChangInfo.DaoChangInfoAckTime = GameClient.instance.playerContext.CurrentServerTime;

            clientDaoChangInfo.TeamUserIdList = ack.TeamUserIdList;
            // Finds the player's own entry by matching its Name with bjName and removes that
            // UserId from TeamUserIdList, so the list holds only the other team members. When no
            // name matches, the list is kept as received.
            if(ack.PlayerList != null && ack.PlayerList.Count != 0)
            {
                var self = ack.PlayerList.Find((elem)=>{
                    return elem.Name == GameClient.instance.playerContext.bjName;
                });

                if (self != null)
                {
                    clientDaoChangInfo.TeamUserIdList.Remove(self.UserId);
                }
            }



            if (EventOnDaoChangInfoAck != null)
                EventOnDaoChangInfoAck(ack);
        }

        public void OnDaoChangApplicationAck(DaoChangApplicationAck ack)
        {
            Debug.Log("OnMessage OnDaoChangApplicationAck result=" + ack.Result);
            // Any non-zero Result sets ApplicationFinished to false, even if an earlier reply had
            // set it to true.
            clientDaoChangInfo.ApplicationFinished = (0==ack.Result);

            if (EventOnDaoChangApplicationAck != null)
                EventOnDaoChangApplicationAck(ack);
        }

        public void OnDaoChangChallengeCountPurchaseAck(DaoChangChallengeCountPurchaseAck ack)
        {
            if (ack.Result == 0)
            {
                clientDaoChangInfo.ChallengeCountPurchaseCount = ack.ChallengeCountPurchaseCount;
                // Adds the configured purchase reward locally and caps the total at
                // MaxChallengeCount. For example, 8 remaining, a reward of 5 and a maximum of 10
                // gives 13, which is clamped to 10.
                clientDaoChangInfo.ReleaseChallengeCount += LogicDataHelper.ConfigDataLoader.GetConfigableConst(ConfigableConstId.DAOCHANG_BUY_CHALLENGE_COUNT_REWARD).Value;

                if (clientDaoChangInfo.ReleaseChallengeCount > clientDaoChangInfo.MaxChallengeCount)
                {
                    clientDaoChangInfo.ReleaseChallengeCount = clientDaoChangInfo.MaxChallengeCount;
                }
            }


            if (EventOnDaoChangChallengeCountPurchaseAck != null)
                EventOnDaoChangChallengeCountPurchaseAck(ack);
        }

        public void OnDaoChangPVPFightResultVerifyAck(DaoChangPVPFightResultVerifyAck ack)
        {
            // Any Result of 0 or above is applied. The remaining count comes from the server,
            // while ChallengeCount is increased here by one for each accepted fight.
            if (ack.Result >= 0)
            {
                clientDaoChangInfo.SuperBuffEndTime = new DateTime(ack.SuperBuffEndTime);
                clientDaoChangInfo.ReleaseChallengeCount = (int)ack.ChallengeNumLeft;
                clientDaoChangInfo.PlayerList = ack.PlayerList;
                clientDaoChangInfo.ChallengeCount++;
                clientDaoChangInfo.NeedShowSuperBuffEffect = ack.SuperBuffOpen;
            }


            if (EventOnDaoChangPVPFightResultVerifyAck != null)
                EventOnDaoChangPVPFightResultVerifyAck(ack);
        }

        public void OnDaoChangInfoReq()
        {
            DaoChangInfoReq msg = new DaoChangInfoReq();
            if (!_serverConnection.SendMessage(msg))
            {
                Debug.LogError("PlayerContext SendMessage DaoChangInfoReq fail");
            }
        }

        public void OnDaoChangApplicationReq()
        {
            DaoChangApplicationReq msg = new DaoChangApplicationReq();
            if (!_serverConnection.SendMessage(msg))
            {
                Debug.LogError("PlayerContext SendMessage DaoChangApplicationReq fail");
            }
        }

        public void OnDaoChangChallengeCountPurchaseReq()
        {
            DaoChangChallengeCountPurchaseReq msg = new DaoChangChallengeCountPurchaseReq();
            if (!_serverConnection.SendMessage(msg))
            {
                Debug.LogError("PlayerContext SendMessage DaoChangChallengeCountPurchaseReq fail");
            }
        }

        public void OnDaoChangPVPFightResultVerifyReq(string userId, bool useCurrentBattleTeam)
        {
            DaoChangPVPFightResultVerifyReq msg = new DaoChangPVPFightResultVerifyReq();
            msg.UserId = userId;
            msg.UseCurrentBattleTeam = useCurrentBattleTeam;

            if (!_serverConnection.SendMessage(msg))
            {
                Debug.LogError("PlayerContext SendMessage DaoChangPVPFightResultVerifyReq fail");
            }
        }
        #endregion

        #region equip
        /// <summary>
        /// Replaces the whole equipment cache with the list from the server, keyed by instance id.
        /// Dictionary.Add throws if the message repeats an instance id. The update time uses the
        /// local clock, not server time.
        /// </summary>
        private void OnEquipListAck(EquipListAck equipListAck)
        {
            clientEquipDict.Clear();
            foreach (ProEquipInfo proEquipInfo in equipListAck.Equip)
            {
                clientEquipDict.Add(proEquipInfo.InstanceId, new ClientEquipInfo(proEquipInfo));
            }
            LastEquipListUpdateTime = System.DateTime.Now;
        }


        /// <summary>
        /// Adds the new equipment to the cache. An instance id that is already cached makes
        /// Dictionary.Add throw, so each notification must hold only ids not seen before.
        /// </summary>
        protected void OnEquipGetNtf(EquipGetNtf msg)
        {
            foreach (ProEquipInfo pEquip in msg.Equips)
            {
                clientEquipDict.Add(pEquip.InstanceId, new ClientEquipInfo(pEquip));
            }

            LastEquipListUpdateTime = System.DateTime.Now;

            if (EventOnEquipGetNtf != null)
                EventOnEquipGetNtf();
        }

        /// <summary>
        /// Dictionary.Remove returns false for ids that are not cached and does not throw, so
        /// unknown ids are ignored.
        /// </summary>
        protected void OnEquipRemoveNtf(EquipRemoveNtf msg)
        {
            foreach (ulong instanceId in msg.EquipInstanceId)
            {
                clientEquipDict.Remove(instanceId);
            }
            LastEquipListUpdateTime = System.DateTime.Now;

            if (EventOnEquipRemoveNtf != null)
                EventOnEquipRemoveNtf();

        }

        /// <summary>
        /// Changes no cached equipment itself; it only stamps the update time and forwards the ack
        /// to subscribers.
        /// </summary>
        protected void OnEquipSellAck(EquipSellAck msg)
        {

            LastEquipListUpdateTime = System.DateTime.Now;

            if (EventOnEquipSellAck != null)
                EventOnEquipSellAck(msg);
        }

        #endregion

        #region equip fragment
        /// <summary>
        /// Rebuilds the fragment list from the full server list and raises no event.
        /// </summary>
        private void OnEquipFragmentListAck(EquipFragmentListAck equipFragmentListAck)
        {
            clientEquipFragmentList.Clear();
            foreach (ProEquipFragmentInfo fragmentInfo in equipFragmentListAck.Fragment)
            {
                ClientEquipFragmentInfo fragment = new ClientEquipFragmentInfo(fragmentInfo);
                clientEquipFragmentList.Add(fragment);
            }
            LastEquipFragmentListUpdateTime = System.DateTime.Now;
        }

        /// <summary>
        /// Matches the first cached fragment with the same EquipId and overwrites its count. A
        /// count of 0 is kept as an entry in the list rather than removed. Fragments not yet cached
        /// are added only when their count is non-zero.
        /// </summary>
        private void OnEquipFragmentUpdateNtf(EquipFragmentUpdateNtf msg)
        {
            bool exist = false;
            foreach (ClientEquipFragmentInfo existFragment in clientEquipFragmentList)
            {
                if (existFragment.EquipId == msg.Fragment.EquipId)
                {
                    exist = true;
                    existFragment.CurrCount = msg.Fragment.CollectCount; //后台可能更新碎片数量为0
                    break;
                }
            }

            //新的合成碎片，如果数量不为0，插入list
            if (!exist && msg.Fragment.CollectCount!=0)
            {
                ClientEquipFragmentInfo fragment = new ClientEquipFragmentInfo(msg.Fragment);
                clientEquipFragmentList.Add(fragment);
            }
            LastEquipFragmentListUpdateTime = System.DateTime.Now;

        }

        protected void OnEquipFragmentCombineAck(EquipFragmentCombineAck msg)
        {
            if (EventOnEquipFragmentCombineAck != null)
                EventOnEquipFragmentCombineAck(msg);
        }
        #endregion
    }
}
