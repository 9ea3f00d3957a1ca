/*
 * Runs the mall screen. OnStart subscribes to the goods-list, draw and purchase acks and asks for
 * the commodity list, and OnStop removes the same three handlers. The offer buttons are indexed
 * with the three draws first, in GachaTypes order, and then the goods in _goods order;
 * OnOfferButtonClick splits them on that boundary. A draw records the card instance ids held
 * before it, so the draw ack can list the cards that are new. Each ack replaces _results, which
 * CollectLines shows under the gold. Refresh skips drawing until both controllers exist.
 */
using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Protocol;
using System.Collections.Generic;
using System.Linq;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// The mall: the player's gold, then one offer per draw (GachaInfo; a free draw while MallInfo has one
    /// left, else its gold) and per goods on sale (MallItemListAck). A draw (MallGachaReq) shows the cards it
    /// brought, a purchase (MallItemPurchaseReq) the items; too little gold offers the recharge screen.
    /// </summary>
    public class MallUITask : CommonScreenUITask
    {
        /// <summary>
        /// GachaTypes and GachaNames are parallel: entry i names the draw at offer index i.
        /// </summary>
        private static readonly GachaType[] GachaTypes = { GachaType.Low, GachaType.Nomal, GachaType.High };
        private static readonly string[] GachaNames = { "Copper draw", "Gold draw", "Diamond draw" };

        /// <summary>
        /// Picks the title's text key and is passed on again by ReturnToMall.
        /// </summary>
        private string _mode;
        private MallUIController _mallCtrl;
        /// <summary>
        /// Mall item ids of the commodity goods, sorted by SortID; offer index 3 plus n is
        /// _goods[n].
        /// </summary>
        private readonly List<int> _goods = new List<int>();
        /// <summary>
        /// Text from the last draw or purchase ack only, cleared at each ack.
        /// </summary>
        private readonly List<string> _results = new List<string>();
        /// <summary>
        /// Card instance ids held just before a draw request; null when no draw sent here is
        /// waiting.
        /// </summary>
        private HashSet<ulong> _cardsBeforeDraw;

        public MallUITask() : base(typeof(MallUITask).Name)
        {
        }

        public void SetupForStart(string mode)
        {
            _mode = mode;
        }

        protected override bool OnStart()
        {
            PlayerContext ctx = GameClient.instance.playerContext;
            // The handlers are added before the list request, so its ack is not missed.
            ctx.EventOnMallItemListAck += OnMallItemListAck;
            ctx.EventOnMallGachaReturnInfo += OnMallGachaAck;
            ctx.EventOnMallItemBuyAck += OnMallItemBuyAck;
            ctx.OnMallItemListReq(MallItemType.MALLTYPE_COMMODITY);
            return base.OnStart();
        }

        protected override void OnStop()
        {
            PlayerContext ctx = GameClient.instance.playerContext;
            ctx.EventOnMallItemListAck -= OnMallItemListAck;
            ctx.EventOnMallGachaReturnInfo -= OnMallGachaAck;
            ctx.EventOnMallItemBuyAck -= OnMallItemBuyAck;
            base.OnStop();
        }

        protected override void OnLoadResComplete()
        {
            // The offer event is wired only on the first load, before the base load step runs.
            if (_mallCtrl == null)
            {
                _mallCtrl = _uiLayer.GetComponentsInChildren<MallUIController>(true)[0];
                _mallCtrl.EventOnOfferButtonClick += OnOfferButtonClick;
            }
            base.OnLoadResComplete();
        }

        protected override void UpdateDynamicDataToViewImpl(string param = "")
        {
            base.UpdateDynamicDataToViewImpl(param);
            PlayerContext ctx = GameClient.instance.playerContext;
            var offers = new List<string>();
            for (int i = 0; i < GachaTypes.Length; i++)
            {
                ConfGachaInfo gacha = LogicDataHelper.ConfigDataLoader.GetGachaInfo((int)GachaTypes[i]);
                int free = FreeDrawsLeft(GachaTypes[i]);
                // For example, the Low draw with 2 free draws left reads "Copper draw  free (2
                // left)"; with none left it shows the config's NeedGold.
                offers.Add(Text("MallUI_Gacha" + (int)GachaTypes[i], GachaNames[i]) + "  " +
                    (free > 0 ? Text("MallUI_GachaFree", "free ({0} left)", free) : Text("MallUI_GachaGold", "{0} gold", gacha.NeedGold)));
            }
            foreach (int mallItemId in _goods)
            {
                ClientMallItemInfo item = ctx.GetClientMallItemInfoByMallID(mallItemId);
                offers.Add(Text("MallUI_Item", "{0} x{1}  {2} gold  bought {3}/{4} today", item.Name, item.ItemCount, item.CurrentGoldPrice, item.TodayBuyCount, item.TodayBuyCountMax));
            }
            _mallCtrl.ShowOffers(offers);
        }

        protected override void CollectLines(List<string> lines)
        {
            PlayerContext ctx = GameClient.instance.playerContext;
            lines.Add(Text("MallUI_" + _mode, _mode));
            lines.Add(Text("MallUI_Gold", "Gold {0}", ctx.goldMoney));
            lines.AddRange(_results);
        }

        private int FreeDrawsLeft(GachaType type)
        {
            MallInfo info = GameClient.instance.playerContext.MallInfo;
            // Low maps to GachaCountLeft, Nomal to RareGachaCountLeft, and any other type to
            // SuperRareGachaCountLeft.
            return type == GachaType.Low ? info.GachaCountLeft : type == GachaType.Nomal ? info.RareGachaCountLeft : info.SuperRareGachaCountLeft;
        }

        private void OnOfferButtonClick(int index)
        {
            if (IsInputIgnored())
            {
                return;
            }
            PlayerContext ctx = GameClient.instance.playerContext;
            // Indexes 0 to 2 are draws; for example, index 4 is the purchase of _goods[1].
            if (index < GachaTypes.Length)
            {
                GachaType type = GachaTypes[index];
                int needGold = LogicDataHelper.ConfigDataLoader.GetGachaInfo((int)type).NeedGold;
                // With free draws left, no gold check is made; with none left, the draw stops if
                // NeedGold is 0 or if CheckGold returns false.
                if (FreeDrawsLeft(type) == 0 && (needGold == 0 || !UITaskManager.CheckGold(needGold, this, ReturnToMall)))
                {
                    return;
                }
                // Taken before the request, so the ack can compare the card list against it.
                _cardsBeforeDraw = new HashSet<ulong>(ctx.clientCardInfoList.Select(c => c.CardInstanceId));
                BlockUIInput();
                ctx.OnMallGachaReq(new MallGachaReq { GachaType = (int)type });
                return;
            }
            ClientMallItemInfo item = ctx.GetClientMallItemInfoByMallID(_goods[index - GachaTypes.Length]);
            // The purchase is sent only when CheckGold returns true for the item's current price.
            if (UITaskManager.CheckGold(item.CurrentGoldPrice, this, ReturnToMall))
            {
                BlockUIInput();
                // One unit per click; input stays blocked until the purchase ack.
                ctx.OnMallItemPurchaseReq(item.MallItemID, 1);
            }
        }

        private void ReturnToMall()
        {
            // Restarts the mall by name with the same mode.
            UITaskManager.Instance.StartUITask<MallUITask>(typeof(MallUITask).Name, task => task.SetupForStart(_mode));
        }

        private void OnMallItemListAck(MallItemListAck msg)
        {
            // Acks for other mall types are ignored.
            if (msg.MallItemType != (int)MallItemType.MALLTYPE_COMMODITY)
            {
                return;
            }
            _goods.Clear();
            _goods.AddRange(msg.ItemList.OrderBy(i => i.SortID).Select(i => i.MallItemId));
            Refresh();
        }

        private void OnMallGachaAck(MallGachaAck msg)
        {
            _results.Clear();
            foreach (ClientCardInfo card in GameClient.instance.playerContext.clientCardInfoList)
            {
                // With no snapshot, no card counts as new, so the result reads as nothing drawn.
                if (_cardsBeforeDraw != null && !_cardsBeforeDraw.Contains(card.CardInstanceId))
                {
                    _results.Add(Text("MallUI_GachaCard", "Drew {0}", CardText(card)));
                }
            }
            if (_results.Count == 0)
            {
                _results.Add(Text("MallUI_GachaNothing", "The draw brought nothing"));
            }
            _cardsBeforeDraw = null;
            UnblockUIInput();
            Refresh();
        }

        private void OnMallItemBuyAck(MallItemPurchaseAck msg)
        {
            _results.Clear();
            ClientMallItemInfo item = GameClient.instance.playerContext.GetClientMallItemInfoByMallID(msg.MallItemId);
            // Result 0 with a known item reads as bought, -3 as the daily limit reached, and any
            // other code is shown as refused.
            _results.Add(msg.Result == 0 && item != null
                ? Text("MallUI_Bought", "Bought {0} x{1}", item.Name, item.ItemCount)
                : msg.Result == -3 ? Text("PurchaseCountMax", "No more purchases today")
                : Text("MallUI_BuyRefused", "Purchase refused ({0})", msg.Result));
            UnblockUIInput();
            Refresh();
        }

        private void Refresh()
        {
            // Acks can come before the layer is loaded; the view is then drawn by the load step.
            if (_screenCtrl != null && _mallCtrl != null)
            {
                UpdateDynamicDataToView();
            }
        }
    }
}
