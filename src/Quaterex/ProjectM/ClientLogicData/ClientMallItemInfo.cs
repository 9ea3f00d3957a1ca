/*
 * Turns one mall item record from the server (MallItemListAck.ProMallItem) into client-side
 * display and purchase data. The constructor first takes the item type and calls
 * InitShopItemMiscInfo, which reads name, icon, star and description from the config table for
 * that type. It then copies prices, count, purchase counters, level limits and end time straight
 * from the record. A null record leaves every property at its default value. The level checks read
 * the global player context each time they are called, so their answer follows the player's
 * current level.
 */
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Protocol;
using System;
using Quaterex.ProjectM.Core;

namespace Quaterex.ProjectM.ClientLogicData
{
    public class ClientMallItemInfo
    {
        #region 基础数据(Conf/Pro)
        public MallItemListAck.ProMallItem ProMallItem { get; set; }
        public int MallItemID { get; set; }
        public int ItemID { get; set; }
        public int SortID { get; set; }

        public String IconRes { get; set; }
        public ItemType ItemType { get; set; }
        public ConfItem confItemInfo { get; private set; }

        public int OriginalGoldPrice { get; set; }

        public string MallItemTag { get; set; }

        public String DetailDesc { get; set; }

        public bool IsFragment { get; set; }

        public int Star { get; set; }

        public String Name { get; set; }

        public int CurrentGoldPrice { get; set; }

        public int ItemCount { get; set; }

