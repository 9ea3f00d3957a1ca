using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.Core;
using System;
using System.Collections.Generic;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// Lists the player's cards ("CardList"), or the candidates for a team slot ("ChangeCard",
    /// "ChangeAccompany"), which leave out the card being changed.
    /// </summary>
    public class CardListUITask : CommonScreenUITask
    {
        private string _mode;
        private ulong _cardInstanceId;
        private int _slotIndex;

        public CardListUITask() : base(typeof(CardListUITask).Name)
        {
        }

        public void SetupForStart(string mode, ulong cardInstanceId, int slotIndex, bool returnToMainUI, Action returnAction = null, string srcTaskName = null)
        {
            _mode = mode;
            _cardInstanceId = cardInstanceId;
            _slotIndex = slotIndex;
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
            foreach (ClientCardInfo card in GameClient.instance.playerContext.clientCardInfoList)
            {
                if (card.CardInstanceId != _cardInstanceId)
                {
                    lines.Add(CardText(card));
                }
            }
        }
    }
}
