using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.Core;
using System;
using System.Collections.Generic;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// Shows the new player's first cards; confirming goes on with the caller's action.
    /// </summary>
    public class CardSelectUITask : CommonScreenUITask
    {
        public CardSelectUITask() : base(typeof(CardSelectUITask).Name)
        {
        }

        public void SetupForStart(Action onSelected)
        {
            _returnAction = onSelected;
        }

        protected override void CollectLines(List<string> lines)
        {
            foreach (ClientCardInfo card in GameClient.instance.playerContext.battleTeamCardList)
            {
                lines.Add(CardText(card));
            }
        }
    }
}
