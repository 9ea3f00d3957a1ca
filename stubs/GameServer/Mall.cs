// Stand-in for the game server: the mall's handlers. The kept MallInfoAck is the player's recharge total,
// first recharges and free draws; MallGoods the goods on sale by mall type, the discount's too. A draw takes a free draw or the
// gold GachaInfo names and gives a card; a purchase takes the goods' gold. A recharge order stays unpaid
// until a test's own call (SetOrderPaid) says the platform was paid for it; only then does a recharge credit.
using System;
using System.Collections.Generic;
using System.Linq;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Protocol;

namespace GameServerStub
{
    public partial class GameServer
    {
        /// <summary>The recharge orders issued, by serial: the recharge id the platform was paid for, 0 while unpaid.</summary>
        private readonly Dictionary<string, int> _orders = new Dictionary<string, int>();
        private string _lastOrder;

        /// <summary>Marks an issued order paid for that recharge, as the platform's payment notice would; for a test's own use only.</summary>
        public void SetOrderPaid(string serial, int rechargeId)
        {
            lock (_state)
            {
                if (_orders.ContainsKey(serial))
                {
                    _orders[serial] = rechargeId;
                }
            }
        }

        private IEnumerable<object> Answer(MallInfoReq req)
        {
            MallInfoAck info = _state.Get<MallInfoAck>();
            UseFreeDraw(info, 0);
            yield return info;
        }

        private IEnumerable<object> Answer(MallGachaReq req)
        {
            MallInfoAck info = _state.Get<MallInfoAck>();
            ConfGachaInfo conf = Data.GetGachaInfo(req.GachaType);
            var replies = new List<object>();
            if (conf == null)
            {
                Console.Error.WriteLine("GameServer: no draw of type " + req.GachaType);
            }
            else if (UseFreeDraw(info, req.GachaType) || (conf.NeedGold > 0 && PayGold(conf.NeedGold)))
            {
                List<int> cards = Data.GetCardInfoMap().Keys.OrderBy(id => id).ToList();
                int cardId = cards[_state.Get<CardsListAck>().Cards.Count % cards.Count];
                replies.AddRange(Give(new[] { new ProDropItemInfo { Type = (int)ItemType.CARD, Id = cardId, Num = 1 } }));
                replies.Add(Money());
            }
            else
            {
                Console.Error.WriteLine("GameServer: draw " + req.GachaType + " refused: no free draw and too little gold");
            }
            replies.Add(new MallGachaAck
            {
                GachaCountLeft = info.GachaCountLeft,
                GachaCountAddNextTime = info.GachaCountAddNextTime,
                RareGachaCountLeft = info.RareGachaCountLeft,
                RareGachaCountAddNextTime = info.RareGachaCountAddNextTime,
                SuperRareGachaCountLeft = info.SuperRareGachaCountLeft,
                SuperRareGachaCountAddNextTime = info.SuperRareGachaCountAddNextTime,
                SuperRareGachaOutBurstCount = info.SuperRareGachaOutBurstCount,
            });
            return replies;
        }

        /// <summary>
        /// Gives back the free draws whose time has come (one per GachaInfo FreeDrawInterval hours, up to
        /// FreeDrawMax), then takes one free draw of the type (1 to 3) if one is left; whether it did.
        /// </summary>
        private static bool UseFreeDraw(MallInfoAck info, int type)
        {
            int[] left = { info.GachaCountLeft, info.RareGachaCountLeft, info.SuperRareGachaCountLeft };
            long[] next = { info.GachaCountAddNextTime, info.RareGachaCountAddNextTime, info.SuperRareGachaCountAddNextTime };
            long now = DateTime.Now.Ticks;
            bool used = false;
            for (int i = 0; i < 3; i++)
            {
                ConfGachaInfo conf = Data.GetGachaInfo(i + 1);
                long interval = TimeSpan.FromHours(conf.FreeDrawInterval).Ticks;
                while (next[i] != 0 && next[i] <= now && left[i] < conf.FreeDrawMax)
                {
                    left[i]++;
                    next[i] = left[i] < conf.FreeDrawMax ? next[i] + interval : 0;
                }
                if (i + 1 == type && left[i] > 0)
                {
                    left[i]--;
                    next[i] = next[i] == 0 ? now + interval : next[i];
                    used = true;
                }
            }
            info.GachaCountLeft = left[0];
            info.RareGachaCountLeft = left[1];
            info.SuperRareGachaCountLeft = left[2];
            info.GachaCountAddNextTime = next[0];
            info.RareGachaCountAddNextTime = next[1];
            info.SuperRareGachaCountAddNextTime = next[2];
            return used;
        }

