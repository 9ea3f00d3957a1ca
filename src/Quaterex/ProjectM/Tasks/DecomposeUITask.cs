/*
 * Row clicks add or remove card instance ids in _selected, but only for cards in
 * clientCardInfoList that are not in battleTeamCardList. The _mode string decides two things: how
 * a click changes the selection, and whether confirm starts a reborn or a decompose net task.
 * Every change redraws through UpdateDynamicDataToView. Net tasks block input until their onStop
 * runs. The shop path pauses this screen, and the shop's return starts DecomposeUITask again.
 */
using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using System.Collections.Generic;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// The cards out of the battle team, to decompose into hero souls ("Decompose": rows choose cards,
    /// confirm decomposes them) or to reborn ("Reborn": a row chooses the card, confirm reborns it);
    /// a row switches the mode and a row opens the hero soul shop.
    /// </summary>
    public class DecomposeUITask : CommonScreenUITask
    {
        private string _mode;
        private List<ulong> _selected = new List<ulong>();

        public DecomposeUITask() : base(typeof(DecomposeUITask).Name)
        {
        }

        public void SetupForStart(bool returnToMainUI, string mode)
        {
            // With false, _returnAction is left null, and close goes to ReturnTo with null.
            _returnAction = returnToMainUI ? () => UITaskManager.Instance.StartUITask<MainSceneUITask>(typeof(MainSceneUITask).Name) : (System.Action)null;
            _mode = mode;
            _selected.Clear();
        }

        protected override void CollectLines(List<string> lines)
        {
            lines.Add(Text("DecomposeUI_CardSoul", "Hero Soul: {0}", GameClient.instance.playerContext.CardSoul));
        }

        protected override void CollectItems(List<ScreenItem> items)
        {
            PlayerContext ctx = GameClient.instance.playerContext;
            // Any mode other than "Reborn", null included, behaves as decompose.
            bool reborn = _mode == "Reborn";
            foreach (ClientCardInfo card in ctx.clientCardInfoList)
            {
                if (!ctx.battleTeamCardList.Contains(card))
                {
                    ClientCardInfo c = card;
                    string text = (_selected.Contains(c.CardInstanceId) ? "[x] " : "[ ] ") + CardText(c)
                        + (c.IsLock ? Text("DecomposeUI_Locked", " (locked)") : string.Empty);
                    if (!reborn)
                    {
                        // The soul gain shown for each card comes from the sell info for its star
                        // count.
                        text += Text("DecomposeUI_Gain", "  +{0}", LogicDataHelper.ConfigDataLoader.GetCardSellBasicInfo(c.Star).CardSoul);
                    }
                    items.Add(new ScreenItem { Name = "Card" + c.CardInstanceId, Text = text, OnClick = () => OnCardClick(c.CardInstanceId) });
                }
            }
            items.Add(new ScreenItem
            {
                Name = reborn ? "DecomposeTab" : "RebornTab",
                Text = reborn ? Text("DecomposeUI_DecomposeTab", "Decompose") : Text("DecomposeUI_RebornTab", "Reborn"),
                OnClick = () => { _mode = reborn ? "Decompose" : "Reborn"; _selected.Clear(); UpdateDynamicDataToView(); }
            });
            items.Add(new ScreenItem { Name = "CardSoulShop", Text = Text("DecomposeUI_CardSoulShop", "Hero Soul Shop"), OnClick = OnCardSoulShopClick });
        }

        private void OnCardClick(ulong cardInstanceId)
        {
            // Remove returning true means the card was chosen and is now unchosen. In reborn mode
            // a new pick replaces the old one: with [7] chosen, a click on 9 gives [9], and a
            // second click on 9 gives [].
            if (!_selected.Remove(cardInstanceId))
            {
                if (_mode == "Reborn")
                {
                    _selected.Clear();
                }
                _selected.Add(cardInstanceId);
            }
            UpdateDynamicDataToView();
        }

        /// <summary>
        /// Confirm decomposes the chosen cards, or reborns the chosen card.
        /// </summary>
        protected override void OnConfirmButtonClick()
        {
            // An empty selection is ignored, and input is not blocked.
            if (IsInputIgnored() || _selected.Count == 0)
            {
                return;
            }
            BlockUIInput();
            // Taken before the request, so the tip can show the gain: 120 before and 150 after
            // shows +30.
            int cardSoul = GameClient.instance.playerContext.CardSoul;
            NetworkTransactionTask netTask;
            if (_mode == "Reborn")
            {
                // Reborn uses only the first id; the click logic keeps at most one in this mode.
                netTask = new CardRebornNetTask(_selected[0]);
            }
            else
            {
                // A copy is passed, so clearing _selected later does not change the list the task
                // holds.
                netTask = new CardDecomposeNetTask(new List<ulong>(_selected));
            }
            netTask.onStop += task =>
            {
                UnblockUIInput();
                CardRebornNetTask rebornTask = task as CardRebornNetTask;
                CardDecomposeNetTask decomposeTask = task as CardDecomposeNetTask;
                // A missing ack counts as -1, which falls through to the generic failure tip.
                int result = rebornTask != null ? (rebornTask.Ack == null ? -1 : rebornTask.Ack.Result) : (decomposeTask.Ack == null ? -1 : decomposeTask.Ack.Result);
                // The checks run in order: success, relogin, -2 (locked card), -3 (nothing to give
                // back), then the generic failure.
                if (netTask.isSuccess)
                {
                    _selected.Clear();
                    UpdateDynamicDataToView();
                    TipsBoxTask.Show(rebornTask != null ? Text("DecomposeUI_RebornDone", "The hero starts anew")
                        : Text("DecomposeUI_DecomposeDone", "Hero Soul +{0}", GameClient.instance.playerContext.CardSoul - cardSoul));
                }
                else if (netTask.isRelogin)
                {
                    TipsBoxTask.Show(Text("NetTaskFailRelogin", string.Empty));
                }
                else if (result == -2)
                {
                    TipsBoxTask.Show(Text("DecomposeUI_LockedCard", "Unlock the hero first"));
                }
                else if (result == -3)
                {
                    TipsBoxTask.Show(Text("DecomposeUI_NothingToReborn", "This hero has nothing to give back"));
                }
                else
                {
                    TipsBoxTask.Show(Text("NetTaskFail", string.Empty));
                }
            };
            netTask.Start();
        }

        /// <summary>
        /// The hero soul shop: its list is asked for when the day's list is not there yet, then the shop opens.
        /// </summary>
        private void OnCardSoulShopClick()
        {
            // The request is skipped when the player context says the shop list is not needed.
            if (!GameClient.instance.playerContext.NeedSendCardSoulShopListReq())
            {
                OpenCardSoulShop();
                return;
            }
            BlockUIInput();
            var netTask = new CardSoulShopListReqNetTask();
            netTask.onStop += task =>
            {
                UnblockUIInput();
                if (netTask.isSuccess)
                {
                    OpenCardSoulShop();
                }
                else
                {
                    TipsBoxTask.Show(Text(netTask.isRelogin ? "NetTaskFailRelogin" : "NetTaskFail", string.Empty));
                }
            };
            netTask.Start();
        }

        private void OpenCardSoulShop()
        {
            // The shop's return starts DecomposeUITask without calling SetupForStart.
            Pause();
            UITaskManager.Instance.StartUITask<ShopListUITask>(typeof(ShopListUITask).Name, shopTask => shopTask.SetupForStart("CardSoulShop",
                () => UITaskManager.Instance.StartUITask<DecomposeUITask>(typeof(DecomposeUITask).Name)));
        }
    }
}
