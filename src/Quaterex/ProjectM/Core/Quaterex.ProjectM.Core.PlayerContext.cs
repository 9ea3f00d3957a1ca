/*
 * Part of the player context that both sends requests to the game server and applies the server's
 * replies to client-side state. Each request method builds a protocol message, sends it over
 * _serverConnection, and only logs if the send fails. Each Ack or Ntf handler updates cached state
 * such as the kongfu dictionary, the kongfu fragment list, the JuXianZhuang counters and the
 * player's base stats, and then raises the matching event so listeners read state that is already
 * updated. Some handlers rely on values stored when the request was sent, so a reform or rob
 * request must come before its reply, and login must run before any other request.
 */
#define DEBUG
using System;
using System.Collections.Generic;
using System.Linq;
using Quaterex.ProjectM.BattleSimulater;
using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LibClient;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Protocol;
using Quaterex.ProjectM.SDK;
using Quaterex.ProjectM.Tasks;
using UnityEngine;

namespace Quaterex.ProjectM.Core
{
    public partial class PlayerContext : IClientEventHandler
    {
        // 背包
        public ClientItemInfo GetItemInfoByIdNotInContext(int itemId)
        {
            // Builds a new item info for the id without looking in the player's inventory, so
            // nothing held by this context is returned or changed.
            ClientItemInfo clientItemInfo = new ClientItemInfo(itemId, 0);
            return clientItemInfo;
        }

        internal void SortItem(List<ClientItemInfo> _cachedItemList, Quaterex.ProjectM.ClientLogicData.SortType sortType)
        {
            // Sorts in place by the configured SortId only, highest first: with SortId 3 and 7,
            // p1=3 gives 1, so the item with 7 comes first; equal ids compare as 0.
            _cachedItemList.Sort(delegate(ClientItemInfo p1, ClientItemInfo p2)
            {
                int compareResult = 0;
                compareResult = p1.confItem.SortId < p2.confItem.SortId ? 1 : p1.confItem.SortId == p2.confItem.SortId ? 0 : -1;
                return compareResult;
            });
        }

        public void OnCardJinMaiChongXueAck(CardJinMaiChongXueAck ack)
        {
            Debug.Log("OnMessage OnCardJinMaiChongXueAck result=" + ack.Result);
            // Only a zero result changes the cached card; the event below fires for every result,
            // so listeners must check ack.Result themselves.
            if (ack.Result == 0)
            {
                Quaterex.ProjectM.ClientLogicData.ClientCardInfo clientCardinfo = GameClient.instance.playerContext.GetClientCardInfoById(ack.CardInstanceId);
                if (clientCardinfo != null)
                {
                    // Writes the server's new acupoint id straight onto the cached card so views
                    // reading the card pick it up without another request.
                    clientCardinfo.XueweiId = ack.CardXueWeiId;
                }
                else
                {
                    Debug.LogError("OnCardJinMaiChongXueAck: CardInfo NotFind: " + ack.CardInstanceId);
                }
            }
            if (EventOnCardJinMaiChongXueAck != null)
            {
                EventOnCardJinMaiChongXueAck(ack);
            }
        }

        public void OnCardJinMaiChongXueReq(ulong cardInstanceId, uint cardXueWeiId)
        {
            CardJinMaiChongXueReq req = new CardJinMaiChongXueReq();
            req.CardInstanceId = cardInstanceId;
            req.CardXueWeiId = cardXueWeiId;
            // A failed send is only logged; the caller gets no return value and no ack will arrive
            // for this request.
            if (!_serverConnection.SendMessage(req))
            {
                Debug.LogError("PlayerContext SendMessage DaoChangInfoReq fail");
            }
        }


