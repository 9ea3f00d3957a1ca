/*
 * Maps the mode to a shop type, 3 guild, 4 mystery merchant and 2 card soul, and uses it to choose
 * the request, the item list, the currency and the refresh rules. OnStart subscribes to list acks
 * and asks for the list, and OnResume asks again. A matching ack is kept in _shopList and triggers
 * a redraw while the task runs. The cache step copies the goods from the player context, missing
 * icons are loaded, and rows are filled. Exchange buys one of a good through ShopExchangeNetTask,
 * and refresh checks the limits and cost in _shopList before asking the server.
 */
using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.CommonUtility;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Protocol;
using System.Collections.Generic;
using System.Linq;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// Asks the server for a shop's list ("GuildShop", "MysteryBussinessman", else the card soul
    /// shop) and shows its goods as they arrive; a good's exchange button buys one. Return goes to the
    /// caller's return action (the mystery merchant's to his activity tab, the guild shop's to the
    /// guild), or to the main scene.
    /// </summary>
    public class ShopListUITask : UITaskBase
    {
        private string _mode;
        private System.Action _returnAction;
        /// <summary>
        /// A copy of the current shop's goods taken from the player context in the cache step; row
        /// positions in the view follow this list.
        /// </summary>
        private List<ClientShopItemInfo> _goods = new List<ClientShopItemInfo>();
        /// <summary>
        /// The last list ack for this shop type; refresh is ignored until one has arrived, since
        /// its counts drive the refresh checks.
        /// </summary>
        private ShopListAck _shopList;

        public ShopListUITask() : base(typeof(ShopListUITask).Name)
        {
        }

        public void SetupForStart(string mode, System.Action returnAction = null)
        {
            _mode = mode;
            _returnAction = returnAction;
            // Without an action from the opener, the guild shop closes back to the guild and the mystery
            // merchant's shop to his activity tab.
            if (_returnAction == null && mode == "GuildShop")
            {
                // Opens the guild page on its detail view.
                _returnAction = () => UITaskManager.Instance.StartUITask<GuildDetailInfoUITak>(
                    typeof(GuildDetailInfoUITak).Name, task => task.SetupForStart("DetailInfo"));
            }
            else if (_returnAction == null && mode == "MysteryBussinessman")
            {
                _returnAction = () => UITaskManager.Instance.StartUITask<GameActivityUITask>(
                    typeof(GameActivityUITask).Name, task => task.SetupForStartByCustomTabType(GameActivityUIController.ActivityType.MysteryBussinessman));
            }
        }

        /// <summary>The shop type of the mode: 3 the guild shop, 4 the mystery merchant, 2 the card soul shop.</summary>
        private int ShopType
        {
            // Any mode other than the two named shops falls to 2, so a null or unknown mode opens
            // the card soul shop.
            get { return _mode == "GuildShop" ? 3 : (_mode == "MysteryBussinessman" ? 4 : 2); }
        }

        private ShopListUIController _shopCtrl
        {
            get { return _uiCtrl as ShopListUIController; }
        }

        protected override bool OnStart()
        {
            // Subscribed before the request is sent, so the ack cannot arrive before the handler
            // is listening.
            GameClient.instance.playerContext.EventOnShopListAck += OnShopListAck;
            RequestShopList();
            return base.OnStart();
        }

        protected override bool OnResume()
        {
            // Asked again on resume so goods bought or refreshed elsewhere show up to date.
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
            // Acks for other shop types are ignored, which keeps a different shop's list from
            // replacing this one's counts.
            if (msg.ShopType == ShopType)
            {
                _shopList = msg;
            }
            // Redraws only when the controller exists and the task runs; an ack that arrives
            // earlier is kept and used by the first draw.
            if (msg.ShopType == ShopType && _shopCtrl != null && state == TaskState.Running)
            {
                UpdateDynamicDataAndView();
            }
        }

        protected override void StartLoadLayerRes(ScreenLayerDelegate OnLayerLoadFinished)
        {
            _uiLayer = SceneManager.instance.FindOrCreateLayer("ShopListUI", ScreenLayerType.UI, ResourcePathHelper.GetResPath("ShopListUI"));
            _uiLayer.events += OnLayerLoadFinished;
        }

        protected override void OnLoadResComplete()
        {
            SceneManager.instance.PushStack(_uiLayer);
            if (_uiCtrl == null)
            {
                // Handlers are attached only on the first load; later loads reuse the kept
                // controller.
                _uiCtrl = _uiLayer.GetComponentsInChildren<ShopListUIController>(true)[0];
                _shopCtrl.EventOnReturnButtonClick += () => { if (!IsInputIgnored()) ReturnTo(_returnAction); };
                _shopCtrl.EventOnItemIconClick += OnItemIconClick;
                _shopCtrl.EventOnExchangeButtonClick += OnExchangeButtonClick;
                _shopCtrl.EventOnRefreshButtonClick += OnRefreshButtonClick;
            }
            UpdateDynamicDataToView();
            UnblockUIInput();
        }

        protected override bool IsNeedUpdateDynamicDataCache()
        {
            return true;
        }

        protected override void UpdateDynamicDataCacheImpl()
        {
            PlayerContext ctx = GameClient.instance.playerContext;
            // Copied into a new list, so later changes to the context's list do not change the
            // rows until the next cache update.
            _goods = new List<ClientShopItemInfo>(ShopType == 3 ? ctx.GuildShopItemList : (ShopType == 4 ? ctx.MysteryBussinessmanShopItemList : ctx.CardSoulShopItemList));
        }

        protected override bool IsNeedReloadDynamicRes()
        {
            // Resources are reloaded as soon as any good's icon is missing from the loaded
            // sprites.
            return _goods.Any(g => !_spriteDict.ContainsKey(g.IconRes));
        }

        protected override void CollectAllSpriteForLoadDynamicRes(Dictionary<string, SpriteInfo> spriteDict)
        {
            foreach (ClientShopItemInfo good in _goods)
            {
                // Keyed by icon path, so goods that share an icon load it once.
                spriteDict[good.IconRes] = new SpriteInfo(good.IconRes);
            }
        }

        /// <summary>The goods, and the currency the shop is paid in: card soul, guild contribution, or gold at the merchant.</summary>
        protected override void UpdateDynamicDataToViewImpl(string param = "")
        {
            PlayerContext ctx = GameClient.instance.playerContext;
            // Example: the mystery merchant (type 4) shows gold, the guild shop (3) shows guild
            // contribution, and the card soul shop (2) shows card soul.
            _shopCtrl.SetCurrencyValue(ShopType == 4 ? ctx.goldMoney : (ShopType == 3 ? ctx.guildContribute : ctx.CardSoul));
            _shopCtrl.RefreshButton.gameObject.SetActive(ShopType >= 2);
            // One row per good, filled in list order, so a row and its good share the same index.
            List<EquipKongfuItemExchangeListItemUIController> rows = _shopCtrl.ShowRows(_goods.Count);
            for (int i = 0; i < _goods.Count; i++)
            {
                rows[i].InitWithCardShopItem(_goods[i], _spriteDict);
            }
        }

        /// <summary>
        /// The refresh button renews the goods: the guild shop's for guild contribution, the mystery
        /// merchant's for a free refresh while there is one, else for gold; the card soul shop's for a free
        /// refresh, then a refresh token, then gold.
        /// </summary>
        private void OnRefreshButtonClick()
        {
            if (IsInputIgnored() || _shopList == null)
            {
                return;
            }
            PlayerContext ctx = GameClient.instance.playerContext;
            if (ShopType == 2)
            {
                // While gold is not yet needed, a free or token refresh is asked for; its first
                // flag is set once the list reports no free refresh left.
                if (!ctx.CheckCardSoulShopRefreshNeedGold())
                {
                    ctx.OnCardSoulShopListRefreshReq(_shopList.FreeRefreshNum == 0, false);
                }
                else if (!ctx.CheckCardSoulShopGoldRefresh())
                {
                    TipsBoxTask.Show(Text("MysteryBussinessman_RefreshCountMax", "No refreshes left today"));
                }
                else if (ctx.goldMoney < ctx.CardSoulShopGoldRefreshCost)
                {
                    TipsBoxTask.Show(Text("EquipInfoUI_NeedMoreGoldMoney", "Not enough gold"));
                }
                else
                {
                    ctx.OnCardSoulShopListRefreshReq(false, true);
                }
            }
            else if (ShopType == 4)
            {
                // Example: with no free refresh left and five gold refreshes used against a
                // maximum of five, the limit tip is shown and no request is sent.
                if (_shopList.FreeRefreshNum == 0 && _shopList.GoldRefreshNum >= ctx.MysteryBussinessmanShopRefreshCountMax)
                {
                    TipsBoxTask.Show(Text("MysteryBussinessman_RefreshCountMax", "No refreshes left today"));
                }
                else if (_shopList.FreeRefreshNum == 0 && ctx.goldMoney < ctx.MysteryBussinessmanShopRefreshCost)
                {
                    TipsBoxTask.Show(Text("EquipInfoUI_NeedMoreGoldMoney", "Not enough gold"));
                }
                else
                {
                    ctx.OnMysteryBussinessmanRefreshReq();
                }
            }
            else if (_shopList.ContributeRefreshNum >= ctx.GuildShopRefreshCountMax)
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

        private void OnItemIconClick(EquipKongfuItemExchangeListItemUIController row)
        {
            if (IsBlockUIInput() || state != TaskState.Running)
            {
                return;
            }
            PMCommonUtility.PlaySoundWithID("PageButton");
            ClientShopItemInfo good = row.ShopItemInfo;
            // Shows the item behind the row as a drop item with its type, id and count, using this
            // task's name as the caller.
            UITaskManager.ShowProDropItem(new ProDropItemInfo { Type = (int)good.ItemType, Id = good.ItemId, Num = good.ItemCount }, null, name);
        }

        private void OnExchangeButtonClick(EquipKongfuItemExchangeListItemUIController row)
        {
            if (IsBlockUIInput() || state != TaskState.Running)
            {
                return;
            }
            PMCommonUtility.PlaySoundWithID("CommonButton");
            ClientShopItemInfo good = row.ShopItemInfo;
            BlockUIInput();
            // Always buys one of the good at the row's shop item id and position, in the shop of
            // the current mode.
            var task = new ShopExchangeNetTask(ShopType, good.ShopItemId, good.Index, 1);
            task.onStop += t =>
            {
                UnblockUIInput();
                var netTask = (ShopExchangeNetTask)t;
                // Without an ack the code counts as 0, so a request that failed before any answer
                // falls through to the general failure text.
                int result = netTask.Ack == null ? 0 : netTask.Ack.Result;
                // Success, relogin, sold out (-2) and not enough currency (-3) each have their own
                // text; any other result shows NetTaskFail.
                string key = netTask.isSuccess ? "ShopListUI_ExchangeSucceed" : (netTask.isRelogin ? "NetTaskFailRelogin"
                    : (result == -2 ? "ShopListUI_SoldOut" : (result == -3 ? "ShopListUI_NotEnoughCurrency" : "NetTaskFail")));
                // The string table entry is looked up with its key as fallback and formatted with
                // the good's name.
                TipsBoxTask.Show(string.Format(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(key, key).Value, good.Name));
                if (state == TaskState.Running)
                {
                    // Redraws only while the task still runs, since the answer can come back after
                    // the screen was left.
                    UpdateDynamicDataAndView();
                }
            };
            task.Start();
        }
    }
}
