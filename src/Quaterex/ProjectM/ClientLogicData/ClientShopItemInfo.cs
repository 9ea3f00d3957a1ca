/*
 * Client model of one item in one of several exchange shops: the arena credit shop, mystery shop,
 * guild shop or mystery merchant. Each constructor copies item, price and limit fields from that
 * shop's config row, and takes purchase counts and the sold-out flag from the server's
 * ShopListAck.ShopItem. The one-argument arena constructor uses zero counts instead. All
 * constructors then call InitShopItemMiscInfo, which resolves name, icon and star from the item's
 * own config table. Update refreshes only the counts and the sold-out flag. IsExchangeable
 * combines level, daily and total limits with the player's balances from the global player context
 * to produce one result code.
 */
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Protocol;
using System;
using Quaterex.ProjectM.Core;

namespace Quaterex.ProjectM.ClientLogicData
{
    public class ClientShopItemInfo
    {
        #region 基础数据(Conf/Pro)

        // 配置数据
        public int ShopItemId { get; private set; }
        public ConfCardInfo confCardInfo { get; private set; }
        public ConfCardPictureInfo confCardPictureInfo { get; private set; }
        public ConfEquip confEquipInfo { get; private set; }
        public ConfItem confItemInfo { get; private set; }
        public ConfKongfu confKongfuInfo { get; private set; }
        // 静态数据
        public String IconRes { get; set; }
        public String Name { get; private set; }
        public ItemType ItemType { get; private set; }
        public int ItemId { get; private set; }
        /// <summary>
        /// The constructors cast the config ItemNum to UInt16. In the default unchecked context,
        /// values above 65535 wrap, so 70000 becomes 4464.
        /// </summary>
        public UInt16 ItemCount { get; private set; }
        public int Star { get; set; }
        // 动态数据
        public CurrencyType CurrencyType { get; private set; }
        public int CurrencyPrice { get; private set; }
        /// <summary>
        /// Set only by the mystery shop and mystery merchant constructors. When it is nonzero,
        /// IsExchangeable checks gold money instead of CurrencyPrice.
        /// </summary>
        public int GoldMoneyPrice { get; private set; }
        /// <summary>
        /// A maximum of 0 means unlimited to IsExchangeable, IsTodayLimited and
        /// GetTodayReleaseExchangeCount. The same rule holds for TotalExchangeMax.
        /// </summary>
        public int TodayExchangeMax { get; private set; }   // set by LoadConfig
        public int TodayExchangeCount { get; set; }         // set by Network
        public int TotalExchangeMax { get; private set; }   // set by LoadConfig
        public int TotalExchangeCount { get; set; }         // set by Network
        public int ExchangeLevelLimit { get; private set; } // set by LoadConfig
        /// <summary>
        /// Copied from the server record by the mystery, guild and merchant constructors. The arena
        /// constructors leave it at 0.
        /// </summary>
        public int Index { get; private set; }              // index by 配置表

        public bool IsSellout { get; set; }                 // set by Network

        #endregion

        #region Pvp荣耀收支商店
        /// <summary>
        /// Pvp荣耀商店数据构造
        /// </summary>
        /// <param name="pvpCreditShopItem"></param>
        public ClientShopItemInfo(ConfArenaShop pvpCreditShopItem)
        {
            // A null config row leaves every property at its default and skips
            // InitShopItemMiscInfo, so no exception is thrown.
            if (pvpCreditShopItem != null)
            {
                ShopItemId = pvpCreditShopItem.ID;
                CurrencyType = pvpCreditShopItem.CurrencyType;
                CurrencyPrice = pvpCreditShopItem.CurrencyPrice;
                ItemType = pvpCreditShopItem.ItemType;
                ItemId = pvpCreditShopItem.ItemId;
                ItemCount = (UInt16)pvpCreditShopItem.ItemNum;      // important UInt16
                TodayExchangeMax = pvpCreditShopItem.TodayExchangeMax;
                TodayExchangeCount = 0;                 // default Zero
                TotalExchangeMax = pvpCreditShopItem.TotalExchangeMax;
                TotalExchangeCount = 0;                 // default Zero
                ExchangeLevelLimit = pvpCreditShopItem.ExchangeLevelLimit;
                IsSellout = false;                      // default false
                InitShopItemMiscInfo();
            }
        }

