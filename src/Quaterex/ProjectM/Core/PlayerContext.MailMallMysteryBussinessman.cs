/*
 * Handles the player's mail, mall, recharge, VIP, gacha, mystery-merchant, name-change, coupon,
 * share and tutorial traffic with the server. Each request method builds a protocol message, sends
 * it through _serverConnection and only logs when SendMessage returns false. Each Ack or Ntf
 * handler updates the cached state this class holds, such as MailBriefInfoDic, the mall item
 * lists, FirstRechargeInfoList, MallRechargeNumTotal, VIPLevel and MallInfo, and then raises the
 * matching event if anyone subscribed. Config-backed lists are built lazily from
 * LogicDataHelper.ConfigDataLoader, and static helpers turn a drop item's type and id into an icon
 * path, name and description.
 */
using System;
using System.Collections.Generic;
using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.LibClient;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Protocol;
using UnityEngine;


namespace Quaterex.ProjectM.Core
{
    public partial class PlayerContext : IClientEventHandler
    {
        #region Properties

        /// <summary>
        /// Replaced with a new object on every MallInfoAck; OnMallGachaAck then writes its counters
        /// into whatever instance this currently holds.
        /// </summary>
        public MallInfo MallInfo { get; private set; }

        /// <summary>
        /// Built once on first read from the recharge config map and cached, so config reloaded
        /// afterwards is not picked up. The list is sorted ascending by SortId: SortIds 3, 1, 2
        /// come out as 1, 2, 3.
        /// </summary>
        public List<ConfMallRecharge> MallRechargeInfoList
        {
            get
            {
                if (_mallRechargeInfoList == null)
                {
                    _mallRechargeInfoList = new List<ConfMallRecharge>();
                    foreach (KeyValuePair<int, ConfMallRecharge> keyValuePair in LogicDataHelper.ConfigDataLoader.GetMallRechargeMap())
                    {
                        _mallRechargeInfoList.Add(keyValuePair.Value);
                    }
                    _mallRechargeInfoList.Sort(delegate(ConfMallRecharge a, ConfMallRecharge b)
                                               {
                                                   // Subtraction gives a negative result when a has the
                                                   // smaller SortId, which puts a first.
                                                   return a.SortId - b.SortId;
                                               });
                }
                return _mallRechargeInfoList;
            }
        }
        /// <summary>
        /// Lazily built and cached like MallRechargeInfoList but not sorted, so the order is
        /// whatever the config map enumerates.
        /// </summary>
        public List<ConfFirstRechargeGiftBox> FirstConfRechargeGiftBoxList
        {
            get
            {
                if (_firstRechargeGiftBoxList == null)
                {
                    _firstRechargeGiftBoxList = new List<ConfFirstRechargeGiftBox>();
                    foreach (KeyValuePair<int, ConfFirstRechargeGiftBox> keyValuePair in LogicDataHelper.ConfigDataLoader.GetFirstRechargeGfitBoxMap())
                    {
                        _firstRechargeGiftBoxList.Add(keyValuePair.Value);
                    }
                }
                return _firstRechargeGiftBoxList;
            }
        }
        /// <summary>
        /// Lazily cached copy of the VIP privilege config map, unsorted.
        /// </summary>
        public List<ConfVIPPrivilege> VIPPrivilageList
        {
            get
            {
                if (_vipPrivilageList == null)
                {
                    _vipPrivilageList = new List<ConfVIPPrivilege>();
                    foreach (KeyValuePair<int, ConfVIPPrivilege> keyValuePair in LogicDataHelper.ConfigDataLoader.GetVIPPrivilegeMap())
                    {
                        _vipPrivilageList.Add(keyValuePair.Value);
                    }
                }
                return _vipPrivilageList;
            }
        }

        /// <summary>
        /// Plain wrapper over the field that the mystery-merchant handlers below write LeaveTime
        /// into.
        /// </summary>
        public MysteryBussinessmanContext MysteryBussinessmanCtx { get { return mysteryBussinessmanCtx; } set { mysteryBussinessmanCtx = value; } }

        #endregion

