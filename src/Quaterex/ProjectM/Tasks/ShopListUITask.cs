using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Protocol;
using System.Collections.Generic;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// Asks the server for a shop's list ("GuildShop", "MysteryBussinessman", else the card soul
    /// shop) and shows its goods as they arrive.
    /// </summary>
    public class ShopListUITask : CommonScreenUITask
    {
        private string _mode;
        private ShopListAck _shopList;

        public ShopListUITask() : base(typeof(ShopListUITask).Name)
        {
        }

        public void SetupForStart(string mode)
        {
            _mode = mode;
        }

        protected override bool OnStart()
        {
            GameClient.instance.playerContext.EventOnShopListAck += OnShopListAck;
            RequestShopList();
            return base.OnStart();
        }

        protected override bool OnResume()
        {
            RequestShopList();
            return base.OnResume();
        }

        private void RequestShopList()
        {
            PlayerContext ctx = GameClient.instance.playerContext;
            if (_mode == "GuildShop")
            {
                ctx.OnGuildShopListReq();
            }
            else if (_mode == "MysteryBussinessman")
            {
                ctx.OnMysteryBussinessShopListReq();
            }
            else
            {
                ctx.OnCardSoulShopListReq();
            }
        }

        protected override void OnStop()
        {
            GameClient.instance.playerContext.EventOnShopListAck -= OnShopListAck;
            base.OnStop();
        }

        private void OnShopListAck(ShopListAck msg)
        {
            _shopList = msg;
            if (_screenCtrl != null)
            {
                UpdateDynamicDataToView();
            }
        }

        /// <summary>
        /// In the guild shop, confirm refreshes the goods for guild contribution.
        /// </summary>
        protected override void OnConfirmButtonClick()
        {
            if (_mode != "GuildShop")
            {
                base.OnConfirmButtonClick();
                return;
            }
            if (IsInputIgnored() || _shopList == null)
            {
                return;
            }
            PlayerContext ctx = GameClient.instance.playerContext;
            if (_shopList.ContributeRefreshNum >= ctx.GuildShopRefreshCountMax)
            {
                TipsBoxTask.Show(Text("GuildShop_RefreshCountMax", "No refreshes left today"));
            }
            else if (ctx.guildContribute < ctx.GuildShopRefreshCost)
            {
                TipsBoxTask.Show(Text("GuildShop_NotEnoughContribute", "Not enough guild contribution ({0})", ctx.GuildShopRefreshCost));
            }
            else
            {
                ctx.OnGuildShopRefreshReq();
            }
        }

        protected override void CollectLines(List<string> lines)
        {
            if (_shopList == null)
            {
                return;
            }
            foreach (ShopListAck.ShopItem item in _shopList.Item)
            {
                ItemType itemType;
                int itemId;
                int itemNum;
                int price;
                if (_shopList.ShopType == 3)
                {
                    ConfGuildShop conf = LogicDataHelper.ConfigDataLoader.GetGuildShopItem(item.ShopItemId);
                    itemType = conf.ItemType; itemId = conf.ItemId; itemNum = conf.ItemNum; price = conf.CurrencyPrice;
                }
                else
                {
                    ConfMysteryShop conf = LogicDataHelper.ConfigDataLoader.GetMysteryShopItem(item.ShopItemId);
                    itemType = conf.ItemType; itemId = conf.ItemId; itemNum = conf.ItemNum; price = conf.CurrencyPrice;
                }
                var drop = new ProDropItemInfo { Type = (int)itemType, Id = itemId, Num = (uint)itemNum };
                lines.Add(DropItemText(drop) + "  " + price + (item.IsSellout ? Text("ShopListUI_Sellout", " (sold out)") : ""));
            }
        }
    }
}
