/*
 * Shows a battle team in one of two modes. Another player's team is shown as plain text lines. The
 * player's own team is shown as clickable slot rows. Calling SetupForStartByAnotherTeam sets
 * _anotherTeam, and the self-team setups clear it, and CollectLines and CollectItems each fill
 * only in their own mode. Clicking a slot pauses this task and opens CardListUITask in
 * "ChangeCard" mode, whose return action restarts this task. _srcTaskName is passed through so
 * that the card screens know when the change began in DaoChang.
 */
using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.Protocol;
using System;
using System.Collections.Generic;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// Shows a battle team: the player's own slots (the selected card marked), each opening the card list
    /// to change its card, or another player's slots.
    /// </summary>
    public class BattleTeamUITask : CommonScreenUITask
    {
        /// <summary>
        /// Non-null means another player's team is being shown and own-team rows are suppressed.
        /// </summary>
        private List<ProBattleSlotInfo> _anotherTeam;
        /// <summary>
        /// The card whose row is prefixed with "&gt; "; 0 when no card was selected.
        /// </summary>
        private ulong _selectedCardInstanceId;
        private string _srcTaskName;

        public BattleTeamUITask() : base(typeof(BattleTeamUITask).Name)
        {
        }

        public void SetupForStartByNormalSelfTeam(ulong selectedCardInstanceId = 0)
        {
            _anotherTeam = null;
            _selectedCardInstanceId = selectedCardInstanceId;
            _srcTaskName = null;
            _returnAction = () => UITaskManager.Instance.StartUITask<MainSceneUITask>(typeof(MainSceneUITask).Name);
        }

        public void SetupForStartByDaoChangChangeTeamSelfTeam(ulong selectedCardInstanceId = 0)
        {
            // The normal setup runs first because it resets _srcTaskName and the return action,
            // which are then overwritten for DaoChang.
            SetupForStartByNormalSelfTeam(selectedCardInstanceId);
            _srcTaskName = typeof(DaoChangUITask).Name;
            _returnAction = () => UITaskManager.Instance.StartUITask<DaoChangUITask>(typeof(DaoChangUITask).Name);
        }

        public void SetupForStartByAnotherTeam(List<ProBattleSlotInfo> team, Action returnAction)
        {
            _anotherTeam = team;
            _returnAction = returnAction;
        }

        protected override void CollectLines(List<string> lines)
        {
            if (_anotherTeam != null)
            {
                foreach (ProBattleSlotInfo slot in _anotherTeam)
                {
                    // Each slot becomes a ClientCardInfo with an empty list so that it can share
                    // the card text formatter.
                    CardText(ClientCardInfo.InitClientCardInfo(slot, new List<int>()), lines);
                }
            }
        }

        /// <summary>
        /// The own team: one row per unlocked slot (and per slot that holds a card), the selected card
        /// marked; a slot opens the card list to change its card.
        /// </summary>
        protected override void CollectItems(List<ScreenItem> items)
        {
            if (_anotherTeam != null)
            {
                return;
            }
            PlayerContext ctx = GameClient.instance.playerContext;
            // The row count is the larger of the fighting cap and the highest occupied index plus
            // one, for example cap 3 with a card at index 4 gives 5 rows.
            int slots = ctx.BattleTeamFightingCurrCountMax;
            foreach (ClientCardInfo card in ctx.battleTeamCardList)
            {
                slots = Math.Max(slots, card.BattleTeamSlotIndex + 1);
            }
            for (int i = 0; i < slots; i++)
            {
                // A per-iteration copy, so each row's lambda keeps its own slot index.
                int index = i;
                ClientCardInfo card = ctx.battleTeamCardList.Find(c => c.BattleTeamSlotIndex == index);
                string text = Text("BattleTeamUI_Slot", "Slot {0}: {1}", index + 1, card == null ? Text("BattleTeamUI_EmptySlot", "(empty)") : CardText(card));
                if (card != null && card.CardInstanceId == _selectedCardInstanceId)
                {
                    text = "> " + text;
                }
                // The row captures the card found now, so the click acts on the team as it stood
                // when the rows were built.
                items.Add(new ScreenItem { Name = "Slot" + index, Text = text, OnClick = () => OnSlotClick(index, card) });
            }
        }

        private void OnSlotClick(int index, ClientCardInfo card)
        {
            // Pausing first keeps this task's state while the card list runs.
            Pause();
            UITaskManager.Instance.StartUITask<CardListUITask>(typeof(CardListUITask).Name, (CardListUITask task) =>
            {
                // An empty slot passes 0 as the card id, so the list leaves out only a card whose
                // id is 0.
                task.SetupForStart("ChangeCard", card == null ? 0 : card.CardInstanceId, index, false,
                    () => UITaskManager.Instance.StartUITask<BattleTeamUITask>(typeof(BattleTeamUITask).Name), _srcTaskName);
            });
        }

        /// <summary>
        /// Adds a line only for a non-null card.
        /// </summary>
        private static void CardText(ClientCardInfo card, List<string> lines)
        {
            if (card != null)
            {
                lines.Add(CardText(card));
            }
        }
    }
}