        #region Public methods
        /// <summary>
        /// The notification's payload is ignored; subscribers only get a signal that client and
        /// server data differ.
        /// </summary>
        private void OnServerDataInconsistentNtf(ServerDataInconsistentNtf serverDataInconsistentNtf)
        {
            if (EventOnServerDataInconsistentNtf != null)
            {
                EventOnServerDataInconsistentNtf();
            }
        }
        private void OnLoginAnnouncementAck(LoginAnnouncementAck ack)
        {
            // Keeps the server's list as received, with no copy or filtering.
            proLoginAnnouncementInfo = ack.InfoList;
        }
        /// <summary>
        /// Rebuilds the brief-mail cache from scratch, so mail the server no longer lists
        /// disappears locally. Receiving a full list also clears NewMailFlag.
        /// </summary>
        public void OnMailBriefInfoAck(MailBriefListAck msg)
        {
            NewMailFlag = false;

            MailBriefInfoDic.Clear();
            foreach (ProMailBriefInfo info in msg.MailList)
            {
                // Indexer assignment instead of Add means a duplicate InstanceId overwrites the
                // earlier entry rather than throwing.
                MailBriefInfoDic[info.InstanceId] = info;
            }
            if (EventOnMailBriefInfoAck != null)
            {
                EventOnMailBriefInfoAck();
            }
        }
        /// <summary>
        /// Only forwards the detail; marking the mail as read in the cache is done separately by
        /// UpdateMailReadState.
        /// </summary>
        public void OnMailDetailInfoAck(MailDetailInfoAck msg)
        {
            if (EventOnMailDetailInfoAck != null)
            { 
                EventOnMailDetailInfoAck(msg);
            }
        }
        /// <summary>
        /// Only forwards the reply; removing the collected mail from the cache is done by
        /// UpdateMailAttachmentState.
        /// </summary>
        public void OnMailAttachmentAck(MailAttachmentAck msg)
        {
            if (EventOnMailAttachmentAck != null)
            { 
                EventOnMailAttachmentAck(msg);
            }
        }
        public void OnNewMailReceiveNtf(NewMailReceiveNtf msg)
        {
            // Stays true until the next full brief list arrives in OnMailBriefInfoAck.
            NewMailFlag = true;
            if (EventOnNewMailReceiveNtf != null)
            { 
                EventOnNewMailReceiveNtf();
            }
        }
        public void OnMailAttachmentCollectionAllAck(MailAttachmentCollectionAllAck msg)
        {
            // When the server reports at least one collected attachment, every cached mail with an
            // attachment is dropped. The event below still fires when Count is 0.
            if (msg.Count > 0)
            {
                UpdateAllMailWithAttachment();
            }

            if (EventOnMailAttachmentCollectionAllAck != null)
            { 
                EventOnMailAttachmentCollectionAllAck(msg);
            }

        }

        /// <summary>
        /// Request pattern used throughout: a send failure is logged and dropped with no retry, and
        /// the reply arrives later through OnMailBriefInfoAck.
        /// </summary>
        public void OnMailBriefListReq()
        {
            MailBriefListReq _req = new MailBriefListReq();
            if (!_serverConnection.SendMessage(_req))
            {
                Debug.LogError("PlayerContext SendMessage MailBriefListReq fail");
            }
        }
        /// <summary>
        /// The reply is handled by OnMailDetailInfoAck.
        /// </summary>
        public void OnMailDetailInfoReq(ulong _instanceId)
        {
            MailDetailInfoReq _req=new MailDetailInfoReq();
            _req.InstanceId = _instanceId;
            if (!_serverConnection.SendMessage(_req))
            {
                Debug.LogError("PlayerContext SendMessage MailDetailInfoReq fail");
            }
        }
        /// <summary>
        /// The reply is handled by OnMailAttachmentAck.
        /// </summary>
        public void OnMailAttachmentReq(ulong _instanceId)
        {
            MailAttachmentReq _req = new MailAttachmentReq();
            _req.InstanceId = _instanceId;
            if (!_serverConnection.SendMessage(_req))
            {
                Debug.LogError("PlayerContext SendMessage MailAttachmentReq fail");
            }
        }
        /// <summary>
        /// The reply is handled by OnMailAttachmentCollectionAllAck.
        /// </summary>
        public void OnMailAttachmentCollectionAllReq()
        {
            MailAttachmentCollectionAllReq _req = new MailAttachmentCollectionAllReq();
            if (!_serverConnection.SendMessage(_req))
            {
                Debug.LogError("PlayerContext SendMessage MailAttachmentCollectionAllReq fail");
            }
        }

