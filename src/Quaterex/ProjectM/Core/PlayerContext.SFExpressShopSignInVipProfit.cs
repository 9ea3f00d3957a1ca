/*
 * Keeps the player context in step with the server for announcements, delivery tasks (SFExpress),
 * the four shops, sign-in, timed rewards and VIP profit gifts. Incoming replies arrive in the
 * On...Ack and On...Ntf handlers. Each handler copies the server's data into this class's fields
 * and lists, then raises its matching event if a listener is attached. The On...Req methods only
 * build a request and send it over _serverConnection, logging an error when the send fails; local
 * state changes only when the reply is handled. Static and getter helpers read config through
 * LogicDataHelper.ConfigDataLoader to resolve card pictures, format text and derive VIP-based
 * limits and costs.
 */
namespace Quaterex.ProjectM.Core
{
    using Quaterex.ProjectM.ClientLogicData;
    using Quaterex.ProjectM.Config;
    using Quaterex.ProjectM.LibClient;
    using Quaterex.ProjectM.LogicData;
    using Quaterex.ProjectM.Protocol;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public partial class PlayerContext : IClientEventHandler
    {
        /// <summary>
        /// Wraps the type and id in a ProDropItemInfo and defers to GetDetailFromDropItemInfo, so
        /// its return value and out values come back unchanged; _isFragment is ref, so the caller's
        /// value goes in and may be overwritten.
        /// </summary>
        public static bool GetDetailFromItemIdAndType(ItemType type, int id, out string _atlasInfo, out string _itemName, out string _des, ref bool _isFragment)
        {
            ProDropItemInfo drop = new ProDropItemInfo {
                Type = (int) type,
                Id = id
            };
            return GetDetailFromDropItemInfo(drop, out _atlasInfo, out _itemName, out _des, ref _isFragment);
        }

        /// <summary>
        /// Looks up the card config, then its picture config via CardPictureId, and returns that
        /// picture's LongPicRes with the card's CharacterName. It always returns true, so the
        /// result carries no lookup status.
        /// </summary>
        public static bool GetDetailLongPicFromCardID(int id, out string _atlasInfo, out string _itemName)
        {
            ConfCardInfo cardInfo = LogicDataHelper.ConfigDataLoader.GetCardInfo(id);
            _atlasInfo = LogicDataHelper.ConfigDataLoader.GetCardPictureInfo(cardInfo.CardPictureId).LongPicRes;
            _itemName = cardInfo.CharacterName;
            return true;
        }

        /// <summary>
        /// Same two-step card and picture lookup as GetDetailLongPicFromCardID, but yields
        /// NormalPicRes.
        /// </summary>
        public static bool GetDetailNormalPicFromCardID(int id, out string _atlasInfo, out string _itemName)
        {
            ConfCardInfo cardInfo = LogicDataHelper.ConfigDataLoader.GetCardInfo(id);
            _atlasInfo = LogicDataHelper.ConfigDataLoader.GetCardPictureInfo(cardInfo.CardPictureId).NormalPicRes;
            _itemName = cardInfo.CharacterName;
            return true;
        }

        /// <summary>
        /// Same two-step card and picture lookup as GetDetailLongPicFromCardID, but yields IconRes.
        /// </summary>
        public static bool GetDetailIconPicFromCardID(int id, out string _atlasInfo, out string _itemName)
        {
            ConfCardInfo cardInfo = LogicDataHelper.ConfigDataLoader.GetCardInfo(id);
            _atlasInfo = LogicDataHelper.ConfigDataLoader.GetCardPictureInfo(cardInfo.CardPictureId).IconRes;
            _itemName = cardInfo.CharacterName;
            return true;
        }

        /// <summary>
        /// Measures against the server time held by GameClient.instance.playerContext, not against
        /// this instance. An end time at or before now gives "00:00:00". One whole day or more
        /// gives only the whole day count plus the localized "Day" string, so 1 day 5 h gives "1"
        /// followed by that text. Under a day gives hh:mm:ss, so 5 h 3 m 7 s gives "05:03:07".
        /// Hours are then 0 to 23, so two digits are enough.
        /// </summary>
        public string GetCountDownTimeString(DateTime endDateTime)
        {
            string text ;
            DateTime currentServerTime = GameClient.instance.playerContext.CurrentServerTime;
            // Starts as an empty string that the branches below append to.
            text = (string) ("" + string.Empty);
            if (endDateTime <= currentServerTime)
            {
                text = text + "00:00:00";
                return text;
            }
            TimeSpan span = (TimeSpan) (endDateTime - currentServerTime);
            if (((int) span.TotalDays) > 0)
            {
                text = text + ((int) span.TotalDays) + LogicDataHelper.ConfigDataLoader.GetStringTableInfo("Day", string.Empty).Value;
                return text;
            }
            return (text + span.Hours.ToString("00") + ":" + span.Minutes.ToString("00") + ":" + span.Seconds.ToString("00"));
        }

        /// <summary>
        /// Returns null with an error log for the invalid id. Otherwise the display name comes from
        /// the property's config entry. PropertiesType 0 formats as a flat bonus, for example
        /// "Name+30". Any other type treats value as ten-thousandths shown as a percent with one
        /// decimal, so 1250 becomes 1250 / 10000 * 100 = 12.5 and formats as "Name+12.5%".
        /// </summary>
        public static string GetPropertiesNameStr(PropertiesId propertiesId, int value)
        {
            string str;
            if (propertiesId == PropertiesId.PropertiesId_Invalid)
            {
                Debug.LogError("GetPropertiesNameStr  PropertiesId_Invalid");
                return null;
            }
            ConfPropertiesNameInfo propertiesNameInfo = LogicDataHelper.ConfigDataLoader.GetPropertiesNameInfo(propertiesId);
            // For the two damage properties, the name is replaced with string-table text, written
            // onto the returned config entry before formatting.
            if (propertiesId == PropertiesId.PropertiesId_DamageRecvAdd)
            {
                propertiesNameInfo.PropertiesName = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("PropertyStrDamageRecvAdd", "PropertyStrDamageRecvAdd").Value;
            }
            else if (propertiesId == PropertiesId.PropertiesId_DamageAdd)
            {
                propertiesNameInfo.PropertiesName = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("PropertyStrDamageAdd", "PropertyStrDamageAdd").Value;
            }
            if (propertiesNameInfo.PropertiesType == 0)
            {
                str = string.Format("{0}+{1}", propertiesNameInfo.PropertiesName, value);
            }
            else
            {
                str = string.Format("{0}+{1:F1}%", (object) propertiesNameInfo.PropertiesName, (((float) value) / 10000f) * 100f);
            }
            return str;
        }

        public int UserGuideCurrStep { get; private set; }

        /// <summary>
        /// Type 3 text is inserted at the front of the advertise list, so GetPlayerAnnouncement
        /// hands out the newest first. Type 2 is resolved from the config announcement by its id
        /// and formatted with the extra parameters. Any other type goes straight to the chat log
        /// with its content as received. Each path that does not return early adds one system chat
        /// log entry, sets the new-log flag, raises the event and updates chat state.
        /// </summary>
        private void OnPlayerAnnouncementNtf(PlayerAnnouncementNtf msg)
        {
            ChatLogItem item ;
            if (msg.Type == 3)
            {
                this.titleAdvertiseStringList.Insert(0, msg.Content);
            }
            else if (msg.Type == 2)
            {
                string str=string.Empty;
                ConfSystemAnnouncement systemAnnouncement = LogicDataHelper.ConfigDataLoader.GetSystemAnnouncement(msg.Id);
                if (systemAnnouncement == null)
                {
                    Debug.LogError("OnPlayerAnnouncementNtf :: Not Find the id in config");
                    return;
                }
                string content = systemAnnouncement.Content;
                // Only one to three extra parameters are formatted. Any other count logs an error
                // and the announcement is dropped.
                switch (msg.ExtraParam.Count)
                {
                    case 1:
                        str = string.Format(content, msg.ExtraParam[0]);
                        break;

                    case 2:
                        str = string.Format(content, msg.ExtraParam[0], msg.ExtraParam[1]);
                        break;

                    case 3:
                        str = string.Format(content, msg.ExtraParam[0], msg.ExtraParam[1], msg.ExtraParam[2]);
                        break;

                    default:
                        Debug.LogError("SystemAnnouncement Fail");
                        return;
                }
                // The oldest event string is dropped only when the count already exceeds the
                // configured show count, so the list can reach that count plus one. With a
                // constant of 5, a list of 6 drops to 5 and then grows back to 6.
                if (this.titleGameEventStringList.Count > LogicDataHelper.ConfigDataLoader.GetConfigableConst(ConfigableConstId.ConfigableConstId_GameEventAnnouncementShowCount).Value)
                {
                    this.titleGameEventStringList.RemoveAt(0);
                }
                this.titleGameEventStringList.Add(str);
                // The formatted text is written back into the message because the chat log item
                // stores this message object.
                msg.Content = str;
            }
            item = new ChatLogItem {
                ChatMessageType = ChatLogItem.ChatLogType.System,
                Notification = msg
            };
            // Uses >=, so the chat log never grows past chatLogMaxCount; the oldest entry goes
            // first.
            if (this.ChatLogWorldAndSystemList.Count >= this.chatLogMaxCount)
            {
                this.ChatLogWorldAndSystemList.RemoveAt(0);
            }
            this.ChatLogWorldAndSystemList.Add(item);
            this.hasNewChatLog = true;
            if (this.EventOnPlayerAnnouncementNtf != null)
            {
                this.EventOnPlayerAnnouncementNtf();
            }
            this.UpdateChatState();
        }

        /// <summary>
        /// Each call consumes at most one string. Advertise text takes priority over game event
        /// text. When both lists are empty, it returns the client-only announcement from config,
        /// which is not consumed. The advertise head is the newest entry, while the game event head
        /// is the oldest.
        /// </summary>
        public string GetPlayerAnnouncement()
        {
            string str ;
            str = string.Empty;
            if (this.titleAdvertiseStringList.Count > 0)
            {
                str = this.titleAdvertiseStringList[0];
                this.titleAdvertiseStringList.RemoveAt(0);
            }
            else if (this.titleGameEventStringList.Count > 0)
            {
                str = this.titleGameEventStringList[0];
                this.titleGameEventStringList.RemoveAt(0);
            }
            else
            {
                str = LogicDataHelper.ConfigDataLoader.GetClientOnlySystemAnnouncement();
            }
            return str;
        }

        /// <summary>
        /// Replaces the slot list with the server's list and rebuilds TaskList from each slot's
        /// TaskId, in slot order.
        /// </summary>
        public void OnSFExpressInfoAck(SFExpressInfoAck ack)
        {
            // The slot list is replaced by the server's list, and TaskList is cleared before the
            // slot task ids are added, so a second info reply does not add the same ids again.
            this.SFExpressCtx.SFExpressTaskSlotInfoList = ack.TaskSlotList;
            this.SFExpressCtx.TaskList.Clear();
            for (int i = 0; i < this.SFExpressCtx.SFExpressTaskSlotInfoList.Count; i++)
            {
                this.SFExpressCtx.TaskList.Add(this.SFExpressCtx.SFExpressTaskSlotInfoList[i].TaskId);
            }
            if (this.EventOnSFExpressInfoAck != null)
            {
                this.EventOnSFExpressInfoAck(ack);
            }
        }

        /// <summary>
        /// Takes the task list and both refresh counters as the server sent them. It writes the
        /// backing field directly, which is the same object SFExpressCtx returns. No result code is
        /// checked.
        /// </summary>
        public void OnSFExpressTaskListAck(SFExpressTaskListAck ack)
        {
            this.sFExpressCtx.TaskList = ack.TaskList;
            this.sFExpressCtx.FreeReffreshNumLeft = ack.FreeRefreshNumLeft;
            this.sFExpressCtx.GoldRefreshNum = ack.GoldRefreshNum;
            if (this.EventOnSFExpressTaskListAck != null)
            {
                this.EventOnSFExpressTaskListAck(ack);
            }
        }

        /// <summary>
        /// On success the slot at ack.Info.Index is replaced whole, so that index must exist in the
        /// list set by the last info reply. Each listed card is flagged as busy; ids not in
        /// clientCardInfoDict, or mapped to null, are skipped. The event fires even on failure, so
        /// listeners see the result code.
        /// </summary>
        public void OnSFExpressTaskSlotStartAck(SFExpressTaskSlotStartAck ack)
        {
            if (ack.Result == 0)
            {
                int index = ack.Info.Index;
                this.SFExpressCtx.SFExpressTaskSlotInfoList[index] = ack.Info;
                foreach (ulong num2 in ack.Info.CardInsId)
                {
                    ClientCardInfo info ;
                    if(!this.clientCardInfoDict.TryGetValue(num2,out info)||info==null)
                        continue;
                    info.IsInSFExpress = true;
                }
            }
            if (this.EventOnSFExpressTaskSlotStartAck != null)
            {
                this.EventOnSFExpressTaskSlotStartAck(ack);
            }
        }

        /// <summary>
        /// On success the slot is reset locally to state 1, with no task, CompleteStar 1 and
        /// CompleteTime at DateTime.MaxValue ticks, without waiting for a new info reply. The index
        /// must exist in the current slot list.
        /// </summary>
        public void OnSFExpressTaskSlotEndAck(SFExpressTaskSlotEndAck ack)
        {
            if (ack.Result == 0)
            {
                int index = ack.Index;
                this.SFExpressCtx.SFExpressTaskSlotInfoList[index].State = 1;
                this.SFExpressCtx.SFExpressTaskSlotInfoList[index].TaskId = 0;
                this.SFExpressCtx.SFExpressTaskSlotInfoList[index].CompleteStar = 1;
                this.SFExpressCtx.SFExpressTaskSlotInfoList[index].CompleteTime = DateTime.MaxValue.Ticks;
                // The busy flags are cleared from the slot's own card list before that list is
                // emptied; emptying it first would leave those cards flagged as busy.
                foreach (ulong num2 in this.SFExpressCtx.SFExpressTaskSlotInfoList[index].CardInsId)
                {
                    ClientCardInfo info ;
                    if(!this.clientCardInfoDict.TryGetValue(num2,out info)||info==null)
                        continue;
                    info.IsInSFExpress = false;
                }
                this.SFExpressCtx.SFExpressTaskSlotInfoList[index].CardInsId.Clear();
            }
            if (this.EventOnSFExpressTaskSlotEndAck != null)
            {
                this.EventOnSFExpressTaskSlotEndAck(ack);
            }
        }

        /// <summary>
        /// Stores the same three fields as OnSFExpressTaskListAck, taken from the refresh reply.
        /// </summary>
        public void OnSFExpressRefreshAck(SFExpressRefreshAck ack)
        {
            this.sFExpressCtx.TaskList = ack.TaskList;
            this.sFExpressCtx.FreeReffreshNumLeft = ack.FreeRefreshNumLeft;
            this.sFExpressCtx.GoldRefreshNum = ack.GoldRefreshNum;
            if (this.EventOnSFExpressRefreshAck != null)
            {
                this.EventOnSFExpressRefreshAck(ack);
            }
        }

        /// <summary>
        /// Like every ...Req method here, it sends once and logs on failure, with no retry and no
        /// local state change.
        /// </summary>
        public void OnSFExpressInfoReq()
        {
            SFExpressInfoReq msg = new SFExpressInfoReq();
            if (!this._serverConnection.SendMessage(msg))
            {
                Debug.LogError("PlayerContext SendMessage OnSFExpressInfoReq fail");
            }
        }

        /// <summary>
        /// The index is sent as given, with no client-side range check.
        /// </summary>
        public void OnSFExpressTaskListReq(int index)
        {
            SFExpressTaskListReq msg = new SFExpressTaskListReq {
                Index = index
            };
            if (!this._serverConnection.SendMessage(msg))
            {
                Debug.LogError("PlayerContext SendMessage OnSFExpressTaskListReq fail");
            }
        }

        /// <summary>
        /// The card ids are copied into the message's CardInsId list. The cards are not flagged as
        /// busy until a successful start reply arrives.
        /// </summary>
        public void OnSFExpressTaskSlotStartReq(int index, int taskId, List<ulong> cardInsIdList)
        {
            SFExpressTaskSlotStartReq msg = new SFExpressTaskSlotStartReq {
                Index = index,
                TaskId = taskId
            };
            msg.CardInsId.AddRange(cardInsIdList);
            if (!this._serverConnection.SendMessage(msg))
            {
                Debug.LogError("PlayerContext SendMessage OnSFExpressTaskSlotStartReq fail");
            }
        }

        public void OnSFExpressTaskSlotEndReq(int index)
        {
            SFExpressTaskSlotEndReq msg = new SFExpressTaskSlotEndReq {
                Index = index
            };
            if (!this._serverConnection.SendMessage(msg))
            {
                Debug.LogError("PlayerContext SendMessage OnSFExpressTaskSlotStartReq fail");
            }
        }

        /// <summary>
        /// isGoldRefresh picks a paid refresh; the server's reply updates the counters through
        /// OnSFExpressRefreshAck.
        /// </summary>
        public void OnSFExpressRefreshReq(bool isGoldRefresh)
        {
            SFExpressRefreshReq msg = new SFExpressRefreshReq {
                IsGoldRefresh = isGoldRefresh
            };
            if (!this._serverConnection.SendMessage(msg))
            {
                Debug.LogError("PlayerContext SendMessage OnSFExpressRefreshReq fail");
            }
        }

        /// <summary>
        /// Returns a success estimate from 0 to 100. A SpecificCard task with at least one card
        /// always gives 100. Otherwise each card's SFExpressPoint, looked up by its SubStar, is
        /// summed and divided by SubStarNeed1. The ratio is capped at 1 and then truncated: points
        /// 3 + 2 against a need of 10 give 0.5, which returns 50, and 15 against 10 caps at 100. An
        /// empty card list sums to 0.
        /// </summary>
        internal int SFCalcTaskPredictive(List<ClientCardInfo> cardList, ConfSFExpressTaskInfo taskInfo)
        {
            if ((taskInfo.TaskType == SFExpressTaskType.SFExpressTaskType_SpecificCard) && (cardList.Count > 0))
            {
                return 100;
            }
            int num = 0;
            foreach (ClientCardInfo info in cardList)
            {
                num += LogicDataHelper.ConfigDataLoader.GetCardSubStartInfo(info.SubStar).SFExpressPoint;
            }
            float num2 = ((float) num) / ((float) taskInfo.SubStarNeed1);
            if (num2 > 1f)
            {
                num2 = 1f;
            }
            return (int) (num2 * 100f);
        }

        /// <summary>
        /// Wraps sFExpressCtx; some handlers use the field directly, and both refer to the same
        /// context.
        /// </summary>
        public PlayerContext.SFExpressContext SFExpressCtx
        {
            get
            {
                return this.sFExpressCtx;
            }
            private set
            {
                this.sFExpressCtx = value;
            }
        }

        /// <summary>
        /// ShopType selects the target list: 1 PvP credit, 2 card soul, 3 guild, 4 mystery
        /// businessman. Each branch clears its list and applies the currency the reply carries, if
        /// any. Types 1 to 3 stamp the update with local DateTime.Now, and type 4 with server time.
        /// The event fires for any ShopType, including unknown ones.
        /// </summary>
        protected void OnShopListAck(ShopListAck msg)
        {
            if (msg.ShopType == 1)
            {
                this.PvpCreditShopItemList.Clear();
                if (msg.NeedCurrency != null)
                {
                    this.SetCurrencyValue(msg.NeedCurrency.Type, msg.NeedCurrency.Value);
                }
                // The PvP list is built from the full arena shop config, in that map's order.
                // Every config entry gets an item, combined with the first server entry whose id
                // matches, or built from config alone when the server sent none.
                foreach (KeyValuePair<int, ConfArenaShop> pair in LogicDataHelper.ConfigDataLoader.GetArenaShopMap())
                {
                    bool flag = false;
                    foreach (ShopListAck.ShopItem current in msg.Item)
                    {
                        if (pair.Key != current.ShopItemId)
                        {
                            continue;
                        }
                        ClientShopItemInfo item = new ClientShopItemInfo(pair.Value, current);
                        this.PvpCreditShopItemList.Add(item);
                        flag = true;
                        break;
                    }
                    if (!flag)
                    {
                        ClientShopItemInfo item2 = new ClientShopItemInfo(pair.Value);
                        this.PvpCreditShopItemList.Add(item2);
                    }
                }
                this.LastPvpCreditShopListUpdateTime = DateTime.Now;
            }
            else if (msg.ShopType == 2)
            {
                this.CardSoulShopItemList.Clear();
                if (msg.NeedCurrency != null)
                {
                    this.SetCurrencyValue(msg.NeedCurrency.Type, msg.NeedCurrency.Value);
                }
                foreach (ShopListAck.ShopItem current in msg.Item)
                {
                    ConfMysteryShop mysteryShopItem = LogicDataHelper.ConfigDataLoader.GetMysteryShopItem(current.ShopItemId);
                    ClientShopItemInfo item3 = new ClientShopItemInfo(mysteryShopItem, current);
                    this.CardSoulShopItemList.Add(item3);
                }
                this.CardSoulShopFreeRefreshCount = msg.FreeRefreshNum;
                this.CardSoulShopGoldRefreshCount = msg.GoldRefreshNum;
                // NextFreeRefreshTime arrives as ticks and is turned into a DateTime.
                this.CardSoulShopNextFreeRefreshTime = new DateTime(msg.NextFreeRefreshTime);
                this.LastCardSoulShopListUpdateTime = DateTime.Now;
            }
            else if (msg.ShopType == 3)
            {
                this.GuildShopItemList.Clear();
                if (msg.NeedCurrency != null)
                {
                    this.SetCurrencyValue(msg.NeedCurrency.Type, msg.NeedCurrency.Value);
                }
                foreach (ShopListAck.ShopItem current in msg.Item)
                {
                    ConfGuildShop guildShopItem = LogicDataHelper.ConfigDataLoader.GetGuildShopItem(current.ShopItemId);
                    ClientShopItemInfo item = new ClientShopItemInfo(guildShopItem, current);
                    this.GuildShopItemList.Add(item);
                }
                this.GuildShopNextFreeRefreshTime = new DateTime(msg.NextFreeRefreshTime);
                this.GuildShopRefreshCount = msg.ContributeRefreshNum;
                this.LastGuildShopListUpdateTime = DateTime.Now;
            }
            else if (msg.ShopType == 4)
            {
                // The leave time is set even when the reply carries no items.
                this.MysteryBussinessmanCtx.LeaveTime = new DateTime(msg.MysteryBussinessmanLeaveTime);
                this.MysteryBussinessmanShopItemList.Clear();
                if (msg.NeedCurrency != null)
                {
                    this.SetCurrencyValue(msg.NeedCurrency.Type, msg.NeedCurrency.Value);
                }
                foreach (ShopListAck.ShopItem current in msg.Item)
                {
                    ConfMysteryBussinessman bussinessmanItem = LogicDataHelper.ConfigDataLoader.GetMysteryMysteryBussinessmanItem(current.ShopItemId);
                    ClientShopItemInfo item5 = new ClientShopItemInfo(bussinessmanItem, current);
                    this.MysteryBussinessmanShopItemList.Add(item5);
                }
                // With no items, the refresh counters, next free time and update time keep their
                // earlier values.
                if (this.MysteryBussinessmanShopItemList.Count > 0)
                {
                    this.MysteryBussinessmanFreeRefreshCount = msg.FreeRefreshNum;
                    this.MysteryBussinessmanShopGoldRefreshCount = msg.GoldRefreshNum;
                    this.MysteryBussinessmanShopNextFreeRefreshTime = new DateTime(msg.NextFreeRefreshTime);
                    this.LastMysteryBussinessmanShopListUpdateTime = this.CurrentServerTime;
                }
            }
            if (this.EventOnShopListAck != null)
            {
                this.EventOnShopListAck(msg);
            }
        }

        /// <summary>
        /// On success only the first matching item gets the server's exchange counts and sellout
        /// flag. Type 1 matches by id alone; types 2 to 4 also require the item's Index to equal
        /// ShopItemIndex. The shop's update time is refreshed even if no item matched. The event
        /// fires on failure too.
        /// </summary>
        protected void OnShopExchangeAck(ShopExchangeAck msg)
        {
            if (msg.Result == 0)
            {
                if (msg.ShopType == 1)
                {
                    foreach (ClientShopItemInfo current in this.PvpCreditShopItemList)
                    {
                        if (current.ShopItemId != msg.ShopItemId)
                        {
                            continue;
                        }
                        current.TodayExchangeCount = msg.TodayExchangeNum;
                        current.TotalExchangeCount = msg.TotalExchangeNum;
                        current.IsSellout = msg.IsSellout;
                        break;
                    }
                    this.LastPvpCreditShopListUpdateTime = DateTime.Now;
                }
                else if (msg.ShopType == 2)
                {
                    foreach (ClientShopItemInfo item2 in this.CardSoulShopItemList)
                    {
                        if (item2.ShopItemId != msg.ShopItemId || item2.Index != msg.ShopItemIndex)
                        {
                            continue;
                        }
                        item2.TodayExchangeCount = msg.TodayExchangeNum;
                        item2.TotalExchangeCount = msg.TotalExchangeNum;
                        item2.IsSellout = msg.IsSellout;
                        break;
                    }
                    this.LastCardSoulShopListUpdateTime = DateTime.Now;
                }
                else if (msg.ShopType == 3)
                {
                    foreach (ClientShopItemInfo item4 in this.GuildShopItemList)
                    {
                        if (item4.ShopItemId != msg.ShopItemId || item4.Index != msg.ShopItemIndex)
                        {
                            continue;
                        }
                        item4.TodayExchangeCount = msg.TodayExchangeNum;
                        item4.TotalExchangeCount = msg.TotalExchangeNum;
                        item4.IsSellout = msg.IsSellout;
                        break;
                    }
                    this.LastGuildShopListUpdateTime = DateTime.Now;
                }
                else if (msg.ShopType == 4)
                {
                    foreach (ClientShopItemInfo item6 in this.MysteryBussinessmanShopItemList)
                    {
                        if (item6.ShopItemId != msg.ShopItemId || item6.Index != msg.ShopItemIndex)
                        {
                            continue;
                        }
                        item6.TodayExchangeCount = msg.TodayExchangeNum;
                        item6.TotalExchangeCount = msg.TotalExchangeNum;
                        item6.IsSellout = msg.IsSellout;
                        break;
                    }
                    this.LastMysteryBussinessmanShopListUpdateTime = this.CurrentServerTime;
                }
            }
            if (this.EventOnShopExchangeAck != null)
            {
                this.EventOnShopExchangeAck(msg);
            }
        }

        /// <summary>
        /// The ShopType codes in these list requests match the branches in OnShopListAck.
        /// </summary>
        public void OnPvpCreditShopListReq()
        {
            ShopListReq msg = new ShopListReq {
                ShopType = 1
            };
            if (!this._serverConnection.SendMessage(msg))
            {
                Debug.LogError("PlayerContext SendMessage OnPvpShopListReq fail");
            }
        }

        public void OnMysteryBussinessShopListReq()
        {
            ShopListReq msg = new ShopListReq {
                ShopType = 4
            };
            if (!this._serverConnection.SendMessage(msg))
            {
                Debug.LogError("PlayerContext SendMessage OnMysteryBussinessShopListReq fail");
            }
        }

        public void OnMysteryBussinessmanRefreshReq()
        {
            MysteryBussinessmanRefreshReq msg = new MysteryBussinessmanRefreshReq();
            if (!this._serverConnection.SendMessage(msg))
            {
                Debug.LogError("PlayerContext SendMessage OnMysteryBussinessmanRefreshReq fail");
            }
        }

        /// <summary>
        /// Works for every shop type; index is the item's position, which OnShopExchangeAck uses to
        /// find the entry for types 2 to 4.
        /// </summary>
        public void OnShopExchangeReq(int shopType, int shopItemId, int index, int exchangeCount)
        {
            ShopExchangeReq msg = new ShopExchangeReq {
                ExchangeCount = exchangeCount,
                ShopType = shopType,
                ShopItemId = shopItemId,
                ShopItemIndex = index
            };
            if (!this._serverConnection.SendMessage(msg))
            {
                Debug.LogError("PlayerContext SendMessage ShopExchangeReq fail");
            }
        }

        public void OnCardSoulShopListReq()
        {
            ShopListReq msg = new ShopListReq {
                ShopType = 2
            };
            if (!this._serverConnection.SendMessage(msg))
            {
                Debug.LogError("PlayerContext SendMessage OnCardSoulShopListReq fail");
            }
        }

        public void OnGuildShopListReq()
        {
            ShopListReq msg = new ShopListReq {
                ShopType = 3
            };
            if (!this._serverConnection.SendMessage(msg))
            {
                Debug.LogError("PlayerContext SendMessage OnGuildShopListReq fail");
            }
        }

        /// <summary>
        /// Sends both flags as given, so the caller picks token or gold use, for example after
        /// checking CheckCardSoulShopRefreshNeedGold.
        /// </summary>
        public void OnCardSoulShopListRefreshReq(bool useToken, bool useGold)
        {
            ShopMysteryRefreshReq msg = new ShopMysteryRefreshReq {
                IsItemRefresh = useToken,
                IsGoldRefresh = useGold
            };
            if (!this._serverConnection.SendMessage(msg))
            {
                Debug.LogError("PlayerContext SendMessage OnCardSoulShopListRefresh fail");
            }
        }

        public void OnGuildShopRefreshReq()
        {
            GuildShopRefreshReq msg = new GuildShopRefreshReq();
            if (!this._serverConnection.SendMessage(msg))
            {
                Debug.LogError("PlayerContext SendMessage OnGuildShopRefreshReq fail");
            }
        }

        /// <summary>
        /// True when the last update falls on a different calendar day of the local clock. An
        /// update at 23:59 followed by a check at 00:01 returns true.
        /// </summary>
        public bool NeedSendPvpCreditShopListReq()
        {
            return ((this.LastPvpCreditShopListUpdateTime.Year != DateTime.Now.Year) || (this.LastPvpCreditShopListUpdateTime.Month != DateTime.Now.Month) || (this.LastPvpCreditShopListUpdateTime.Day != DateTime.Now.Day));
        }

        public bool NeedSendCardSoulShopListReq()
        {
            return ((this.LastCardSoulShopListUpdateTime.Year != DateTime.Now.Year) || (this.LastCardSoulShopListUpdateTime.Month != DateTime.Now.Month) || (this.LastCardSoulShopListUpdateTime.Day != DateTime.Now.Day));
        }

        public bool NeedSendGuildShopListReq()
        {
            return ((this.LastGuildShopListUpdateTime.Year != DateTime.Now.Year) || (this.LastGuildShopListUpdateTime.Month != DateTime.Now.Month) || (this.LastGuildShopListUpdateTime.Day != DateTime.Now.Day));
        }

        /// <summary>
        /// Always true, so the mystery businessman list is requested every time this check is
        /// consulted.
        /// </summary>
        public bool NeedSendMysteryBussinessmanShopListReq()
        {
            return true;
        }

        /// <summary>
        /// The token's item id comes from a config constant, and the held count is cast to int.
        /// </summary>
        public int GetCardSoulShopRefreshTokenCount()
        {
            return ((int) this.GetItemCountById(LogicDataHelper.ConfigDataLoader.GetConfigableConst(ConfigableConstId.ConfigableConstId_MysteryShopRefreshItemId).Value));
        }

        /// <summary>
        /// Gold is needed only when both the free refreshes left and the held token count are zero.
        /// </summary>
        public bool CheckCardSoulShopRefreshNeedGold()
        {
            if ((this.CardSoulShopFreeRefreshCount != 0) || (this.GetCardSoulShopRefreshTokenCount() != 0))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// True while CardSoulShopGoldRefreshCount is below the maximum for the current VIP level.
        /// </summary>
        public bool CheckCardSoulShopGoldRefresh()
        {
            return (this.CardSoulShopGoldRefreshCount < this.CardSoulShopGoldRefreshCountMax);
        }

        /// <summary>
        /// Only shop types 1 and 2 are searched, by id alone, and the first match is returned. Any
        /// other type, or no match, returns null.
        /// </summary>
        public ClientShopItemInfo GetShopItemById(int shopType, int shopItemId)
        {
            if (shopType == 1)
            {
                foreach (ClientShopItemInfo current in this.PvpCreditShopItemList)
                {
                    if (current.ShopItemId == shopItemId)
                    {
                        return current;
                    }
                }
                return null;
            }
            if (shopType != 2)
            {
                return null;
            }
            foreach (ClientShopItemInfo current2 in this.CardSoulShopItemList)
            {
                if (current2.ShopItemId == shopItemId)
                {
                    return current2;
                }
            }
            return null;
        }

        /// <summary>
        /// These maxima and costs are read from config on every access, so they follow the current
        /// VIPLevel without caching.
        /// </summary>
        public int CardSoulShopFreeRefreshCountMax
        {
            get
            {
                return LogicDataHelper.ConfigDataLoader.GetVIPPrivilege(this.VIPLevel).MysteryShopFreeRefreshMaxNum;
            }
        }

        public int CardSoulShopGoldRefreshCountMax
        {
            get
            {
                return LogicDataHelper.ConfigDataLoader.GetVIPPrivilege(this.VIPLevel).MysteryShopGoldRefreshMaxNum;
            }
        }

        public int CardSoulShopGoldRefreshCost
        {
            get
            {
                return LogicDataHelper.ConfigDataLoader.GetConfigableConst(ConfigableConstId.ConfigableConstId_MysteryShopGoldRefreshCost).Value;
            }
        }

        public int CardSoulShopFreeRefreshCD
        {
            get
            {
                return LogicDataHelper.ConfigDataLoader.GetConfigableConst(ConfigableConstId.ConfigableConstId_MysteryShopFreeRefreshCD).Value;
            }
        }

        public int GuildShopRefreshCountMax
        {
            get
            {
                return LogicDataHelper.ConfigDataLoader.GetVIPPrivilege(this.VIPLevel).GuildShopRefreshMaxNum;
            }
        }

        /// <summary>
        /// The current refresh count indexes the VIP level's cost array, so a count of 2 reads its
        /// third entry. The count must stay within that array.
        /// </summary>
        public int GuildShopRefreshCost
        {
            get
            {
                return LogicDataHelper.ConfigDataLoader.GetVIPPrivilege(this.VIPLevel).GuildShopRefreshCost[this.GuildShopRefreshCount];
            }
        }

        public int MysteryBussinessmanShopRefreshCountMax
        {
            get
            {
                return LogicDataHelper.ConfigDataLoader.GetVIPPrivilege(this.VIPLevel).MysteryBussinessmanRefreshCount;
            }
        }

        /// <summary>
        /// Indexed by the gold refresh count stored from the last mystery businessman list reply;
        /// it must stay within the VIP level's cost array.
        /// </summary>
        public int MysteryBussinessmanShopRefreshCost
        {
            get
            {
                return LogicDataHelper.ConfigDataLoader.GetVIPPrivilege(this.VIPLevel).MysteryBussinessmanRefreshCost[this.MysteryBussinessmanShopGoldRefreshCount];
            }
        }

        /// <summary>
        /// Replaces the sign-in list and today's flag with the server's values.
        /// </summary>
        private void OnSignInfoAck(PlayerSignInfoAck ack)
        {
            this.SigInInfoList = ack.SignInfo;
            this.HasSignInToday = ack.HasSignInToday;
            if (this.EventOnSignInInfoAck != null)
            {
                this.EventOnSignInInfoAck(ack);
            }
        }

        /// <summary>
        /// Replaces only the sign-in list; HasSignInToday is left as it was, and no result code is
        /// checked.
        /// </summary>
        private void OnPlayerSignInRewardAck(PlayerSignInRewardAck ack)
        {
            this.SigInInfoList = ack.SignInfo;
            if (this.EventOnPlayerSignInRewardAck != null)
            {
                this.EventOnPlayerSignInRewardAck(ack);
            }
        }

        public void OnSignInReq()
        {
            PlayerSignInfoReq msg = new PlayerSignInfoReq();
            if (!this._serverConnection.SendMessage(msg))
            {
                Debug.LogError("PlayerContext SendMessage OnSignInReq fail");
            }
        }

        public void OnSignInRewardReq()
        {
            PlayerSignInRewardReq msg = new PlayerSignInRewardReq();
            if (!this._serverConnection.SendMessage(msg))
            {
                Debug.LogError("PlayerContext SendMessage OnSignInRewardReq fail");
            }
        }

        /// <summary>
        /// The count is stored before the event fires, and the same value is passed to listeners.
        /// </summary>
        private void OnTimeRewardNumberAck(TimeRewardNumberNtf ntf)
        {
            this.TimeRewardCount = ntf.RewardNum;
            if (this.EventOnTimeRewardNumberNtf != null)
            {
                this.EventOnTimeRewardNumberNtf(this.TimeRewardCount);
            }
        }

        public void OnTimeRewardReq()
        {
            TimeRewardReq msg = new TimeRewardReq();
            if (!this._serverConnection.SendMessage(msg))
            {
                Debug.LogError("PlayerContext SendMessage OnMallInfoReq fail");
            }
        }

        public void OnTimeRewardAck(TimeRewardAck ack)
        {
            if (this.EventOnTimeRewardAck != null)
            {
                this.EventOnTimeRewardAck(ack);
            }
        }

        public int TimeRewardCount { get; set; }

        /// <summary>
        /// True when idx appears in TimeRewardIndexList.
        /// </summary>
        public bool CheckTimeReward(int idx)
        {
            return this.TimeRewardIndexList.Contains(idx);
        }

        /// <summary>
        /// A fresh list is built and filled from the ack, so later changes to it do not touch the
        /// message's GiftList.
        /// </summary>
        private void OnVIPProfitProfitInfoAck(VIPProfitProfitInfoAck ack)
        {
            this.VIPProfitGiftList = new List<VIPProfitProfitInfoAck.GiftInfo>();
            this.VIPProfitGiftList.AddRange(ack.GiftList);
            this.HasTakeTodayVIPProfitReward = ack.HasTakeRewardToday;
            this.FirstStageVIP = ack.FirstStageVIP;
            this.SecondStageVIP = ack.SecondStageVIP;
            if (this.EventOnVIPProfitProfitInfoAck != null)
            {
                this.EventOnVIPProfitProfitInfoAck(ack);
            }
        }

        /// <summary>
        /// GiftTakenDay is one-based, so day 3 marks the entry at index 2. That entry must exist in
        /// the list from the last profit info reply. On failure nothing changes locally, but the
        /// event still fires.
        /// </summary>
        private void OnVIPProfitGiftGetAck(VIPProfitGiftGetAck ack)
        {
            if (ack.Result == 0)
            {
                this.HasTakeTodayVIPProfitReward = true;
                this.VIPProfitGiftList[ack.GiftTakenDay - 1].IsTaken = true;
            }
            if (this.EventOnVIPProfitGiftGetAck != null)
            {
                this.EventOnVIPProfitGiftGetAck(ack);
            }
        }
    }
}
