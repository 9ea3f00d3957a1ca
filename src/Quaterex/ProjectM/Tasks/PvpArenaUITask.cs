/*
 * Runs the arena screen around one ArenaInfoAck. SetupForStart sets it before the first draw, and
 * each later ArenaInfoAck replaces it. Handlers for arena info, fights, challenge refreshes, shop
 * lists and shop exchanges are attached in OnStart and removed in OnStop. Fight, refresh, record
 * and exchange requests block input until their answer unblocks it. A fight ack pauses this task
 * and starts the battle, which resumes it; resuming asks for arena info again, and the ack redraws
 * the view once the task is running.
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
    /// Shows the player's arena rank, challenges, credit and daily reward and the opponents; a
    /// challenge is fought in a PvpBattleTask that comes back here, the records open the replay list,
    /// and the credit shop sells for arena credit.
    /// </summary>
    public class PvpArenaUITask : UITaskBase
    {
        /// <summary>
        /// Source of the opponent list only; the rank, challenge counts and credit are read from
        /// the player context.
        /// </summary>
        private ArenaInfoAck _arenaInfo;

        public PvpArenaUITask() : base(typeof(PvpArenaUITask).Name)
        {
        }

        public void SetupForStart(ArenaInfoAck arenaInfo)
        {
            _arenaInfo = arenaInfo;
        }

        private PvpArenaUIController _arenaCtrl
        {
            get { return _uiCtrl as PvpArenaUIController; }
        }

        private static PlayerContext Ctx
        {
            get { return GameClient.instance.playerContext; }
        }

        protected override bool OnStart()
        {
            Ctx.EventOnArenaInfoAck += OnArenaInfoAck;
            Ctx.EventOnArenaPVPFightAck += OnArenaPVPFightAck;
            Ctx.EventOnArenaChallengeNumRefreshAck += OnArenaChallengeNumRefreshAck;
            Ctx.EventOnShopListAck += OnShopListAck;
            Ctx.EventOnShopExchangeAck += OnShopExchangeAck;
            return base.OnStart();
        }

        protected override void OnStop()
        {
            Ctx.EventOnArenaInfoAck -= OnArenaInfoAck;
            Ctx.EventOnArenaPVPFightAck -= OnArenaPVPFightAck;
            Ctx.EventOnArenaChallengeNumRefreshAck -= OnArenaChallengeNumRefreshAck;
            Ctx.EventOnShopListAck -= OnShopListAck;
            Ctx.EventOnShopExchangeAck -= OnShopExchangeAck;
            base.OnStop();
        }

        /// <summary>
        /// Back from a fight or the records: the rank and opponents are asked for again.
        /// </summary>
        protected override bool OnResume()
        {
            Ctx.OnArenaInfoReq();
            return base.OnResume();
        }

        protected override void StartLoadLayerRes(ScreenLayerDelegate OnLayerLoadFinished)
        {
            _uiLayer = SceneManager.instance.FindOrCreateLayer("PvpArenaUI", ScreenLayerType.UI, ResourcePathHelper.GetResPath("PvpArenaUI"));
            _uiLayer.events += OnLayerLoadFinished;
        }

        protected override void OnLoadResComplete()
        {
            SceneManager.instance.PushStack(_uiLayer);
            if (_uiCtrl == null)
            {
                _uiCtrl = _uiLayer.GetComponentsInChildren<PvpArenaUIController>(true)[0];
                _arenaCtrl.EventOnMainUIButtonClick += OnUIMainUIButtonClick;
                _arenaCtrl.EventOnEnemyItemClick += OnEnemyItemClick;
                _arenaCtrl.EventOnChallengeRefreshButtonClick += OnChallengeRefreshButtonClick;
                _arenaCtrl.EventOnRecordButtonClick += OnRecordButtonClick;
                _arenaCtrl.EventOnShopButtonClick += OnShopButtonClick;
                _arenaCtrl.EventOnShopItemClick += OnShopItemClick;
            }
            UpdateDynamicDataToView(_storedUpdateViewParam);
            UnblockUIInput();
        }

        protected override void UpdateDynamicDataToViewImpl(string param = "")
        {
            ConfArenaReward reward = Ctx.GetArenaRewardByRank(Ctx.currentArenaRank);
            // Each reward entry becomes an item name and count, joined by commas: entries of 50 of
            // item A and 3 of item B give "A x50, B x3". A rank with no reward row shows an empty
            // reward.
            string rewardText = reward == null ? string.Empty : string.Join(", ", reward.Reward.Select(r =>
                DropItemText(new ProDropItemInfo { Type = (int)r.Type, Id = r.Id, Num = r.Num })).ToArray());
            _arenaCtrl.SetInfo(Text("PvpArena_Rank", "Rank {0}", Ctx.currentArenaRank),
                Text("PvpArena_ChallengeNumLeft", "Challenges left {0}/{1}", Ctx.arenaRemainChallengeCount, Ctx.arenaMaxChallengeCount),
                Text("PvpArena_Credit", "Arena credit {0}", Ctx.pvpCredit),
                Text("PvpArena_Reward", "Daily reward: {0}", rewardText));
            _arenaCtrl.ChallengeRefreshButton.gameObject.SetActive(Ctx.arenaRemainChallengeCount <= 0);
            // The opponents come from the stored ack rather than the player context, so they
            // change only when a new ArenaInfoAck arrives.
            _arenaCtrl.UpdateEnemyList(_arenaInfo.PlayerList, enemy => Text("PvpArena_Enemy", "Rank {0}  {1} Lv.{2}  power {3}", enemy.Rank, enemy.Name, enemy.Level, enemy.FightPower));
        }

        private static string DropItemText(ProDropItemInfo item)
        {
            string icon, itemName;
            bool isFragment = false;
            // Only the item name is used; the icon and the fragment flag are filled by the call
            // but ignored here.
            PlayerContext.GetDetailFromDropItemInfo(item, out icon, out itemName, ref isFragment);
            return itemName + " x" + item.Num;
        }

        private void OnArenaInfoAck(ArenaInfoAck ack)
        {
            _arenaInfo = ack;
            // An ack that arrives before the layer has loaded, or while the task is paused, is
            // only stored; the next draw uses it.
            if (_uiCtrl != null && state == TaskState.Running)
            {
                UpdateDynamicDataToView();
            }
        }

        private void OnEnemyItemClick(ProArenaPlayerInfo enemy)
        {
            if (IsInputIgnored())
            {
                return;
            }
            // Checked on the client first, so no fight request is sent when no challenges are
            // left.
            if (Ctx.arenaRemainChallengeCount <= 0)
            {
                TipsBoxTask.Show(Text("PvpArena_NoChallengeLeft", "No challenges left today"));
                return;
            }
            BlockUIInput();
            // Remembered so the battle can show the challenged player's name when the fight ack
            // arrives.
            _challenged = enemy;
            Ctx.OnArenaPVPFightReq(enemy.UserId, enemy.Rank);
        }

        private ProArenaPlayerInfo _challenged;

        private void OnArenaPVPFightAck(ArenaPVPFightAck ack)
        {
            UnblockUIInput();
            // A nonzero result or a missing fight info shows a failure tip and leaves this screen
            // running.
            if (ack.Result != 0 || ack.FightInfo == null)
            {
                TipsBoxTask.Show(Text("NetTaskFail", "NetTaskFail"));
                return;
            }
            Pause();
            UITaskManager.Instance.StartUITask<PvpBattleTask>(typeof(PvpBattleTask).Name, battleTask =>
            {
                // The battle gets this task's type, to resume it when the result closes, and the
                // drop info to show as rewards.
                battleTask.SetupForStart(ack.FightInfo, ack.DropInfo, Ctx.bjName, _challenged.Name, (int)PVPFightType.PFT_Arena, GetType());
            });
        }

        /// <summary>
        /// Offered only with no challenges left (the view hides it otherwise): a full set is bought
        /// for the VIP level's gold price while refreshes remain.
        /// </summary>
        private void OnChallengeRefreshButtonClick()
        {
            if (IsInputIgnored())
            {
                return;
            }
            // With no refreshes left (0 or fewer), a tip shows and nothing is sent.
            if (Ctx.GetReleaseArenaRefreshCount() <= 0)
            {
                TipsBoxTask.Show(Text("PvpArena_RefreshCountMax", "No more challenge refreshes today"));
                return;
            }
            // The request goes out only when CheckGold returns true for the refresh cost; the
            // lambda given to it resumes this task.
            if (UITaskManager.CheckGold(Ctx.GetArenaRefreshCost(), this, () => Resume()))
            {
                BlockUIInput();
                Ctx.OnArenaChallengeNumRefreshReq();
            }
        }

        private void OnArenaChallengeNumRefreshAck(ArenaChallengeNumRefreshAck ack)
        {
            UnblockUIInput();
            if (ack.Result != 0)
            {
                TipsBoxTask.Show(Text("NetTaskFail", "NetTaskFail"));
            }
            // The view is redrawn whether or not the refresh succeeded.
            UpdateDynamicDataToView();
        }

        private void OnRecordButtonClick()
        {
            if (IsInputIgnored())
            {
                return;
            }
            BlockUIInput();
            // The arena record list is fetched before the list screen opens, so the list starts
            // with its data.
            PVPRecordListReqNetTask netTask = new PVPRecordListReqNetTask(PVPFightType.PFT_Arena);
            netTask.onStop += task =>
            {
                // Runs when the net task stops, whether it succeeded or not. Input is unblocked
                // first, so a failure leaves this screen usable.
                UnblockUIInput();
                if (netTask.isSuccess)
                {
                    Pause();
                    UITaskManager.Instance.StartUITask<PvpArenaRelplayListUITask>(typeof(PvpArenaRelplayListUITask).Name, listTask =>
                    {
                        listTask.SetupForStart(netTask.Msg, "ArenaPvp");
                    });
                }
                else
                {
                    // A failure that needs a relogin uses a different string key.
                    TipsBoxTask.Show(Text(netTask.isRelogin ? "NetTaskFailRelogin" : "NetTaskFail", "NetTaskFail"));
                }
            };
            netTask.Start();
        }

        private List<ClientShopItemInfo> ShopGoods()
        {
            // Every id in the arena shop config map is looked up in shop type 1. Ids with no shop
            // item are dropped, so the list can be shorter than the map.
            return LogicDataHelper.ConfigDataLoader.GetArenaShopMap().Keys.Select(id => Ctx.GetShopItemById(1, id)).Where(item => item != null).ToList();
        }

        private void ShowShop()
        {
            _arenaCtrl.ShowShop(ShopGoods(), item => Text("PvpArena_ShopItem", "{0}  {1} credit",
                DropItemText(new ProDropItemInfo { Type = (int)item.ItemType, Id = item.ItemId, Num = item.ItemCount }), item.CurrencyPrice));
        }

        private void OnShopButtonClick()
        {
            if (IsInputIgnored())
            {
                return;
            }
            // When the player context needs a fresh credit shop list, only the request is sent
            // here. OnShopListAck then opens the shop when the list for shop type 1 arrives.
            if (Ctx.NeedSendPvpCreditShopListReq())
            {
                Ctx.OnPvpCreditShopListReq();
                return;
            }
            ShowShop();
        }

        private void OnShopListAck(ShopListAck ack)
        {
            // Lists for other shop types are ignored, and so is any list that arrives while this
            // task is not running.
            if (ack.ShopType == 1 && state == TaskState.Running)
            {
                ShowShop();
            }
        }

        private void OnShopItemClick(ClientShopItemInfo item)
        {
            if (IsInputIgnored())
            {
                return;
            }
            // Credit is checked on the client: with 80 credit and a price of 100, a tip shows and
            // no exchange is sent.
            if (Ctx.pvpCredit < item.CurrencyPrice)
            {
                TipsBoxTask.Show(Text("PvpArena_NotEnoughCredit", "Not enough arena credit"));
                return;
            }
            BlockUIInput();
            // Exchanges one unit of the item in shop type 1, by shop item id and index.
            Ctx.OnShopExchangeReq(1, item.ShopItemId, item.Index, 1);
        }

        private void OnShopExchangeAck(ShopExchangeAck ack)
        {
            // Acks for other shop types return before unblocking, so they do not release input
            // held for this task's exchange.
            if (ack.ShopType != 1)
            {
                return;
            }
            UnblockUIInput();
            if (ack.Result != 0)
            {
                TipsBoxTask.Show(Text("NetTaskFail", "NetTaskFail"));
            }
            // Both the info lines and the shop are redrawn whether or not the exchange succeeded.
            UpdateDynamicDataToView();
            ShowShop();
        }
    }
}