        ////////////////////////////////////////////////////////////////////////////////////////////////////////
        /// 巨宴庄相关
        ////
        public void OnJuXianZhuangActiveInfoAck(JuxianzhuangActiveInfoAck msg)
        {
            // The VIP privilege is read for the current VIPLevel because the remaining refresh
            // count is the VIP allowance minus the refreshes already used.
            var vip = LogicDataHelper.ConfigDataLoader.GetVIPPrivilege(GameClient.instance.playerContext.VIPLevel);
            // When both are present, DefaultActive wins and DynamicActive is ignored; when both
            // are null the counters keep their old values.
            if (msg.DefaultActive != null)
            {
                JuXianZhuangRemainChallengeCount = msg.DefaultActive.ChallengeNumLeft;
                JuXianZhuangUsedRefreshCount = msg.DefaultActive.ChallengeNumSupply;
                // Example: a VIP allowance of 5 with ChallengeNumSupply 2 gives 3 refreshes left;
                // the value can go negative if the server reports more uses than the current
                // allowance.
                JuXianZhuangRemainRefreshCount = vip.JuxianzhuangChallengeRefreshCount - msg.DefaultActive.ChallengeNumSupply;
            }
            else if (msg.DynamicActive != null)
            {
                JuXianZhuangRemainChallengeCount = msg.DynamicActive.ChallengeNumLeft;
                JuXianZhuangUsedRefreshCount = msg.DynamicActive.ChallengeNumSupply;
                JuXianZhuangRemainRefreshCount = vip.JuxianzhuangChallengeRefreshCount - msg.DynamicActive.ChallengeNumSupply;
            }
            if (EventOnJuXianZhuangActiveInfoAck != null)
                EventOnJuXianZhuangActiveInfoAck(msg);
        }
        protected void OnJuxianzhuangFightResultVerifyAck(JuxianzhuangFightResultVerifyAck ack)
        {
            // Any non-negative result updates the challenge count, unlike the refresh and sweep
            // handlers, which accept only a zero result.
            if (ack.Result >= 0)
            {
                JuXianZhuangRemainChallengeCount = ack.ChallengeNumLeft;
            }
            // The level-up report uses bjLevel as it is at this point, so it depends on the player
            // level having been updated before this ack is handled.
            if (ack.DropInfo != null && ack.DropInfo.IsPlayerLevelUp)
            {

                DataEyeManger.instance.OnLevelUp(GameClient.instance.playerContext.bjLevel);
            }
            if (EventOnJuxianzhuangFightResultVerifyAck != null)
                EventOnJuxianzhuangFightResultVerifyAck(ack);
        }
        protected void OnJuxianzhuangChallengeNumRefreshAck(JuxianzhuangChallengeNumRefreshAck ack)
        {
            if (ack.Result == 0)
            {
                // Same counter rules as the active-info handler: remaining refreshes are the VIP
                // allowance minus ChallengeNumSupply, worked out again from the current VIPLevel.
                JuXianZhuangRemainChallengeCount = ack.ChallengeNumLeft;
                JuXianZhuangUsedRefreshCount = ack.ChallengeNumSupply;
                var vip = LogicDataHelper.ConfigDataLoader.GetVIPPrivilege(GameClient.instance.playerContext.VIPLevel);
                JuXianZhuangRemainRefreshCount = vip.JuxianzhuangChallengeRefreshCount - ack.ChallengeNumSupply;
            }

            if (EventOnJuxianzhuangChallengeNumRefreshAck != null)
                EventOnJuxianzhuangChallengeNumRefreshAck(ack);
        }
        protected void OnJuxianzhuangSweepAck(JuxianzhuangSweepAck ack)
        {
            if (ack.Result == 0)
            {
                // A sweep only changes the remaining challenges; the refresh counters are left as
                // they are.
                JuXianZhuangRemainChallengeCount = ack.ChallengeNumLeft;
            }
            if (EventOnJuxianzhuangSweepAck != null)
                EventOnJuxianzhuangSweepAck(ack);
        }
        public void OnJuxianzhuangActiveInfoReq()
        {
            JuxianzhuangActiveInfoReq req = new JuxianzhuangActiveInfoReq();
            if (!_serverConnection.SendMessage(req))
            {
                Debug.LogError("PlayerContext SendMessage JuxianzhuangActiveInfoReq fail");
            }
        }
        /// <summary>
        /// Sends the client's battle record so the server can replay it: the random seed plus every
        /// player input in order, so the server can reach the same result.
        /// </summary>
        public void OnJuxianzhuangFightResultVerifyReq(int instanceId, int levelId, PveBattleSimCtx simCtx, bool isDefaultInstance)
        {
            JuxianzhuangFightResultVerifyReq req = new JuxianzhuangFightResultVerifyReq();
            req.IsDefaultActive = isDefaultInstance;
            req.JuxianzhuangInstanceId = instanceId;
            req.PveLevelId = levelId;
            req.RandomSeed = simCtx.RandomSeed;
            ProPveBattleSimCtx proSimConst = new ProPveBattleSimCtx();
            foreach (var cmd in simCtx.PlayerInputCmdList)
            {
                ProPlayerInputCmd elemData = new ProPlayerInputCmd();
                // The command type is sent as its enum name string, not its number, so the names
                // must match what the server parses.
                elemData.CmdType = cmd.CmdType.ToString();
                elemData.DestGridIndex = new ProVector2D() { X = cmd.DestGridIndex.X, Y = cmd.DestGridIndex.Y };
                elemData.DestLocation = new ProVector2D() { X = cmd.DestLocation.X, Y = cmd.DestLocation.Y };
                elemData.InputTime = cmd.InputTime;
                // Param is narrowed to int and SrcActor to uint when copied onto the protocol
                // message.
                elemData.Param = (int)cmd.Param;
                elemData.SrcActor = (uint)cmd.SrcActor;
                proSimConst.PlayerInput.Add(elemData);
            }
            // WinTeam is cast by numeric value, so its enum values must line up with
            // ProSimBattleResultType.
            proSimConst.Result = (ProSimBattleResultType)simCtx.WinTeam;
            req.SimCtx = proSimConst;
            if (!_serverConnection.SendMessage(req))
            {
                Debug.LogError("PlayerContext SendMessage JuxianzhuangFightResultVerifyReq fail");
            }
        }
        public void OnJuxianzhuangChallengeNumRefreshReq(bool isDefaultActive)
        {
            JuxianzhuangChallengeNumRefreshReq req = new JuxianzhuangChallengeNumRefreshReq();
            req.IsDefaultActive = isDefaultActive;
            if (!_serverConnection.SendMessage(req))
            {
                Debug.LogError("PlayerContext SendMessage JuxianzhuangChallengeNumRefreshReq fail");
            }
        }
        public void OnJuxianzhuangSweepReq(int instanceId, int levelId, bool isDefaultActive)
        {
            JuxianzhuangSweepReq req = new JuxianzhuangSweepReq();
            req.InstanceId = instanceId;
            req.LevelId = levelId;
            req.IsDefaultActive = isDefaultActive;
            if (!_serverConnection.SendMessage(req))
            {
                Debug.LogError("PlayerContext SendMessage JuxianzhuangSweepReq fail");
            }
        }

