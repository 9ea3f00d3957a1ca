// Stand-in for the game server: the shops (1 arena, 2 card soul, 3 guild, 4 mystery merchant): each offers
// the rows of its table (ArenaShop, MysteryShop, GuildShop, MysteryBussinessman; the guild shop the deal of
// its refreshes, Guild.cs), paid in gold or in the shop's currency, once a day each (the arena shop: as its
// row says), until a refresh of the card soul shop or the mystery merchant deals them again.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Protocol;

namespace GameServerStub
{
    public partial class GameServer
    {
        /// <summary>One offer of a shop: what it gives, its price and its limits.</summary>
        private class ShopOffer
        {
            public int Id, ItemId, ItemNum, Price, GoldPrice, TodayMax = 1, TotalMax;
            public ItemType ItemType;
            public CurrencyType Currency;
        }

        /// <summary>The shops' goods and exchange counts by shop type, made from the tables on first use.</summary>
        private readonly Dictionary<int, ShopListAck> _shops = new Dictionary<int, ShopListAck>();

        private static List<ShopOffer> Offers(int shopType)
        {
            switch (shopType)
            {
                case 1:
                    return Rows<ConfArenaShop>("ArenaShop").Select(r => new ShopOffer { Id = r.ID, ItemType = r.ItemType, ItemId = r.ItemId, ItemNum = r.ItemNum, Currency = r.CurrencyType, Price = r.CurrencyPrice, TodayMax = r.TodayExchangeMax, TotalMax = r.TotalExchangeMax }).ToList();
                case 2:
                    return Rows<ConfMysteryShop>("MysteryShop").Select(r => new ShopOffer { Id = r.ID, ItemType = r.ItemType, ItemId = r.ItemId, ItemNum = r.ItemNum, Currency = r.CurrencyType, Price = r.CurrencyPrice, GoldPrice = r.GlodPrice }).ToList();
                case 3:
                    return Rows<ConfGuildShop>("GuildShop").Select(r => new ShopOffer { Id = r.ID, ItemType = r.ItemType, ItemId = r.ItemId, ItemNum = r.ItemNum, Currency = r.CurrencyType, Price = r.CurrencyPrice }).ToList();
                case 4:
                    return Rows<ConfMysteryBussinessman>("MysteryBussinessman").Select(r => new ShopOffer { Id = r.ID, ItemType = r.ItemType, ItemId = r.ItemId, ItemNum = (int)r.ItemNum, Currency = r.CurrencyType, Price = r.CurrencyPrice, GoldPrice = r.GlodPrice }).ToList();
                default:
                    return new List<ShopOffer>();
            }
        }

        /// <summary>The shop of that type as the server keeps it (refresh handlers may change its fields).</summary>
        private ShopListAck Shop(int shopType)
        {
            ShopListAck shop;
            if (!_shops.TryGetValue(shopType, out shop))
            {
                shop = shopType == 3 ? GuildShopList() : new ShopListAck { ShopType = shopType, FreeRefreshNum = shopType == 4 ? MysteryBussinessmanFreeRefreshes : 0 };
                List<ShopOffer> offers = shopType == 3 ? new List<ShopOffer>() : Offers(shopType);
                for (int i = 0; i < offers.Count; i++)
                {
                    shop.Item.Add(new ShopListAck.ShopItem { Index = i, ShopItemId = offers[i].Id });
                }
                _shops[shopType] = shop;
            }
            // The card soul shop regains a free refresh every MysteryShopFreeRefreshCD seconds, up to the VIP level's count.
            for (; shopType == 2 && shop.FreeRefreshNum < CardSoulShopFreeRefreshes && DateTime.Now.Ticks > shop.NextFreeRefreshTime; shop.NextFreeRefreshTime += CardSoulShopFreeRefreshCD)
            {
                shop.FreeRefreshNum++;
            }
            return shop;
        }

        private int CardSoulShopFreeRefreshes
        {
            get { return Data.GetVIPPrivilege(Info.VIPLevel).MysteryShopFreeRefreshMaxNum; }
        }

        private long CardSoulShopFreeRefreshCD
        {
            get { return TimeSpan.TicksPerSecond * Data.GetConfigableConst(ConfigableConstId.ConfigableConstId_MysteryShopFreeRefreshCD).Value; }
        }

        /// <summary>
        /// Deals the card soul shop's goods again for a free refresh (its regain timer starts when the first
        /// is taken), a refresh token (the MysteryShopRefreshItemId item) or the MysteryShopGoldRefreshCost gold,
        /// as asked, up to the VIP level's gold refreshes; a refresh it can't pay leaves the goods as they were.
        /// </summary>
        private IEnumerable<object> Answer(ShopMysteryRefreshReq req)
        {
            ShopListAck shop = Shop(2);
            var replies = new List<object>();
            bool refreshed;
            if (req.IsGoldRefresh)
            {
                refreshed = shop.GoldRefreshNum < Data.GetVIPPrivilege(Info.VIPLevel).MysteryShopGoldRefreshMaxNum
                    && PayGold(Data.GetConfigableConst(ConfigableConstId.ConfigableConstId_MysteryShopGoldRefreshCost).Value);
                shop.GoldRefreshNum += refreshed ? 1 : 0;
                replies.Add(Money());
            }
            else if (req.IsItemRefresh)
            {
                replies.Add(TakeItem(Data.GetConfigableConst(ConfigableConstId.ConfigableConstId_MysteryShopRefreshItemId).Value, 1));
                refreshed = replies[0] != null;
            }
            else if (refreshed = shop.FreeRefreshNum > 0)
            {
                if (shop.FreeRefreshNum-- == CardSoulShopFreeRefreshes)
                {
                    shop.NextFreeRefreshTime = DateTime.Now.Ticks + CardSoulShopFreeRefreshCD;
                }
            }
            if (refreshed)
            {
                shop.Item.ForEach(i => { i.TodayExchangeNum = 0; i.IsSellout = false; });
            }
            replies.RemoveAll(r => r == null);
            replies.AddRange(Answer(new ShopListReq { ShopType = 2 }));
            return replies;
        }