        /// <summary>
        /// If either argument is null, nothing is set and no exception is thrown.
        /// </summary>
        public ClientShopItemInfo(ConfArenaShop pvpCreditShopItem, ShopListAck.ShopItem proShopItem)
        {
            if (pvpCreditShopItem != null && proShopItem != null)
            {
                ShopItemId = pvpCreditShopItem.ID;
                CurrencyType = pvpCreditShopItem.CurrencyType;
                CurrencyPrice = pvpCreditShopItem.CurrencyPrice;
                ItemType = pvpCreditShopItem.ItemType;
                ItemId = pvpCreditShopItem.ItemId;
                ItemCount = (UInt16)pvpCreditShopItem.ItemNum;      // important UInt16
                TodayExchangeMax = pvpCreditShopItem.TodayExchangeMax;
                TodayExchangeCount = proShopItem.TodayExchangeNum;
                TotalExchangeMax = pvpCreditShopItem.TotalExchangeMax;
                TotalExchangeCount = proShopItem.TotalExchangeNum;
                ExchangeLevelLimit = pvpCreditShopItem.ExchangeLevelLimit;
                IsSellout = proShopItem.IsSellout;
                InitShopItemMiscInfo();
            }
        }
        #endregion

        #region 神秘商店
        public ClientShopItemInfo(ConfMysteryShop cardSoulShopItem, ShopListAck.ShopItem proShopItem)
        {
            if (cardSoulShopItem != null && proShopItem != null)
            {
                ShopItemId = cardSoulShopItem.ID;
                CurrencyType = cardSoulShopItem.CurrencyType;
                CurrencyPrice = cardSoulShopItem.CurrencyPrice;
                GoldMoneyPrice = cardSoulShopItem.GlodPrice;
                ItemType = cardSoulShopItem.ItemType;
                ItemId = cardSoulShopItem.ItemId;
                ItemCount = (UInt16)cardSoulShopItem.ItemNum;      // important UInt16
                // Fixed at one exchange per day, with total and level limits of 0, which means no
                // total cap and no level requirement. The guild and merchant constructors use the
                // same values.
                TodayExchangeMax = 1;
                TodayExchangeCount = proShopItem.TodayExchangeNum;
                TotalExchangeMax = 0;
                TotalExchangeCount = proShopItem.TotalExchangeNum;
                ExchangeLevelLimit = 0;
                Index = proShopItem.Index;
                IsSellout = proShopItem.IsSellout;
                InitShopItemMiscInfo();
            }
        }
        #endregion

        #region 公会商店
        public ClientShopItemInfo(ConfGuildShop guildShopItem, ShopListAck.ShopItem proShopItem)
        {
            if (guildShopItem != null && proShopItem != null)
            {
                ShopItemId = guildShopItem.ID;
                CurrencyType = guildShopItem.CurrencyType;
                CurrencyPrice = guildShopItem.CurrencyPrice;
                ItemType = guildShopItem.ItemType;
                ItemId = guildShopItem.ItemId;
                ItemCount = (UInt16)guildShopItem.ItemNum;      // important UInt16
                TodayExchangeMax = 1;
                TodayExchangeCount = proShopItem.TodayExchangeNum;
                TotalExchangeMax = 0;
                TotalExchangeCount = proShopItem.TotalExchangeNum;
                ExchangeLevelLimit = 0;
                Index = proShopItem.Index;
                IsSellout = proShopItem.IsSellout;
                InitShopItemMiscInfo();
            }
        }
        #endregion

        #region 神秘商人
        public ClientShopItemInfo(ConfMysteryBussinessman mysteryBussinessmanItem, ShopListAck.ShopItem proShopItem)
        {
            if (mysteryBussinessmanItem != null && proShopItem != null)
            {
                ShopItemId = mysteryBussinessmanItem.ID;
                CurrencyType = mysteryBussinessmanItem.CurrencyType;
                CurrencyPrice = mysteryBussinessmanItem.CurrencyPrice;
                GoldMoneyPrice = mysteryBussinessmanItem.GlodPrice;
                ItemType = mysteryBussinessmanItem.ItemType;
                ItemId = mysteryBussinessmanItem.ItemId;
                ItemCount = (UInt16)mysteryBussinessmanItem.ItemNum;      // important UInt16
                TodayExchangeMax = 1;
                TodayExchangeCount = proShopItem.TodayExchangeNum;
                TotalExchangeMax = 0;
                TotalExchangeCount = proShopItem.TotalExchangeNum;
                ExchangeLevelLimit = 0;
                Index = proShopItem.Index;
                IsSellout = proShopItem.IsSellout;
                InitShopItemMiscInfo();
            }
        }
        #endregion