        /// <summary>The goods on sale of the asked mall type (the time-limited discount's among them).</summary>
        private IEnumerable<object> Answer(MallItemListReq req)
        {
            yield return _state.MallGoods.Find(g => g.MallItemType == req.MallItemType) ?? new MallItemListAck { MallItemType = req.MallItemType };
        }

        /// <summary>Result -1 for goods not on sale or a count below one, -3 past a purchase limit, -2 for too little gold.</summary>
        private IEnumerable<object> Answer(MallItemPurchaseReq req)
        {
            MallItemListAck goods = _state.MallGoods.Find(g => g.ItemList.Exists(i => i.MallItemId == req.MallItemId)) ?? new MallItemListAck();
            MallItemListAck.ProMallItem item = goods.ItemList.Find(i => i.MallItemId == req.MallItemId);
            var ack = new MallItemPurchaseAck { MallItemId = req.MallItemId, MallItemType = goods.MallItemType };
            var replies = new List<object>();
            if (item == null || req.PurchaseCount < 1)
            {
                ack.Result = -1;
            }
            else if ((item.TodayPurchaseMax > 0 && item.TodayPurchaseNum + req.PurchaseCount > item.TodayPurchaseMax)
                || (item.TotalPurchaseMax > 0 && item.TotalPurchaseNum + req.PurchaseCount > item.TotalPurchaseMax))
            {
                ack.Result = -3;
            }
            else if (!PayGold(item.CurrentPrice * req.PurchaseCount))
            {
                ack.Result = -2;
            }
            else
            {
                item.TodayPurchaseNum += req.PurchaseCount;
                item.TotalPurchaseNum += req.PurchaseCount;
                replies.AddRange(Give(new[] { new ProDropItemInfo { Type = item.ItemType, Id = item.ItemId, Num = (uint)(item.ItemNum * req.PurchaseCount) } }));
                replies.Add(Money());
            }
            if (item != null)
            {
                ack.TodayPurchaseNum = item.TodayPurchaseNum;
                ack.TotalPurchaseNum = item.TotalPurchaseNum;
            }
            replies.Add(ack);
            return replies;
        }

        /// <summary>A new order, unpaid: 32 characters of id, then its number.</summary>
        private IEnumerable<object> Answer(MallRechargeOrderSerialReq req)
        {
            _lastOrder = Guid.NewGuid().ToString("N") + (_orders.Count + 1);
            _orders[_lastOrder] = 0;
            yield return new MallRechargeOrderSerialAck { OrderSerial = _lastOrder };
        }

        /// <summary>How long a month card bought by a recharge lasts.</summary>
        private const int DaysOfAMonthCard = 30;

        /// <summary>
        /// Credits the recharge's gold, the totals (the daily recharge's too), a month card's days and the VIP
        /// level when the last order was paid for it (Result 0); -1 for an unknown recharge, -2 when the last
        /// order is unpaid or was paid for another recharge.
        /// </summary>
        private IEnumerable<object> Answer(MallRechargeReq req)
        {
            MallInfoAck info = _state.Get<MallInfoAck>();
            ConfMallRecharge conf = Data.GetMallRechargeInfo(req.RechargeId);
            var ack = new MallRechargeAck { Result = conf == null ? -1 : -2 };
            var replies = new List<object>();
            if (conf != null && _lastOrder != null && _orders[_lastOrder] == req.RechargeId)
            {
                _orders.Remove(_lastOrder);
                _lastOrder = null;
                ack.Result = 0;
                replies.AddRange(Give(new[] { new ProDropItemInfo { Type = (int)ItemType.GOLDMONEY, Num = (uint)conf.RechargeGoldNum } }));
                info.RechargeNum += conf.RechargeGoldNum;
                _state.Get<DailyRechargeActiveInfoAck>().DailyRechargeNum += conf.RechargeGoldNum;
                if (conf.IsMonthVIP)
                {
                    _state.Get<MonthVIPInfoAck>().MonthVIPExpireDay += DaysOfAMonthCard;
                }
                ProRechargeInfo first = info.RechargeList.Find(r => r.RechargeConfigId == conf.ID);
                if (first == null)
                {
                    info.RechargeList.Add(first = new ProRechargeInfo { RechargeConfigId = conf.ID });
                }
                first.HasRecharged = true;
                ConfVIPPrivilege vip;
                while ((vip = Data.GetVIPPrivilege(Info.VIPLevel)) != null && vip.LevelUpRechargeNum > 0 && info.RechargeNum >= vip.LevelUpRechargeNum)
                {
                    Info.VIPLevel++;
                }
            }
            else
            {
                Console.Error.WriteLine("GameServer: recharge " + req.RechargeId + " refused: the order is not paid");
            }
            ack.RechargeNum = info.RechargeNum;
            ack.VIPLevel = Info.VIPLevel;
            ack.RechargeList.AddRange(info.RechargeList);
            replies.Add(ack);
            return replies;
        }
    }
}