        /// <summary>
        /// The shop's goods and, for the shops paid in a currency, the player's amount of it; the mystery
        /// merchant's also tells when the merchant leaves (the kept MysteryBussinessmanOccurNtf).
        /// </summary>
        private IEnumerable<object> Answer(ShopListReq req)
        {
            ShopListAck shop = Shop(req.ShopType);
            ShopOffer paid = Offers(req.ShopType).FirstOrDefault(o => o.Price > 0);
            shop.NeedCurrency = paid == null ? null : AddCurrency((MoneyItemID)paid.Currency, 0);
            if (req.ShopType == 4)
            {
                shop.MysteryBussinessmanLeaveTime = _state.Get<MysteryBussinessmanOccurNtf>().MysteryBussinessmanLeaveTime;
            }
            yield return shop;
        }

        /// <summary>How many free refreshes the mystery merchant gives a day.</summary>
        private const int MysteryBussinessmanFreeRefreshes = 1;

        /// <summary>
        /// Restocks the mystery merchant: a free refresh while the day's last, else the VIP level's gold price
        /// for the refreshes bought so far; past the VIP level's count, or short of gold, the stock stays.
        /// </summary>
        private IEnumerable<object> Answer(MysteryBussinessmanRefreshReq req)
        {
            ShopListAck shop = Shop(4);
            ConfVIPPrivilege vip = Data.GetVIPPrivilege(Info.VIPLevel);
            bool refreshed = shop.FreeRefreshNum > 0;
            if (refreshed)
            {
                shop.FreeRefreshNum--;
            }
            else if (shop.GoldRefreshNum < vip.MysteryBussinessmanRefreshCount && PayGold(vip.MysteryBussinessmanRefreshCost[shop.GoldRefreshNum]))
            {
                shop.GoldRefreshNum++;
                refreshed = true;
            }
            if (refreshed)
            {
                shop.Item.ForEach(i => { i.TodayExchangeNum = 0; i.IsSellout = false; });
            }
            shop.MysteryBussinessmanLeaveTime = _state.Get<MysteryBussinessmanOccurNtf>().MysteryBussinessmanLeaveTime;
            yield return Money();
            yield return shop;
        }

        /// <summary>
        /// Buys ExchangeCount of an offer: -1 unknown offer, -2 sold out or past its limits, -3 too little gold
        /// or currency.
        /// </summary>
        private IEnumerable<object> Answer(ShopExchangeReq req)
        {
            var ack = new ShopExchangeAck { ShopType = req.ShopType, ShopItemId = req.ShopItemId, ShopItemIndex = req.ShopItemIndex };
            ShopListAck.ShopItem item = Shop(req.ShopType).Item.Find(i => i.Index == req.ShopItemIndex && i.ShopItemId == req.ShopItemId);
            ShopOffer offer = Offers(req.ShopType).Find(o => o.Id == req.ShopItemId);
            int count = req.ExchangeCount;
            int gold = offer == null ? 0 : offer.GoldPrice * count;
            int price = offer == null || gold > 0 ? 0 : offer.Price * count;
            if (item == null || offer == null || count <= 0)
            {
                ack.Result = -1;
            }
            else if (item.IsSellout || (offer.TodayMax > 0 && item.TodayExchangeNum + count > offer.TodayMax)
                || (offer.TotalMax > 0 && item.TotalExchangeNum + count > offer.TotalMax))
            {
                ack.Result = -2;
            }
            else if (Info.GoldMoney < gold || AddCurrency((MoneyItemID)offer.Currency, 0).Value < price)
            {
                ack.Result = -3;
            }
            if (ack.Result != 0)
            {
                return new object[] { ack };
            }
            var replies = new List<object>();
            if (gold > 0)
            {
                PayGold(gold);
                replies.Add(Money());
            }
            else
            {
                var currency = new PlayerCurrencyInfoNtf();
                currency.Currency.Add(AddCurrency((MoneyItemID)offer.Currency, -price));
                replies.Add(currency);
            }
            replies.AddRange(Give(new[] { new ProDropItemInfo { Type = (int)offer.ItemType, Id = offer.ItemId, Num = (uint)(offer.ItemNum * count) } }));
            item.TodayExchangeNum += count;
            item.TotalExchangeNum += count;
            item.IsSellout = offer.TodayMax > 0 && item.TodayExchangeNum >= offer.TodayMax;
            ack.TodayExchangeNum = item.TodayExchangeNum;
            ack.TotalExchangeNum = item.TotalExchangeNum;
            ack.IsSellout = item.IsSellout;
            replies.Add(ack);
            return replies;
        }
    }
}