        /// <summary>
        /// These counters are written only by the JuXianZhuang ack handlers above and stay at their
        /// last values until the next ack.
        /// </summary>
        public int JuXianZhuangRemainChallengeCount { get; set; }
        public int JuXianZhuangRemainRefreshCount { get; set; }
        public int JuXianZhuangUsedRefreshCount { get; set; }


        ////////////////////////////////////////////////////////////////////////////////////////////////////////
        /// 功法相关
        ////
        private void OnKongfuListAck(KongfuListAck kongfuListAck)
        {
            // A full list replaces the whole cache, so kongfus absent from the ack are dropped.
            clientKongfuDict.Clear();
            foreach (var kongfu in kongfuListAck.Kongfu)
            {
                // Dictionary.Add throws if the ack repeats an instance id.
                clientKongfuDict.Add(kongfu.InstanceId, new Quaterex.ProjectM.ClientLogicData.ClientKongfuInfo(kongfu, true));
            }
            // The timestamp is updated on every change to the kongfu set so other code can tell
            // the list has changed.
            lastKongfuListUpdateTime = System.DateTime.Now;
        }

        protected void OnKongfuGetNtf(KongfuGetNtf msg)
        {
            // 主要是新加入的那些
            foreach (var kongfu in msg.Kongfus)
            {
                // Added one at a time with Dictionary.Add, so an id already in the cache throws
                // and stops the loop partway.
                clientKongfuDict.Add(kongfu.InstanceId, new ClientKongfuInfo(kongfu, true));
            }
            lastKongfuListUpdateTime = System.DateTime.Now;
            if (EventOnKongfuGetNtf != null)
                EventOnKongfuGetNtf();
        }

        protected void OnKongfuRemoveNtf(KongfuRemoveNtf msg)
        {
            foreach (var kongfuInsId in msg.KongfuInstanceId)
            {
                // Dictionary.Remove returns false for unknown ids, so removing something not
                // cached is silently skipped.
                clientKongfuDict.Remove(kongfuInsId);
            }
            lastKongfuListUpdateTime = System.DateTime.Now;
            if (EventOnKongfuRemoveNtf != null)
                EventOnKongfuRemoveNtf();
        }