        /// <summary>
        /// Marks the cached brief for this detail as read, and drops it entirely when the mail is
        /// flagged DeleteAfterRead. An id that is not cached is ignored, but the state event still
        /// fires.
        /// </summary>
        public void UpdateMailReadState(ProMailDetailInfo _detailInfo)
        {
            if (MailBriefInfoDic.ContainsKey(_detailInfo.InstanceId))
            {
                MailBriefInfoDic[_detailInfo.InstanceId].IsRead = true;
                if (_detailInfo.DeleteAfterRead)
                {
                    MailBriefInfoDic.Remove(_detailInfo.InstanceId);
                }
            }
            if (EventOnMailStateUpdate != null)
            { 
                EventOnMailStateUpdate();
            }

        }
        /// <summary>
        /// Marks the mail read, then removes it only when it carries an attachment; mail without
        /// one stays cached as read. The event fires even for an unknown id.
        /// </summary>
        public void UpdateMailAttachmentState(ulong _instanceid)
        {
            if (MailBriefInfoDic.ContainsKey(_instanceid))
            {
                MailBriefInfoDic[_instanceid].IsRead = true;
                ConfMailInfo _confData = LogicDataHelper.ConfigDataLoader.GetMailInfo(MailBriefInfoDic[_instanceid].ConfigId);
                if (MailBriefInfoDic[_instanceid].IsAttach)
                {
 
                    MailBriefInfoDic.Remove(_instanceid);
                }
            }
            if (EventOnMailStateUpdate != null)
            { 
                EventOnMailStateUpdate();
            }
            

        }
        /// <summary>
        /// Drops every cached mail that has an attachment, matching a collect-all on the server.
        /// </summary>
        public void UpdateAllMailWithAttachment()
        {
            // Ids are gathered first because removing from a Dictionary while enumerating it
            // throws InvalidOperationException.
            List<ulong> _toBeDelList = new List<ulong>();
            foreach (KeyValuePair<ulong, ProMailBriefInfo> pair in MailBriefInfoDic)
            {
             
                if (pair.Value.IsAttach)
                {
                    _toBeDelList.Add(pair.Value.InstanceId);
                }
            }

            foreach (ulong _id in _toBeDelList)
            {
                MailBriefInfoDic.Remove(_id);
            }
            if (EventOnMailStateUpdate != null)
            { 
                EventOnMailStateUpdate();
            }

        }


