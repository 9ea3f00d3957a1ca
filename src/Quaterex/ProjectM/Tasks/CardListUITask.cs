using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.Core;
using System;
using System.Collections.Generic;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// Lists the player's cards ("CardList"), or the candidates for a team slot ("ChangeCard",
    /// "ChangeAccompany"), which leave out the card being changed; each card opens in CardInfoUITask.
    /// </summary>
    public class CardListUITask : CommonScreenUITask
    {
        private string _mode;
        private ulong _cardInstanceId;
        private int _slotIndex;
        private string _srcTaskName;

        public CardListUITask() : base(typeof(CardListUITask).Name)
        {
        }

        public void SetupForStart(string mode, ulong cardInstanceId, int slotIndex, bool returnToMainUI, Action returnAction = null, string srcTaskName = null)
        {
            _mode = mode;
            _cardInstanceId = cardInstanceId;
            _slotIndex = slotIndex;
            _srcTaskName = srcTaskName;
            _returnAction = returnAction;
            if (returnAction == null && returnToMainUI)
            {
                _returnAction = () => UITaskManager.Instance.StartUITask<MainSceneUITask>(typeof(MainSceneUITask).Name);
            }
        }

        protected override void CollectLines(List<string> lines)
        {
            if (_mode != "CardList")
            {
                lines.Add(Text("CardListUI_Slot", "Slot {0}", _slotIndex + 1));
            }
        }

        /// <summary>
        /// One row per card; a row opens the card, whose back button comes back here.
        /// </summary>
        protected override void CollectItems(List<ScreenItem> items)
        {
            foreach (ClientCardInfo card in GameClient.instance.playerContext.clientCardInfoList)
            {
                if (card.CardInstanceId != _cardInstanceId)
                {
                    ClientCardInfo c = card;
                    items.Add(new ScreenItem { Name = "Card" + c.CardInstanceId, Text = CardText(c), OnClick = () => OnCardClick(c) });
                }
            }
        }

        /// <summary>
        /// In the list a team card can be changed from its screen; in a change mode the chosen card
        /// joins the slot through the card screen's join button.
        /// </summary>
        private void OnCardClick(ClientCardInfo card)
        {
            Pause();
            UITaskManager.Instance.StartUITask<CardInfoUITask>(typeof(CardInfoUITask).Name, (CardInfoUITask task) =>
            {
                Action returnAction = () => UITaskManager.Instance.StartUITask<CardListUITask>(typeof(CardListUITask).Name);
                if (_mode == "CardList")
                {
                    task.SetupOnStart(card, card.IsInBattleTeam() ? "ChangeCardButton" : null, returnAction);
                }
                else
                {
                    task.SetupOnStart(card, "IntoBattleButton", returnAction, "DetailInfo", null, _srcTaskName);
                    task.SetupJoinBattleInfo(_slotIndex, _cardInstanceId, _mode);
                }
            });
        }
    }
}