        /// <summary>
        /// Records with a different ShopItemId are ignored, so any entry of a shop list can be
        /// passed in. proShopItem must not be null.
        /// </summary>
        public void Update(ShopListAck.ShopItem proShopItem)
        {
            if (proShopItem.ShopItemId == ShopItemId)
            {
                TodayExchangeCount = proShopItem.TodayExchangeNum;
                TotalExchangeCount = proShopItem.TotalExchangeNum;
                IsSellout = proShopItem.IsSellout;
            }
        }

        #region Misc
        /// <summary>
        /// Besides filling Name, IconRes and Star, this stores the looked-up config row in the
        /// matching conf property. Card types take their icon from LongPicRes in the picture table,
        /// and fragments read the same table as their whole item. Any other ItemType throws.
        /// </summary>
        public void InitShopItemMiscInfo()
        {
            // ItemType
            switch (ItemType)
            {
                case ItemType.ItemType_Card:
                    {
                        confCardInfo = LogicDataHelper.ConfigDataLoader.GetCardInfo(ItemId);
                        confCardPictureInfo = LogicDataHelper.ConfigDataLoader.GetCardPictureInfo(confCardInfo.CardPictureId);
                        Name = confCardInfo.CharacterName;
                        IconRes = confCardPictureInfo.LongPicRes;
                        Star = confCardInfo.Star;
                    } break;

                case ItemType.ItemType_CardFragment:
                    {
                        confCardInfo = LogicDataHelper.ConfigDataLoader.GetCardInfo(ItemId);
                        confCardPictureInfo = LogicDataHelper.ConfigDataLoader.GetCardPictureInfo(confCardInfo.CardPictureId);
                        Name = confCardInfo.CharacterName;
                        IconRes = confCardPictureInfo.LongPicRes;
                        Star = confCardInfo.Star;
                    } break;

                case ItemType.ItemType_Equip:
                    {
                        confEquipInfo = LogicDataHelper.ConfigDataLoader.GetEquipInfo(ItemId);
                        Name = confEquipInfo.Name;
                        IconRes = confEquipInfo.IconRes;
                        Star = confEquipInfo.Star;
                    } break;

                case ItemType.ItemType_EquipFragment:
                    {
                        confEquipInfo = LogicDataHelper.ConfigDataLoader.GetEquipInfo(ItemId);
                        Name = confEquipInfo.Name;
                        IconRes = confEquipInfo.IconRes;
                        Star = confEquipInfo.Star;
                    } break;

                case ItemType.ItemType_Item:
                    {
                        confItemInfo = LogicDataHelper.ConfigDataLoader.GetItemInfo(ItemId);
                        Name = confItemInfo.Name;
                        IconRes = confItemInfo.Icon;
                        Star = confItemInfo.Star;
                    } break;

                case ItemType.ItemType_Kongfu:
                    {
                        confKongfuInfo = LogicDataHelper.ConfigDataLoader.GetKongfuInfo(ItemId);
                        Name = confKongfuInfo.Name;
                        IconRes = confKongfuInfo.IconRes;
                        Star = confKongfuInfo.Star;
                    } break;

                case ItemType.ItemType_KongfuFragment:
                    {
                        confKongfuInfo = LogicDataHelper.ConfigDataLoader.GetKongfuInfo(ItemId);
                        Name = confKongfuInfo.Name;
                        IconRes = confKongfuInfo.IconRes;
                        Star = confKongfuInfo.Star;
                    } break;

                default:
                    { throw new Exception("InitShopItemMiscInfo unhandled ItemType"); }
            }

        }

        /// <summary>
        /// True for whole cards and card fragments alike.
        /// </summary>
        public bool IsCard()
        {
            return ItemType == ItemType.ItemType_Card || ItemType == ItemType.ItemType_CardFragment;
        }