        private void OnKongfuFragmentListAck(KongfuFragmentListAck kongfuFragmentListAck)
        {
            // The fragment list is rebuilt from scratch; avoidBattleEndTime is also refreshed from
            // the same ack.
            clientKongfuFragmentList.Clear();
            avoidBattleEndTime = kongfuFragmentListAck.AvoidFightEndTime;
            HashSet<int> existFamilyIdSet = new HashSet<int>();
            foreach (var fragment in kongfuFragmentListAck.Fragment)
            {
                ClientKongfuFragmentInfo kongfuFragmentInfo = new ClientKongfuFragmentInfo(fragment);
                // Zero-count fragments are skipped here; if their kongfu is in the default
                // keep-exist list, the loop further down adds it back as an empty entry.
                if(kongfuFragmentInfo.CurrCount == 0)
                {
                    //只记录到保底等级，不显示
                    continue;
                }
                clientKongfuFragmentList.Add(kongfuFragmentInfo);
                // Ids of kongfus configured to stay visible are recorded so the default list below
                // does not add them a second time.
                if (kongfuFragmentInfo.ConfKongfuInfo.IsFragmentKeepExsit)
                {
                    // 记录家族Id
                    existFamilyIdSet.Add(kongfuFragmentInfo.KongfuId);
                }
            }
            //补充默认碎片列表
            List<ConfKongfu> defaultKongfuFragmentList = LogicDataHelper.ConfigDataLoader.GetKeepExistKongfuList(true);
            foreach (var confFragment in defaultKongfuFragmentList)
            {
                // Each configured keep-exist kongfu the server did not report gets an empty entry
                // built from a bare ProKongfuFragmentInfo that carries only its KongfuId.
                if (!existFamilyIdSet.Contains(confFragment.ID))
                {
                    ProKongfuFragmentInfo pro = new ProKongfuFragmentInfo();
                    pro.KongfuId = confFragment.ID;
                    clientKongfuFragmentList.Add(new ClientKongfuFragmentInfo(pro));
                }
            }


            if (EventOnKongfuFragmentListAck != null)
            {
                EventOnKongfuFragmentListAck(kongfuFragmentListAck);
            }
        }
        private void OnKongfuFragmentUpdateNtf(KongfuFragmentUpdateNtf msg)
        {
            // Updates the entry with the same KongfuId in place, or appends a new entry when none
            // matches.
            bool existFlag = false;
            foreach (var clientFragmentInfo in clientKongfuFragmentList)
            {
                if (clientFragmentInfo.KongfuId == msg.Fragment.KongfuId)
                {
                    existFlag = true;
                    bool allZeroFlag = true;
                    //将id为指定id的碎片类型全部更新
                    clientFragmentInfo.Fragment.Clear();
                    foreach (var item in msg.Fragment.Fragment)
                    {
                        clientFragmentInfo.Fragment.Add(new KongfuFragment((short)item.Index, item.Num));
                        if (item.Num != 0)
                        {
                            allZeroFlag = false;
                        }
                    }

                    // Example: every Num is 0 and the config does not keep the kongfu, so the
                    // entry is removed; a keep-exist kongfu stays listed with zero counts.
                    if (allZeroFlag && !clientFragmentInfo.ConfKongfuInfo.IsFragmentKeepExsit)
                    {
                        //碎片全为0的情况下，保底等级的功法碎片不删除展示
                        clientKongfuFragmentList.Remove(clientFragmentInfo);
                    }
                    // The break is needed so the foreach stops before it would enumerate the list
                    // again after Remove changed it.
                    break;
                }
            }
            if (!existFlag)
            {
                // A new entry is added even when every count in the notification is zero.
                ClientKongfuFragmentInfo newClientFragmentInfo = new ClientKongfuFragmentInfo(msg.Fragment);
                clientKongfuFragmentList.Add(newClientFragmentInfo);
            }
            LastKongfuFragmentListUpdateTime = System.DateTime.Now;

            if (EventOnKongfuFragmentUpdateNtf != null)
                EventOnKongfuFragmentUpdateNtf();
        }
        protected void OnKongfuFragmentCombineAck(KongfuFragmentCombineAck msg)
        {
            if (EventOnKongfuFragmentCombineAck != null)
                EventOnKongfuFragmentCombineAck(msg);
        }


        protected void OnKongfuEnhanceAck(KongfuEnhanceAck msg)
        {
            if (msg.Result == 0)
            {
                // The lookup result is used without a null check, so a successful enhance for an
                // instance id not in the dictionary throws here.
                ClientKongfuInfo clientKongfuInfo = GameClient.instance.playerContext.GetClientKongfuInfoById(msg.Kongfu.InstanceId);
                clientKongfuInfo.EnhanceLevel = msg.Kongfu.EnhanceLevel;
                clientKongfuInfo.ReformLevel = msg.Kongfu.ReformLevel;
                clientKongfuInfo.CurrentExp = msg.Kongfu.CurrentExp;
                clientKongfuInfo.TotalExp = msg.Kongfu.TotalExp;
                ClientCardInfo owner = clientKongfuInfo.GetOwner();
                if (owner != null)
                {
                    // Marks the equipping card so its kongfu-based values are worked out again.
                    owner.SetKongfuDirtyFlag();
                }
            }
            // Fight power is recalculated for every result, successful or not.
            RecalcFightPower();
            if (EventOnKongfuEnhanceAck != null)
                EventOnKongfuEnhanceAck(msg);
        }

        protected void OnKongfuReformAck(KongfuReformAck msg)
        {
            if (msg.Result == 0)
            {
                // The reply carries no instance id, so the id saved by OnKongfuReform is used;
                // only one reform request can be in flight at a time.
                ClientKongfuInfo clientKongfuInfo = GameClient.instance.playerContext.GetClientKongfuInfoById(currReformKongfuInstanceId);
                clientKongfuInfo.ReformLevel = msg.ReformLevel;
                ClientCardInfo owner = clientKongfuInfo.GetOwner();
                if (owner != null)
                {
                    owner.SetKongfuDirtyFlag();
                }
            }
            if (EventOnKongfuReformAck != null)
                EventOnKongfuReformAck(msg);

        }

