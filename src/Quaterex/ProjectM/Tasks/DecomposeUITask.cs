using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.Core;
using System.Collections.Generic;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// Lists the cards that can be decomposed: those out of the battle team.
    /// </summary>
    public class DecomposeUITask : CommonScreenUITask
    {
        public DecomposeUITask() : base(typeof(DecomposeUITask).Name)
        {
        }

        public void SetupForStart(bool returnToMainUI, string mode)
        {
            _returnAction = returnToMainUI ? () => UITaskManager.Instance.StartUITask<MainSceneUITask>(typeof(MainSceneUITask).Name) : (System.Action)null;
        }

        protected override void CollectLines(List<string> lines)
        {
            PlayerContext ctx = GameClient.instance.playerContext;
            foreach (ClientCardInfo card in ctx.clientCardInfoList)
            {
                if (!ctx.battleTeamCardList.Contains(card))
                {
                    lines.Add(CardText(card));
                }
            }
        }
    }
}
