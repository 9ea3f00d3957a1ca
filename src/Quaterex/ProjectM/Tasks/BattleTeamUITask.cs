using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.Protocol;
using System;
using System.Collections.Generic;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// Shows a battle team: the player's own (the selected card marked) or another player's slots.
    /// </summary>
    public class BattleTeamUITask : CommonScreenUITask
    {
        private List<ProBattleSlotInfo> _anotherTeam;
        private ulong _selectedCardInstanceId;

        public BattleTeamUITask() : base(typeof(BattleTeamUITask).Name)
        {
        }

        public void SetupForStartByNormalSelfTeam(ulong selectedCardInstanceId = 0)
        {
            _anotherTeam = null;
            _selectedCardInstanceId = selectedCardInstanceId;
            _returnAction = () => UITaskManager.Instance.StartUITask<MainSceneUITask>(typeof(MainSceneUITask).Name);
        }

        public void SetupForStartByDaoChangChangeTeamSelfTeam(ulong selectedCardInstanceId = 0)
        {
            SetupForStartByNormalSelfTeam(selectedCardInstanceId);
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
                    CardText(ClientCardInfo.InitClientCardInfo(slot, new List<int>()), lines);
                }
                return;
            }
            foreach (ClientCardInfo card in GameClient.instance.playerContext.battleTeamCardList)
            {
                CardText(card, lines);
                if (card.CardInstanceId == _selectedCardInstanceId)
                {
                    lines[lines.Count - 1] = "> " + lines[lines.Count - 1];
                }
            }
        }

        private static void CardText(ClientCardInfo card, List<string> lines)
        {
            if (card != null)
            {
                lines.Add(CardText(card));
            }
        }
    }
}