        protected void OnKongfuDecomposeAck(KongfuDecomposeAck msg)
        {
            if (EventOnKongfuDecomposeAck != null)
                EventOnKongfuDecomposeAck(msg);

        }

        public void OnKongfuDecompose(List<ulong> kongfuList)
        {
            KongfuDecomposeReq req = new KongfuDecomposeReq();
            // All ids go into one request, so the server gets the whole batch in a single message.
            req.KongfuInsIdList.AddRange(kongfuList);
            if (!_serverConnection.SendMessage(req))
            {
                Debug.LogError("PlayerContext SendMessage OnKongfuDecompose fail");
            }

        }
        public void OnKongfuEnhance(ulong targetInstanceId, List<ulong> costInstanceIdList)
        {
            KongfuEnhanceReq req = new KongfuEnhanceReq();
            req.KongfuInsId = targetInstanceId;
            // The cost kongfu ids are passed as material; this method does not remove them from
            // the cache, which happens only through later server messages.
            req.MaterialInsId.AddRange(costInstanceIdList);
            if (!_serverConnection.SendMessage(req))
            {
                Debug.LogError("PlayerContext SendMessage KongfuEnhanceReq fail");
            }
        }
        public void OnKongfuReform(ulong targetInstanceId)
        {
            KongfuReformReq req = new KongfuReformReq();
            req.KongfuInsId = targetInstanceId;
            // Stored before sending so OnKongfuReformAck knows which kongfu to update; it stays
            // set even when the send fails.
            currReformKongfuInstanceId = targetInstanceId;
            if (!_serverConnection.SendMessage(req))
            {
                Debug.LogError("PlayerContext SendMessage KongfuReformReq fail");
            }
        }
        public void OnKongfuFragmentListReq()
        {
            KongfuFragmentListReq kongfuFragmentListReq = new KongfuFragmentListReq();
            if (!_serverConnection.SendMessage(kongfuFragmentListReq))
            {
                Debug.LogError("PlayerContext SendMessage KongfuFragmentListReq fail");
            }
        }
        public void OnKongfuFragmentCombineReq(int kongfuId)
        {
            KongfuFragmentCombineReq kongfuFragmentCombineReq = new KongfuFragmentCombineReq();
            kongfuFragmentCombineReq.KongfuId = kongfuId;
            if (!_serverConnection.SendMessage(kongfuFragmentCombineReq))
            {
                Debug.LogError("PlayerContext SendMessage KongfuFragmentCombineReq fail");
            }
        }


        internal ClientKongfuInfo GetClientKongfuInfoById(UInt64 instanceId)
        {
            ClientKongfuInfo kongfu = null;
            // Returns null for an unknown instance id instead of throwing.
            if (!clientKongfuDict.TryGetValue(instanceId, out kongfu))
            {
                kongfu = null;
            }
            return kongfu;
        }

        internal ClientKongfuFragmentInfo GetClientKongfuFragmentInfoById(int kongfuId)
        {
            // Linear search that returns the first entry with the given KongfuId, or null if none
            // matches.
            foreach(ClientKongfuFragmentInfo info in clientKongfuFragmentList)
            {
                if(info.KongfuId == kongfuId)
                {
                    return info;
                }
            }
            return null;
        }
        internal void SortKongfu(List<ClientKongfuInfo> kongfuList, Quaterex.ProjectM.ClientLogicData.SortType sortType)
        {
            // Any sort type other than SubStarDec uses the default comparison, Default included.
            switch (sortType)
            {
                case SortType.Default:
                    kongfuList.Sort(SortComparisons.KongfuSortByDefault);
                    break;
                case SortType.SubStarDec:
                    kongfuList.Sort(SortComparisons.KongfuSortBySunstartDec);
                    break;
                default:
                    kongfuList.Sort(SortComparisons.KongfuSortByDefault);
                    break;
            }
        }

        /// <summary>
        /// 根据功法配置Id查询出当前玩家未装备的此功法数量
        /// </summary>
        /// <param name="kongfuId"></param>
        /// <param name="exceptKongfu">除了这把功法</param>
        /// <returns></returns>
        public int GetUnEquipedKongfuCountById(int kongfuId, ClientKongfuInfo exceptKongfu = null)
        {
            int count = 0;
            foreach (var item in clientKongfuDict)
            {
                ClientKongfuInfo kongfu = item.Value;
                // exceptKongfu is compared by reference and defaults to null, which excludes
                // nothing, so one specific instance can be left out of the count.
                if (kongfu.KongfuId == kongfuId && kongfu.IsEquiped() == false && kongfu != exceptKongfu)
                {
                    count++;
                }
            }
            return count;
        }