        #endregion
        /// <summary>
        /// ItemType is set before InitShopItemMiscInfo because that method switches on it. An
        /// unhandled type therefore throws before any price or limit is copied. A null proMallItem
        /// skips everything without throwing.
        /// </summary>
        public ClientMallItemInfo(MallItemListAck.ProMallItem proMallItem)
        {
            if (proMallItem != null)
            {
                ItemType = (ItemType)proMallItem.ItemType;
                InitShopItemMiscInfo(ItemType, proMallItem.ItemId);
                // This always reads the item table, whatever the item type, using the same id that
                // InitShopItemMiscInfo passed to its type-specific lookup.
                confItemInfo = LogicDataHelper.ConfigDataLoader.GetItemInfo(proMallItem.ItemId);   

                MallItemID = proMallItem.MallItemId;
                ItemID = proMallItem.ItemId;
                SortID = proMallItem.SortID;
                OriginalGoldPrice = proMallItem.OriginalPrice;
                MallItemTag = proMallItem.MallItemTag;
                CurrentGoldPrice = proMallItem.CurrentPrice;

                ItemCount = proMallItem.ItemNum;


                // Counters and limits are copied exactly as received. Nothing in this class clamps
                // them or checks one against another.
                TodayBuyCountMax = proMallItem.TodayPurchaseMax;
                TodayBuyCount = proMallItem.TodayPurchaseNum;
                TotalBuyCountMax = proMallItem.TotalPurchaseMax;
                TotalBuyCount = proMallItem.TotalPurchaseNum;
                PurchasePlayerLevelLimit = proMallItem.PurchasePlayerLevelLimit;
                PurchaseVIPLevelLimit = proMallItem.PurchaseVIPLevelLimit;

                ItemOnlineEndTime = proMallItem.ItemOnlineEndTime;
            }
        }

       
        #region Misc
        /// <summary>
        /// Fills Name, IconRes, Star and DetailDesc from the config entry for itemId in the table
        /// that matches itemType. Each fragment type reads the same table as its whole item, so a
        /// fragment shows the same name and icon as the item. Any other type throws, and IsFragment
        /// is then left unset.
        /// </summary>
        public void InitShopItemMiscInfo(ItemType itemType,int itemId )
        {
            // ItemType
            switch (itemType)
            {
                case ItemType.ItemType_Card:
                    {
                        var confCardInfo = LogicDataHelper.ConfigDataLoader.GetCardInfo(itemId);
                        // Card icons come from a second table, keyed by the card's CardPictureId
                        // rather than by itemId.
                        var confCardPictureInfo = LogicDataHelper.ConfigDataLoader.GetCardPictureInfo(confCardInfo.CardPictureId);
                        Name = confCardInfo.CharacterName;
                        IconRes = confCardPictureInfo.IconRes;
                        Star = confCardInfo.Star;
                        DetailDesc = confCardInfo.CharacterDesc;
                    }
                    break;

                case ItemType.ItemType_CardFragment:
                    {
                        var confCardInfo = LogicDataHelper.ConfigDataLoader.GetCardInfo(itemId);
                        var confCardPictureInfo = LogicDataHelper.ConfigDataLoader.GetCardPictureInfo(confCardInfo.CardPictureId);
                        Name = confCardInfo.CharacterName;
                        IconRes = confCardPictureInfo.IconRes;
                        Star = confCardInfo.Star;
                        DetailDesc = confCardInfo.CharacterDesc;
                    }
                    break;

                case ItemType.ItemType_Equip:
                    {
                        var confEquipInfo = LogicDataHelper.ConfigDataLoader.GetEquipInfo(itemId);
                        Name = confEquipInfo.Name;
                        IconRes = confEquipInfo.IconRes;
                        Star = confEquipInfo.Star;
                        DetailDesc = confEquipInfo.DetailDesc;
                    }
                    break;

                case ItemType.ItemType_EquipFragment:
                    {
                        var confEquipInfo = LogicDataHelper.ConfigDataLoader.GetEquipInfo(itemId);
                        Name = confEquipInfo.Name;
                        IconRes = confEquipInfo.IconRes;
                        Star = confEquipInfo.Star;
                        DetailDesc = confEquipInfo.DetailDesc;
                    }
                    break;

                case ItemType.ItemType_Item:
                    {
                        // This local confItemInfo hides the property of the same name, so the
                        // property is not assigned here. Only the constructor sets it.
                        var confItemInfo = LogicDataHelper.ConfigDataLoader.GetItemInfo(itemId);
                        Name = confItemInfo.Name;
                        IconRes = confItemInfo.Icon;
                        Star = confItemInfo.Star;
                        DetailDesc = confItemInfo.DetailDesc;
                    }
                    break;

                case ItemType.ItemType_Kongfu:
                    {
                        var confKongfuInfo = LogicDataHelper.ConfigDataLoader.GetKongfuInfo(itemId);
                        Name = confKongfuInfo.Name;
                        IconRes = confKongfuInfo.IconRes;
                        Star = confKongfuInfo.Star;
                        DetailDesc = confKongfuInfo.DetailDesc;
                    }
                    break;

                case ItemType.ItemType_KongfuFragment:
                    {
                        var confKongfuInfo = LogicDataHelper.ConfigDataLoader.GetKongfuInfo(itemId);
                        Name = confKongfuInfo.Name;
                        IconRes = confKongfuInfo.IconRes;
                        Star = confKongfuInfo.Star;
                        DetailDesc = confKongfuInfo.DetailDesc;
                    }
                    break;

                default:
                    {
                        throw new Exception("InitShopItemMiscInfo unhandled ItemType");
                    }
            }
        // This switch runs only if the first one did not throw. Only the three fragment types set
        // IsFragment to true.
        switch (itemType)
            {
                case ItemType.ItemType_CardFragment:
                    {
                        this.IsFragment = true;        
                    }
                    break;
                case ItemType.ItemType_EquipFragment:
                    {
                        this.IsFragment = true;   
                    }
                    break;
                case ItemType.ItemType_KongfuFragment:
                    {
                        this.IsFragment = true;         
                    }
                    break;
                default:
                    {
                        this.IsFragment = false;                    
                    }
                    break;
            }

        }
        #endregion

        public int TodayBuyCountMax { get; set; }

        public int TotalBuyCountMax { get; set; }

        public int TotalBuyCount { get; set; }

        public int TodayBuyCount { get; set; }

        public int PurchasePlayerLevelLimit { get; set; }
        //VIP等级
        public int PurchaseVIPLevelLimit { get; set; }
        //上线时间
        public long ItemOnlineEndTime { get; set; }

        //等级判断
        internal bool IsLevelLimited()
        {
            // The check is strictly below the limit. With a limit of 30, bjLevel 29 is limited and
            // bjLevel 30 is not. A limit of 0 blocks only a negative level.
            if (GameClient.instance.playerContext.bjLevel < PurchasePlayerLevelLimit)
            {
                return true;
            }
            return false;
        }
        //VIP等级判断
        internal bool IsVIPLevelLimited()
        {
            // Same strict comparison as IsLevelLimited, made against VIPLevel. With a limit of 3,
            // VIP 2 is limited and VIP 3 is not.
            if (GameClient.instance.playerContext.VIPLevel < PurchaseVIPLevelLimit)
            {
                return true;
            }
            return false;
        }
        internal bool IsTodayLimited()
        {

            return false;
        }
        //判断可购买
        internal bool IsBuyable()
        {
            

            return true;
        }
    }
}