        /// <summary>
        /// Rebuilds MallInfo from the reply, resets the gacha date map and refreshes the recharge
        /// totals and per-recharge first-purchase records before notifying listeners.
        /// </summary>
        protected void OnMallInfoAck(MallInfoAck msg)
        {
            MallInfo = new MallInfo(msg);

            {
                // Clear comes first because Dictionary.Add throws on a key that is already
                // present; each of the three gacha types starts with an empty string.
                MallInfoGachaDate.Clear();
                MallInfoGachaDate.Add(GachaType.Low, string.Empty);
                MallInfoGachaDate.Add(GachaType.Nomal, string.Empty);
                MallInfoGachaDate.Add(GachaType.High, string.Empty);
            }
            {
                MallRechargeNumTotal = msg.RechargeNum;
                // Cleared and refilled so the list mirrors the server exactly, with no stale
                // entries left over.
                FirstRechargeInfoList.Clear();
                FirstRechargeInfoList.AddRange(msg.RechargeList);

            }
            // Only a recharge total of exactly 0 makes the next recharge count as a first
            // recharge; for example RechargeNum 0 gives true and 50 gives false.
            if (MallRechargeNumTotal == 0)
            {
                IsNextRechargeFirstRecharge = true;
            }
            else
            {
                IsNextRechargeFirstRecharge = false;
            }

            if (EventOnMallInfoAck != null)
            { 
                EventOnMallInfoAck(MallInfo);
            }
        }
        /// <summary>
        /// Stores the order serial for the recharge that follows. An empty or null serial leaves
        /// the previously stored one in place, and listeners are notified either way.
        /// </summary>
        private void OnMallRechargeOrderSerialAck(MallRechargeOrderSerialAck msg)
        {

            if (!string.IsNullOrEmpty(msg.OrderSerial))
            {
                _mallRechargeOrderIdStr = msg.OrderSerial;
            }
            if (EventOnMallRechargeOrderSerialAck != null)
            { 
                EventOnMallRechargeOrderSerialAck(msg);
            }


        }
        protected void OnMallRechargeAck(MallRechargeAck msg)
        {
            // Result 0 means success; on any other value no cached state changes, but the event
            // below still fires with the message.
            if (msg.Result == 0)
            {
                // Reports the serial saved by OnMallRechargeOrderSerialAck to DataEyeManger;
                // skipped when no serial was ever received.
                if (_mallRechargeOrderIdStr != null)
                {
                    DataEyeManger.instance.OnChargeSuccess(_mallRechargeOrderIdStr);
                }
                VIPLevel = msg.VIPLevel;
                MallRechargeNumTotal = msg.RechargeNum;
                FirstRechargeInfoList.Clear();
                FirstRechargeInfoList.AddRange(msg.RechargeList);
            }

            if (EventOnMallRechargeAck != null)
            { 
                EventOnMallRechargeAck(msg);
            }
        }
        /// <summary>
        /// Replaces the cached list for the item type named in the reply. The discount branch also
        /// records the sale window and raises its own event.
        /// </summary>
        protected void OnMallItemListAck(MallItemListAck msg)
        {
            switch ((MallItemType)msg.MallItemType)
            {
                case MallItemType.MALLTYPE_COMMODITY:
                    MallItemList.Clear();
                    foreach (MallItemListAck.ProMallItem _item in msg.ItemList)
                    {
                        ClientMallItemInfo _clientItem = new ClientMallItemInfo(_item);
                        GameClient.instance.playerContext.MallItemList.Add(_clientItem);
                    }
                    break;
                case MallItemType.MALLTYPE_GIFT:
                    MallGiftList.Clear();
                    foreach (MallItemListAck.ProMallItem _item in msg.ItemList)
                    {
                        ClientMallItemInfo _clientItem = new ClientMallItemInfo(_item);
                        MallGiftList.Add(_clientItem);
                    }
                    break;
                case MallItemType.MALLTYPE_DISCOUNT:
                    DiscountItemList.Clear();
                    foreach (MallItemListAck.ProMallItem _item in msg.ItemList)
                    {
                        ClientMallItemInfo _clientItem = new ClientMallItemInfo(_item);
                        DiscountItemList.Add(_clientItem);
                    }
                    // DateTime(long) treats the value as ticks, so the server fields are expected
                    // in .NET tick units.
                    TimeLimitedDiscountStartTime = 
                        new DateTime(msg.DiscountMallStartTime);

                    TimeLimitedDiscountEndTime =
                        new DateTime(msg.DiscountMallEndTime);

                    if (EventOnTimeLimitedDiscountInfoAck != null)
                    {
                        EventOnTimeLimitedDiscountInfoAck(msg);
                    }
                    break;
                // An unknown type changes no list, yet EventOnMallItemListAck below is still
                // raised.
                default:
                    Debug.LogError("OnMallItemListAck :: cache MallItemType is Fail");
                    break;
            }



            if (EventOnMallItemListAck != null)
            { 
                EventOnMallItemListAck(msg);
            }
        }
        /// <summary>
        /// On success, copies the server's today and total purchase counts into every cached entry
        /// with the bought MallItemID. The list searched depends on the item type, and an id not
        /// found in it changes nothing.
        /// </summary>
        protected void OnMallItemPurchaseAck(MallItemPurchaseAck msg)
        {

            if (msg.Result == 0)
            {
                switch ((MallItemType)msg.MallItemType)
                {
                    case MallItemType.MALLTYPE_COMMODITY:
                        foreach (ClientMallItemInfo _item in MallItemList)
                        {
                            if (_item.MallItemID == msg.MallItemId)
                            {
                                _item.TodayBuyCount = msg.TodayPurchaseNum;
                                _item.TotalBuyCount = msg.TotalPurchaseNum;
                            }
                        }
                        break;
                    case MallItemType.MALLTYPE_GIFT:
                    // Recharge purchases share the gift list, so they update MallGiftList entries
                    // too.
                    case MallItemType.MALLTYPE_RECHARGE:
                        foreach (ClientMallItemInfo _item in MallGiftList)
                        {
                            if (_item.MallItemID == msg.MallItemId)
                            {
                                _item.TodayBuyCount = msg.TodayPurchaseNum;
                                _item.TotalBuyCount = msg.TotalPurchaseNum;
                            }
                        }
                        break;
                    case MallItemType.MALLTYPE_DISCOUNT:
                        foreach (ClientMallItemInfo _item in DiscountItemList)
                        {
                            if (_item.MallItemID == msg.MallItemId)
                            {
                                _item.TodayBuyCount = msg.TodayPurchaseNum;
                                _item.TotalBuyCount = msg.TotalPurchaseNum;
                            }
                        }
                        break;
                    // Other types leave all lists untouched.
                    default:
                        break;
                }
            }

            if (EventOnMallItemBuyAck != null)
            { 
                EventOnMallItemBuyAck(msg);
            }

        }
        /// <summary>
        /// Overwrites the remaining draw counts and next-refill times for all three gacha tiers in
        /// the current MallInfo. Times are converted from ticks.
        /// </summary>
        protected void OnMallGachaAck(MallGachaAck msg)
        {
            MallInfo.SuperRareGachaOutBurstCount = msg.SuperRareGachaOutBurstCount;
            MallInfo.GachaCountLeft = msg.GachaCountLeft;
            MallInfo.GachaCountAddNextTime = new DateTime(msg.GachaCountAddNextTime);
            MallInfo.RareGachaCountLeft = msg.RareGachaCountLeft;
            MallInfo.RareGachaCountAddNextTime = new DateTime(msg.RareGachaCountAddNextTime);
            MallInfo.SuperRareGachaCountLeft = msg.SuperRareGachaCountLeft;
            MallInfo.SuperRareGachaCountAddNextTime = new DateTime(msg.SuperRareGachaCountAddNextTime);
            if (EventOnMallGachaReturnInfo != null)
            { 
                EventOnMallGachaReturnInfo(msg);
            }

        }
        /// <summary>
        /// The reply is handled by OnMallInfoAck.
        /// </summary>
        public void OnMallInfoReq()
        {
            MallInfoReq _req = new MallInfoReq();
            if (!_serverConnection.SendMessage(_req))
            {
                Debug.LogError("PlayerContext SendMessage OnMallInfoReq fail");
            }
        }
        /// <summary>
        /// The serial in the reply is cached by OnMallRechargeOrderSerialAck for use in
        /// OnMallRechargeAck.
        /// </summary>
        public void OnMallRechargeOrderSerialReq()
        {
            MallRechargeOrderSerialReq _req = new MallRechargeOrderSerialReq();
            if (!_serverConnection.SendMessage(_req))
            {
                Debug.LogError("PlayerContext SendMessage OnMallRechargeOrderSerialReq fail");
            }
        }
        /// <summary>
        /// id is a recharge config id; the result arrives in OnMallRechargeAck.
        /// </summary>
        public void OnMallRechargeReq(int id)
        {
            MallRechargeReq _req = new MallRechargeReq();
            _req.RechargeId = id;
            if (!_serverConnection.SendMessage(_req))
            {
                Debug.LogError("PlayerContext SendMessage OnMallRechargeReq fail");
            }
        }
        public void OnMallItemListReq(MallItemType type)
        {
            // Stores the requested type in MallItemTypeTemp before sending, even if the send then
            // fails.
            MallItemTypeTemp = type;
            MallItemListReq _req = new MallItemListReq();
            _req.MallItemType = (int)type;
            if (!_serverConnection.SendMessage(_req))
            {
                Debug.LogError("PlayerContext SendMessage OnMallItemListReq fail");
            }
        }
        /// <summary>
        /// The result arrives in OnMallItemPurchaseAck, which updates the buy counts.
        /// </summary>
        public void OnMallItemPurchaseReq(int mallItemID, int num)
        {
            MallItemPurchaseReq _req = new MallItemPurchaseReq();
            _req.MallItemId = mallItemID;
            _req.PurchaseCount = num;
      
            if (!_serverConnection.SendMessage(_req))
            {
                Debug.LogError("PlayerContext SendMessage OnMallItemListReq fail");
                return;
            }
        }