        public bool CheckKongfuType(ClientCardInfo card, ClientKongfuInfo kongfu, int exchangeSlot)
        {
            bool isEquip = false;
            // Returns true when any slot other than exchangeSlot holds a kongfu of the same
            // SubType; null slots are skipped. Passing a slot index outside the list checks every
            // slot.
            for (int i = 0; i < card.kongfuList.Count; i++)
            {
                if (card.kongfuList[i] != null)
                {
                    // The slot being swapped out is skipped so the kongfu being replaced does not
                    // count as a clash.
                    if (i != exchangeSlot) //因为都弹出提示 所以要去掉自身
                    {
                        if (card.kongfuList[i].ConfKongfuInfo.SubType == kongfu.ConfKongfuInfo.SubType)
                        {
                            isEquip = true;
                            break;
                        }
                    }
                }
            }
            return isEquip;
        }

        public int GetKongfuFragmentCount(int id)
        {
            // Returns the CurrCount of the first matching entry, or 0 when the id is not in the
            // list.
            foreach (ClientKongfuFragmentInfo kongfu in clientKongfuFragmentList)
            {
                if (kongfu.KongfuId == id)
                {
                    return kongfu.CurrCount;
                }
            }
            return 0;
        }

        /// <summary>
        /// Set whenever the kongfu set changes through a list ack, get notification or remove
        /// notification.
        /// </summary>
        public DateTime lastKongfuListUpdateTime { get; set; }

        /// <summary>
        /// 当前洗练的功法实例Id
        /// </summary>
        public ulong currReformKongfuInstanceId { get; set; }

        protected void OnKongfuRobAvoidingFightAck(KongfuRobAvoidingFightAck ack)
        {
            if (ack.Result == 0)
            {
                // Only a zero result moves the no-fight end time; the PVP fight handler below
                // accepts any non-negative result.
                avoidBattleEndTime = ack.AvoidFightEndTime;
            }
            if (EventOnKongfuRobAvoidingFightAck != null)
                EventOnKongfuRobAvoidingFightAck(ack);
        }

        protected void OnKongfuRobWinningStreakBonusAck(KongfuRobWinningStreakBonusAck ack)
        {
            if (EventOnKongfuRobWinningStreakBonusAck != null)
                EventOnKongfuRobWinningStreakBonusAck(ack);
        }

        protected void OnKongfuRobPlayerListAck(KongfuRobPlayerListAck ack)
        {
            if (EventOnKongfuRobPlayerListAck != null)
                EventOnKongfuRobPlayerListAck(ack);
        }

        protected void OnKognfuRobPVPFightAck(KognfuRobPVPFightAck ack)
        {
            if (ack.Result >= 0)
            {
                avoidBattleEndTime = ack.AvoidFightEndTime;
            }
            if (EventOnKongfuRobPVPFightAck != null)
                EventOnKongfuRobPVPFightAck(ack);
        }

        protected void OnKognfuContinueRobPVPFightAck(KognfuContinueRobPVPFightAck ack)
        {
            if (EventOnKongfuContinueRobPVPFightAck != null)
                EventOnKongfuContinueRobPVPFightAck(ack);
        }

        public void OnKongfuRobAvoidingFightReq()
        {
            KongfuRobAvoidingFightReq req = new KongfuRobAvoidingFightReq();
            if (!_serverConnection.SendMessage(req))
            {
                Debug.LogError("PlayerContext SendMessage KongfuRobAvoidingFightReq fail");
            }
        }

        public void OnKongfuRobWinningStreakBonusReq(uint boxIndex)
        {
            KongfuRobWinningStreakBonusReq req = new KongfuRobWinningStreakBonusReq();
            req.BonusIndex = boxIndex;
            if (!_serverConnection.SendMessage(req))
            {
                Debug.LogError("PlayerContext SendMessage KongfuRobWinningStreakBonusReq fail");
            }
        }

        public void OnKongfuRobPlayerListReq(int kongfuId, int kongfuFragmentIndex)
        {
            // The chosen kongfu and fragment index are kept on the context before sending, so they
            // are set even if the send fails.
            CurrentRobKongfuId = kongfuId;
            CurrentRobKongfuIndex = kongfuFragmentIndex;
            KongfuRobPlayerListReq req = new KongfuRobPlayerListReq();
            req.KongfuId = kongfuId;
            req.KongfuFragmentIndex = kongfuFragmentIndex;
            if (!_serverConnection.SendMessage(req))
            {
                Debug.LogError("PlayerContext SendMessage KongfuRobPlayerListReq fail");
            }
        }

        public void OnKongfuRobRefreshReq()
        {
            KongfuRobRefreshReq req = new KongfuRobRefreshReq();
            if (!_serverConnection.SendMessage(req))
            {
                Debug.LogError("PlayerContext SendMessage KongfuRobRefreshReq fail");
            }
        }