        /// <summary>
        /// Reports the count and the stored maximum of whichever limit has fewer exchanges left. A
        /// stored maximum of 0 is counted as int.MaxValue only for this comparison. For example,
        /// today 2 of 5 (3 left) against total 8 of 10 (2 left) gives 8 and 10. Ties go to the
        /// total limit.
        /// </summary>
        public void GetTodayReleaseExchangeCount(out int currCount, out int maxCount)
        {
            // 时限兑换数
            int maxTdCnt = TodayExchangeMax == 0 ? int.MaxValue : TodayExchangeMax;
            int maxToCnt = TotalExchangeMax == 0 ? int.MaxValue : TotalExchangeMax;
            int liftTdCnt = maxTdCnt - TodayExchangeCount;
            int liftToCnt = maxToCnt - TotalExchangeCount;
            currCount = liftTdCnt < liftToCnt ? TodayExchangeCount : TotalExchangeCount;
            maxCount = liftTdCnt < liftToCnt ? TodayExchangeMax : TotalExchangeMax;
        }

        #endregion

        /// 碎片
        internal bool IsFragment()
        {
            // True only for the card, equip and kongfu fragment types.
            return ItemType == ItemType.ItemType_CardFragment || ItemType == ItemType.ItemType_EquipFragment || ItemType == ItemType.ItemType_KongfuFragment ;
        }

        /// <summary>
        /// A limit of 0 turns the check off. Otherwise the item is limited while bjLevel is
        /// strictly below the limit.
        /// </summary>
        internal bool IsLevelLimited()
        {
            if (ExchangeLevelLimit != 0 && ExchangeLevelLimit > GameClient.instance.playerContext.bjLevel)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Result codes of IsExchangeable. 0 means the exchange is allowed, and each other value
        /// names the first condition that failed.
        /// </summary>
        public enum ExchangeableCondType
        {
            ExchangeEnabled = 0,
            ExchangeTodayCountNotEnough = 1,
            ExchangeTotalCountNotEnough = 2,
            ExchangeGoldMoneyNotEnough = 3,
            ExchangeCurrencyNotEnough = 4,
            ExchangeLevelNotEnough = 5,
        };

        /// <summary>
        /// Checks run in a fixed order and the first failure is returned: level, then daily count,
        /// then total count, then price. A player who is under-levelled and has also reached the
        /// daily limit gets ExchangeLevelNotEnough. Only one price is checked: gold when
        /// GoldMoneyPrice is nonzero, otherwise the currency price, and none when both are 0.
        /// IsSellout plays no part here.
        /// </summary>
        internal ExchangeableCondType IsExchangeable()
        {
            if (IsLevelLimited()) { return ExchangeableCondType.ExchangeLevelNotEnough; }

            if(TodayExchangeMax != 0)
            {
                if(TodayExchangeCount >= TodayExchangeMax)
                {
                    return ExchangeableCondType.ExchangeTodayCountNotEnough;
                }
            }

            if(TotalExchangeMax != 0)
            {
                if(TotalExchangeCount >= TotalExchangeMax)
                {
                    return ExchangeableCondType.ExchangeTotalCountNotEnough;
                }
            }

            if (GoldMoneyPrice != 0)
            {
                if (GameClient.instance.playerContext.goldMoney < GoldMoneyPrice)
                {
                    return ExchangeableCondType.ExchangeGoldMoneyNotEnough;
                }
            }
            else if (CurrencyPrice != 0)
            {
                // The balance is looked up by the CurrencyType enum's integer value.
                if(GameClient.instance.playerContext.GetCurrencyValue((int)CurrencyType) < CurrencyPrice)
                {
                    return ExchangeableCondType.ExchangeCurrencyNotEnough;
                }
            }
            return ExchangeableCondType.ExchangeEnabled;
        }


        /// <summary>
        /// Same daily test as in IsExchangeable, where a maximum of 0 never limits. For example, a
        /// count of 1 with a maximum of 1 is limited.
        /// </summary>
        internal bool IsTodayLimited()
        {
            if (TodayExchangeMax != 0)
            {
                if (TodayExchangeCount >= TodayExchangeMax)
                {
                    return true;
                }
            }

            return false;
        }
}
}