        /// <summary>
        /// Sends the caller-built request as is; the reply is handled by OnMallGachaAck.
        /// </summary>
        public void OnMallGachaReq(MallGachaReq req)
        {
            if (!_serverConnection.SendMessage(req))
            {
                Debug.LogError("PlayerContext SendMessage ShopExchangeReq fail");
            }
        }

        /// <summary>
        /// Resolves a VIP level to its gift box contents in three steps: the privilege gives
        /// VIPGiftBoxID, that item's UseParam gives the static box id, and that id gives the box.
        /// Returns null if the privilege or the item lookup fails.
        /// </summary>
        public ConfStaticBox GetVIPPrivilegeGiftBox(int vipLevel)
        {
            ConfVIPPrivilege _confVIPPrivilege = LogicDataHelper.ConfigDataLoader.GetVIPPrivilege(vipLevel);
            if (_confVIPPrivilege != null)
            {
                ConfItem _confItem = LogicDataHelper.ConfigDataLoader.GetItemInfo(_confVIPPrivilege.VIPGiftBoxID);
                if (_confItem != null)
                {
                    return LogicDataHelper.ConfigDataLoader.GetStaticBoxInfo(_confItem.UseParam);
                }
            }
            return null;
        }
        /// <summary>
        /// Recharge amount still needed to reach the next VIP level, taken as the current level's
        /// LevelUpRechargeNum minus MallRechargeNumTotal and clamped at 0. For example 500 - 320
        /// gives 180, and 500 - 600 gives 0.
        /// </summary>
        public int GetNextVipLevelRechargeNum()
        {
            int _num;
            ConfVIPPrivilege _confVIPPrivilege = LogicDataHelper.ConfigDataLoader.GetVIPPrivilege(VIPLevel);

            {
                _num = _confVIPPrivilege.LevelUpRechargeNum - MallRechargeNumTotal;
                if (_num < 0)
                {
                    _num = 0;
                }
            }
            return _num;
        }
        /// <summary>
        /// Finds the gift-list entry whose ItemID, not its MallItemID, equals the level's
        /// VIPGiftBoxID. Returns null when the level has no privilege or MallGiftList holds no
        /// match, for instance before the gift list has been loaded.
        /// </summary>
        public ClientMallItemInfo GetVIPGiftBoxMallItem(int vipLevel)
        {
            ConfVIPPrivilege _confVIPPrivilege = LogicDataHelper.ConfigDataLoader.GetVIPPrivilege(vipLevel);
            if (_confVIPPrivilege != null)
            {
                foreach (ClientMallItemInfo _item in MallGiftList)
                {
                    if (_item.ItemID == _confVIPPrivilege.VIPGiftBoxID)
                    {
                        return _item;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// True unless some record for this recharge config id has HasRecharged set, so an empty
        /// list or a config id with no record counts as a first recharge.
        /// </summary>
        public bool IsRechargeInfoFirstRecharge(ConfMallRecharge confMallRechargeInfo)
        {
            bool _temp = true;
            foreach (ProRechargeInfo _rechargeInfo in FirstRechargeInfoList)
            {
                if (_rechargeInfo.RechargeConfigId == confMallRechargeInfo.ID && _rechargeInfo.HasRecharged)
                {
                    _temp = false;
                }
            }
            return _temp;
        }
        /// <summary>
        /// Linear search of the commodity list by mall id; returns the first match or null.
        /// </summary>
        public ClientMallItemInfo GetClientMallItemInfoByMallID(int mallID)
        {
            foreach (ClientMallItemInfo _item in MallItemList)
            {
                if (_item.MallItemID == mallID)
                {
                    return _item;
                }
            }
            return null;
        }
        /// <summary>
        /// Same search as above over the gift list.
        /// </summary>
        public ClientMallItemInfo GetClientMallGiftInfoFoMallID(int mallID)
        {
            foreach (ClientMallItemInfo _item in MallGiftList)
            {
                if (_item.MallItemID == mallID)
                {
                    return _item;
                }
            }
            return null;
        }

        #endregion

        #region Mystery busibessman
        /// <summary>
        /// On success, stores the merchant's new leave time from ticks; the event fires whatever
        /// the result.
        /// </summary>
        public void OnMysteryBussinessmanForeverSummonAck(MysteryBussinessmanForeverSummonAck msg)
        {
            if (msg.Result == 0)
            {
                mysteryBussinessmanCtx.LeaveTime = new DateTime(msg.MysteryBussinessmanLeaveTime);
            }
            if (EventOnMysteryBussinessmanForeverSummonAck != null)
            {
                EventOnMysteryBussinessmanForeverSummonAck(msg);
            }
        }

        /// <summary>
        /// The appearance notice always sets the leave time, because it carries no result code.
        /// </summary>
        public void OnMysterBussinessmanOccureNtf(MysteryBussinessmanOccurNtf msg)
        {
            mysteryBussinessmanCtx.LeaveTime = new DateTime(msg.MysteryBussinessmanLeaveTime);
            if (EventOnMysteryBussinessmanOccurNtf != null)
            {
                EventOnMysteryBussinessmanOccurNtf(msg);
            }
        }
        /// <summary>
        /// The result is handled by OnMysteryBussinessmanForeverSummonAck.
        /// </summary>
        public void OnMysteryBussinessmanForeverSummonReq()
        {
            MysteryBussinessmanForeverSummonReq _req = new MysteryBussinessmanForeverSummonReq();
            if (!_serverConnection.SendMessage(_req))
            {
                Debug.LogError("PlayerContext SendMessage OnMysteryBussinessmanForeverSummonReq fail");
            }
        }
        /// <summary>
        /// The feature unlocks once bjLevel of GameClient's player context reaches the configured
        /// opening level; equal counts as open.
        /// </summary>
        public bool isOpenMysteryBussiness()
        {
            return (GameClient.instance.playerContext.bjLevel >= LogicDataHelper.ConfigDataLoader.GetConfigableConst(ConfigableConstId.MysteryBussinessmanOpenLevel).Value);
        }

        
        /// <summary>
        /// Orders ascending by PreviewSortId using comparisons rather than subtraction, so widely
        /// separated ids cannot overflow the result.
        /// </summary>
        private static int sortMysteryBussinessmanItemInfo(ConfMysteryBussinessman info1, ConfMysteryBussinessman info2)
        {
            int CtemResult = (info1.PreviewSortId > info2.PreviewSortId)? 1 : 
                        (info1.PreviewSortId == info2.PreviewSortId)? 0 : -1;
            return CtemResult;
        }
        #endregion
        public void Disconnect()
        {
            _serverConnection.Disconnect();
        }

        /// <summary>
        /// The stored name changes only when the server accepts it (Result 0); listeners get the
        /// reply either way.
        /// </summary>
        private void OnPlayerNameChangeAck(PlayerNameChangeAck ack)
        {
            if (ack.Result == 0)
            {
                GameClient.instance.playerContext.SetBjName(ack.NewName);
            }
            if (EventOnPlayerNameChangeAck != null)
            {
                EventOnPlayerNameChangeAck(ack);
            }
        }

        public void OnUserGuideAck(UserGuideAck ack)
        {
            if (EventOnUserGuideAck != null)
            {
                EventOnUserGuideAck(ack);
            }
        }

        private void OnCouponExchangeAck(CouponExchangeAck ack)
        {
            if (EventOnCouponExchangeAck != null)
            { 
                EventOnCouponExchangeAck(ack);
            }
        }

        /// <summary>
        /// Logs the change, reports it to DataEyeManger as a gain or loss of "GoldMoney" with the
        /// remaining balance, and then raises the event.
        /// </summary>
        private void OnGoldMoneyGetConsumeNtf(Protocol.GoldMoneyGetConsumeNtf ntf)
        {
            Debug.Log(string.Format(
                "PlayerContextOthers::OnGoldMoneyGetConsumeNtf  IsGetMoney {0}  Reason {1}  Num {2}     Left {3}",
                ntf.IsGetMoney, ntf.Reason, ntf.Num, ntf.Left));

            if (ntf.IsGetMoney)
            {
                DataEyeManger.instance.CoinGain(ntf.Reason, "GoldMoney", ntf.Num, ntf.Left);
            }
            else
            {
                DataEyeManger.instance.CoinLost(ntf.Reason, "GoldMoney", ntf.Num, ntf.Left);
            }

            if (EventOnGoldMoneyGetConsumeNtf != null)
            {
                EventOnGoldMoneyGetConsumeNtf(ntf);
            }
        }

        private void OnFaceBookShareAck(FaceBookShareAck act)
        {
            if (EventOnFaceBookShareAck != null)
            {
                EventOnFaceBookShareAck(act);
            }
        }

        /// <summary>
        /// Always sends DemoEnemyId 1.
        /// </summary>
        public void OnPVPDemoFightStart()
        {
            PVPDemoFightStartReq _req = new PVPDemoFightStartReq();
            _req.DemoEnemyId = 1;
            if (!_serverConnection.SendMessage(_req))
            {
                Debug.LogError("PlayerContext SendMessage PVPDemoFightStartReq fail");
            }
        }

        public void OnUserGuideReq(int userGuideId)
        {
            UserGuideReq _req = new UserGuideReq();
            _req.UserGuideId = userGuideId;
            if (!_serverConnection.SendMessage(_req))
            {
                Debug.LogError("PlayerContext SendMessage UserGuideReq fail");
            }
        }

        /// <summary>
        /// needItem is passed through unchanged in the request's NeedItem field.
        /// </summary>
        public void OnPlayerNameChangeReq(string newName, bool needItem)
        {
            PlayerNameChangeReq _req = new PlayerNameChangeReq();
            _req.Name = newName;
            _req.NeedItem = needItem;
            if (!_serverConnection.SendMessage(_req))
            {
                Debug.LogError("PlayerContext SendMessage PlayerNameChangeReq fail");
            }
        }

        /// <summary>
        /// The coupon code is sent as typed, with no local checks; the reply is handled by
        /// OnCouponExchangeAck.
        /// </summary>
        public void OnCouponExchangeReq(string couponString)
        {
            CouponExchangeReq _req = new CouponExchangeReq();
            _req.Code = couponString;
            if (!_serverConnection.SendMessage(_req))
            {
                Debug.LogError("PlayerContext SendMessage CouponExchangeReq fail");
            }
        }

        public void OnFaceBookShareReq()
        {
            FaceBookShareReq _req = new FaceBookShareReq();
            if (!_serverConnection.SendMessage(_req))
            {
                Debug.LogError("PlayerContext SendMessage OnFaceBookShareReq fail");
            }
        }


        /// <summary>
        /// Overload for callers that do not need the description; it discards it.
        /// </summary>
        public static bool GetDetailFromDropItemInfo(ProDropItemInfo _dropItemInfo, out string _atlasInfo, out string _itemName, ref bool _isFragment)
        {
            string _des;
            return GetDetailFromDropItemInfo(_dropItemInfo, out _atlasInfo, out _itemName, out _des, ref _isFragment);
        }

        /// <summary>
        /// Maps a drop's type and id to an icon resource, display name and description. It returns
        /// false only for unhandled types, and every branch assigns all the out values.
        /// </summary>
        public static bool GetDetailFromDropItemInfo(ProDropItemInfo _dropItemInfo, out string _atlasInfo, out string _itemName, out string _des, ref bool _isFragment)
        {
            // Reset first so that only the fragment variants below set it to true; being ref, the
            // caller must initialise it before the call.
            _isFragment = false; 
            switch ((ItemType)_dropItemInfo.Type)
            {
                case ItemType.CARD:
                case ItemType.CARD_FRAGMENT:
                    {
                        ConfCardInfo _cardInfo = LogicDataHelper.ConfigDataLoader.GetCardInfo(_dropItemInfo.Id);
                        // Card icons come from the card's picture entry, not from the card record
                        // itself.
                        _atlasInfo = LogicDataHelper.ConfigDataLoader.GetCardPictureInfo(_cardInfo.CardPictureId).IconRes;
                        _itemName = _cardInfo.CharacterName;
                        _des = _cardInfo.CharacterDesc;
                        // The whole and fragment cases share one lookup by id; only this flag
                        // tells them apart.
                        _isFragment = (ItemType)_dropItemInfo.Type == ItemType.CARD_FRAGMENT;
                        return true;
                    }
                case ItemType.CARD_SOUL:
                {
                    // Currency-like drops use a fixed resource key and string-table text instead
                    // of an id lookup.
                    _atlasInfo = ResourcePathHelper.GetResPath("CardSoulIcon");
                    _itemName = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("BattleResult_CardSoul", string.Empty).Value;
                    _des = _itemName;
                    return true;
                }
                case ItemType.EQUIP:
                case ItemType.EQUIPFRAGMENT:
                    {
                        ConfEquip _equip = LogicDataHelper.ConfigDataLoader.GetEquipInfo(_dropItemInfo.Id);
                        _atlasInfo = _equip.IconRes;
                        _itemName = _equip.Name;
                        _des = _equip.BriefDesc;
                        _isFragment = (ItemType)_dropItemInfo.Type == ItemType.EQUIPFRAGMENT;
                        return true;
                    }
                case ItemType.GAMEMONEY:
                    {
                        _atlasInfo = ResourcePathHelper.GetResPath("GameMoneyIcon");
                        _itemName = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("BattleResult_GameMoney", string.Empty).Value;
                        _des = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameMoneyDetailDesc", string.Empty).Value;
                        return true;
                    }
                case ItemType.GOLDMONEY:
                    {
                        _atlasInfo = ResourcePathHelper.GetResPath("GoldMoneyIcon");
                        _itemName = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("BattleResult_GoldMoney", string.Empty).Value;
                        _des = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GoldMoneyDetailDesc", string.Empty).Value;
                        return true;
                    }
                case ItemType.ITEM:
                    {
                        ConfItem _itemInfo = LogicDataHelper.ConfigDataLoader.GetItemInfo(_dropItemInfo.Id);
                        _atlasInfo = _itemInfo.Icon;
                        _itemName = _itemInfo.Name;
                        _des = _itemInfo.BriefDesc;
                        return true;
                    }
                case ItemType.WUXUE:
                case ItemType.WUXUE_FRAGMENT:
                    {
                        ConfKongfu _wuxueInfo = LogicDataHelper.ConfigDataLoader.GetKongfuInfo(_dropItemInfo.Id);
                        _atlasInfo = _wuxueInfo.IconRes;
                        _itemName = _wuxueInfo.Name;
                        _des = _wuxueInfo.BriefDesc;
                        _isFragment = (ItemType)_dropItemInfo.Type == ItemType.WUXUE_FRAGMENT;
                        return true;
                    }
                case ItemType.LEGACY:
                    {
                        _atlasInfo = ResourcePathHelper.GetResPath("LegacyPoint");
                        // Name and description are set to the same string-table text.
                        _itemName = _des = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("BattleResult_LagecyPoint", "BattleResult_LagecyPoint").Value;
                        return true;
                    }
                case ItemType.ArenaCredit:
                    {
                        _atlasInfo = ResourcePathHelper.GetResPath("ArenaCredit");
                        _itemName = _des = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("BattleResult_ArenaCredit", "BattleResult_ArenaCredit").Value;
                        return true;
                    }
                case ItemType.GuildContribute:
                    {
                        _atlasInfo = ResourcePathHelper.GetResPath("GuildContribute");
                        _itemName = _des = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GuildContribute", "GuildContribute").Value;
                        return true;
                    }
                case ItemType.ZhenQi:
                {
                    _atlasInfo = ResourcePathHelper.GetResPath("ZhenQiIcon");
                    _itemName = _des = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("JingMai_ZhenQi", "JingMai_ZhenQi").Value;
                    return true;
                }
                default:
                    // Unknown types are logged with id and type, the outputs are nulled, and false
                    // is returned.
                    Debug.LogError(string.Format("Invalid drop type! ItemId={0}, Type={1}", _dropItemInfo.Id.ToString(), _dropItemInfo.Type.ToString()));
                    _atlasInfo = null;
                    _itemName = null;
                    _des = null;
                    return false;
            }
        }

        /// <summary>
        /// Wraps a bare type and id in a ProDropItemInfo so the same lookup serves callers without
        /// a drop record.
        /// </summary>
        public static bool GetDetailFromItemIdAndType(ItemType type, int id, out string _atlasInfo, out string _itemName, ref bool _isFragment)
        {
            string _des;
            return GetDetailFromDropItemInfo(new ProDropItemInfo(){Type =(int)type,Id = id}, out _atlasInfo, out _itemName, out _des, ref _isFragment);
        }
    }
}