        public void OnKognfuRobPVPFightReq(uint opponentIndex)
        {
            KognfuRobPVPFightReq req = new KognfuRobPVPFightReq();
            req.Index = opponentIndex;
            if (!_serverConnection.SendMessage(req))
            {
                Debug.LogError("PlayerContext SendMessage KognfuRobPVPFightReq fail");
            }
        }

        public void OnKognfuContinueRobPVPFightReq(uint opponentIndex)
        {
            KognfuContinueRobPVPFightReq req = new KognfuContinueRobPVPFightReq();
            req.Index = opponentIndex;
            if (!_serverConnection.SendMessage(req))
            {
                Debug.LogError("PlayerContext SendMessage KognfuContinueRobPVPFightReq fail");
            }
        }

        public bool IsExistNewKongfuRobRecord { get; private set; }

        /// <summary>
        /// 开始界面验证登录
        /// </summary>
        /// <param name="serverAddress"></param>
        /// <param name="serverPort"></param>
        /// <param name="authToken">SDK得到的LoginToken</param>
        /// <param name="loginRealmId">服务器列表标签页的Id</param>
        public virtual void StartGameAuthLogin(string serverAddress, int serverPort, string authToken,string loginRealmId)
        {
            // Logs the address, port and local time, but not the token.
            Debug.Log(string.Format("PlayerContext StartGameAuthLogin serverAddress={0} port={1} t={2}", serverAddress, serverPort, DateTime.Now));
            if (_serverConnection == null)
            {
                // The connection is taken from GameClient only when none is cached yet; after that
                // the cached one is reused.
                _serverConnection = GameClient.instance.serverConnection;
            }
            // Moves the state machine into the auth-login start state before connecting; the
            // result of the transition is not checked here.
            _fsm.SetStateCheck(PlayerContextStateMachine.EventCode.OnAuthLoginStart, PlayerContextStateMachine.StateCode.Invalid);

            string deviceId = "";
            // With the platform SDK the device id comes from the SDK; otherwise a fixed string is
            // sent.
            if (GameClient.instance.preferences.WorkWithPlatformSDK)
            {
                deviceId = SDKManager.instance.GetDeviceId();
            }
            else
            {
                deviceId = "longininwithoutsdk";
            }

            if (!_serverConnection.LoginByAuthToken(serverAddress, serverPort, authToken, ClientVersion, deviceId,loginRealmId))
            {
                Debug.LogError("PlayerContext LoginByAuthToken fail");
                // A failed connect is reported to listeners as the code -100 through the same
                // event that carries the server's login reply.
                if (EventOnLoginByAuthTokenAck != null)
                    EventOnLoginByAuthTokenAck(-100);
                return;
            }




        }

        public void StartFakeGameAuthLogin(string serverAddress, int serverPort, string authToken)
        {
            // Swaps in a FakeLibClient on GameClient unless one is already there, then runs the
            // normal auth login with an empty realm id.
            if (!(GameClient.instance.serverConnection is FakeLibClient))
            {
                GameClient.instance.serverConnection = new FakeLibClient(this);
            }
            StartGameAuthLogin(serverAddress, serverPort, authToken,string.Empty);
        }
        /// <summary>
        /// 用sessionToken开始重连游戏服务器
        /// </summary>
        /// <returns>0 表示成功开始请求；其余值表示错误</returns>
        public int StartGameSessionLogin()
        {
            Debug.Log("PlayerContext StartGameSessionLogin");
            // Returns -1 both when no session token is held and when the state machine refuses the
            // transition, and -2 when the connection call fails.
            if (_sessionToken == null)
                return -1;
            //开始联网会话登录
            if (_fsm.SetStateCheck(PlayerContextStateMachine.EventCode.OnSessionLoginStart, PlayerContextStateMachine.StateCode.Invalid) == PlayerContextStateMachine.StateCode.Invalid)
            {
                Debug.LogError("PlayerContext LoginBySessionToken SetStateCheck fail");
                return -1;
            }
            if (!_serverConnection.LoginBySessionToken(_sessionToken, ClientVersion))
            {
                Debug.LogError("PlayerContext LoginBySessionToken fail");
                return -2;
            }
            return 0;
        }

        /// <summary>
        /// 是否可以用sessionToken重连
        /// </summary>
        /// <returns></returns>
        public bool CheckForSessionLogin()
        {
            // Asks the state machine about the same session-login transition with an extra true
            // argument; any result other than Invalid means session login is allowed.
            return (_fsm.SetStateCheck(PlayerContextStateMachine.EventCode.OnSessionLoginStart, PlayerContextStateMachine.StateCode.Invalid, true) != PlayerContextStateMachine.StateCode.Invalid);
        }


        public void GetSortedClientInstanceList(List<Quaterex.ProjectM.ClientLogicData.ClientPveInstanceInfo> fillList)
        {
            // The caller's list is cleared and refilled from clientInstanceDict, so it can be
            // reused between calls without new allocations.
            fillList.Clear();
            foreach (var kvp in clientInstanceDict)
            {
                fillList.Add(kvp.Value);
            }
            fillList.Sort(delegate(ClientPveInstanceInfo p, ClientPveInstanceInfo n)
            {
                // Sorts ascending by SequenceId: for 3 and 5 the comparison gives -2, so sequence
                // 3 comes first.
                return p.ConfPveInstanceInfo.SequenceId - n.ConfPveInstanceInfo.SequenceId;
            });
        }

        /// <summary>
        /// 生成当前用来调试的Token
        /// </summary>
        /// <returns></returns>
        public string CreateFakeAuthToken(string platformUserId, string password, string platformName = "Self")
        {
            // Builds a pipe-separated token with the user id written twice: for user u1 and
            // password pw it gives 1|u1|u1|pw|Self|0|0.
            return string.Format("1|{0}|{1}|{2}|{3}|0|0", platformUserId, platformUserId, password, platformName);
        }

        

        protected void OnPlayerInfoAck(PlayerInfoAck msg)
        {
            Debug.Log(string.Format("PlayerContext OnPlayerInfoAck"));
            // Server time and the local reference time are recorded for every result, including
            // failures.
            _serverGameStartTime = msg.ServerCurrentTime;
            _clientGameStartDateTime = System.DateTime.Now;
            if (msg.Result == 1)//请求失败
            {
            }
            else if (msg.Result == 0)//请求成功
            {
                bjName = msg.Name;
                bjLevel = msg.Level;
                bjExp = msg.Exp;
                strength = msg.Strength;
                energy = msg.Energy;
                fightPower = msg.FightPower;
                gameMoney = msg.GameMoney;
                goldMoney = msg.GoldMoney;
                legacyPoint = msg.LegacyPoint;
                VIPLevel = msg.VIPLevel;
                // Countdowns arrive as seconds from now: StrengthCountdown 120 sets the next
                // strength gain two minutes after CurrentServerTime.
                strengthIncTime = CurrentServerTime.AddSeconds(msg.StrengthCountdown);
                energyIncTime = CurrentServerTime.AddSeconds(msg.EnergyCountdown);
                UserGuideCurrStep = msg.LastUserGuideId;
                ServerDNName = msg.ServerDNName;
                CardSelectOneInThreeFlag = msg.SelectOneInThreeFlag;
                GameMoneySupplementCount = msg.GameMoneySupplementCount;
                GuildCtx.releasePrayBuyCount = msg.GuildPrayLeftCount;
            }
            // The guide trigger reads LastUserGuideId from the message and bjLevel from the
            // context, so it can also fire when the reply reports a failure.
            if (msg.LastUserGuideId == 1 && this.bjLevel == 1)
                UserGuideUITask.TriggerUserGuide(UserGuideUITask.CreateTriggerCondByChangeNameFinished());


            if (EventOnOnPlayerInfoAck != null)
                EventOnOnPlayerInfoAck(msg);
        }

        protected void OnPlayerInitEndNtf(Quaterex.ProjectM.Protocol.PlayerInitEndNtf msg)
        {
            Debug.Log(string.Format("PlayerContext OnPlayerInitEndNtf"));
            // Moves the state machine to the init-end state before listeners are told that player
            // setup is complete.
            _fsm.SetStateCheck(PlayerContextStateMachine.EventCode.OnPlayerInitEnd, PlayerContextStateMachine.StateCode.Invalid);
            if (EventOnPlayerInitEndNtf != null)
                EventOnPlayerInitEndNtf();
        }

        private void OnConfigDataMD5Ntf(ConfigDataMD5Ntf msg)
        {
            bool checkPassed = true;
            // FileList and MD5List are paired by index; the loop does not stop at the first
            // mismatch, so every bad file is logged.
            for (int i = 0; i < msg.FileList.Count; i++)
            {
                string fileName = "ConfigData/" + msg.FileList[i];
                string serverMD5 = msg.MD5List[i];
                // string.Compare with ignoreCase true makes the hash check case-insensitive, so
                // upper- and lower-case hex digests match.
                if (string.Compare(serverMD5, QuaterexDownloadManager.Instance.GetConfigFileMD5(fileName), true) != 0)
                {
                    Debug.LogError(string.Format("MD5 check fail for {0} S[{1}] C[{2}]", fileName, serverMD5, QuaterexDownloadManager.Instance.GetConfigFileMD5(fileName)));
                    checkPassed = false;
                }
            }
            // Listeners get a single pass or fail flag; an empty file list counts as passed.
            if (EventOnConfigDataMD5Ntf != null)
                EventOnConfigDataMD5Ntf(checkPassed);
        }
        
    }
}
