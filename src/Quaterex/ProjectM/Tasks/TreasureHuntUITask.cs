/*
 * Draws the treasure hunt from the player's shared hunt context and moves one step per confirm.
 * The move is a network request sent with input blocked. On success the new cell's description
 * shows for 2 seconds and the view is redrawn from the context, while result codes -1 and -2 and
 * other failures each show their own message. SetupForStart picks where closing leads.
 */
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using System.Collections.Generic;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// The treasure hunt: the final reward, the food left, the board with the player's place on it.
    /// Confirm moves one step (a step eats one food; the last cell ends the hunt); closing goes back
    /// to the activity screen it was started from, else to the main scene.
    /// </summary>
    public class TreasureHuntUITask : CommonScreenUITask
    {
        public TreasureHuntUITask() : base(typeof(TreasureHuntUITask).Name)
        {
        }

        public void SetupForStart(bool isActive, string srcTaskName)
        {
            // The activity screen is reopened under the same name with its treasure hunt tab
            // chosen.
            if (srcTaskName == typeof(GameActivityUITask).Name)
            {
                _returnAction = () => UITaskManager.Instance.StartUITask<GameActivityUITask>(srcTaskName, task => task.SetupForStartByCustomTabType(GameActivityUIController.ActivityType.TreasureHunt));
            }
            else
            {
                _returnAction = () => UITaskManager.Instance.StartUITask<MainSceneUITask>(typeof(MainSceneUITask).Name);
            }
        }

        protected override void CollectLines(List<string> lines)
        {
            PlayerContext.TreasureHuntContext hunt = GameClient.instance.playerContext.treasureHuntContext;
            lines.Add(Text("TreasureHuntUI_Title", "Treasure hunt"));
            lines.Add(Text("TreasureHuntUI_Reward", "Final reward: {0}", hunt.RewardItemName));
            lines.Add(Text("TreasureHuntUI_Food", "Food {0}", hunt.CurrentFood));
            // Cells are numbered from 1 to the step count, and the current one is marked: at step
            // 3 its line reads "> 3 " followed by the cell name.
            for (int step = 1; step <= hunt.StepList.Count; step++)
            {
                ConfTreasureHuntCheckerboardInfo cell = hunt.GetCheckerboardInfoByStep(step);
                lines.Add((step == hunt.CurrentStep ? "> " : "  ") + step + " " + cell.Name);
            }
        }

        protected override void OnConfirmButtonClick()
        {
            if (IsInputIgnored())
            {
                return;
            }
            PlayerContext ctx = GameClient.instance.playerContext;
            BlockUIInput();
            // Asks for a move of one step.
            var netTask = new TreasureHuntStepMoveReqNetTask(1);
            netTask.onStop += task =>
            {
                UnblockUIInput();
                if (netTask.isSuccess)
                {
                    // Looks up the cell at the context's current step once the request succeeds;
                    // if no cell is found, the tip is empty.
                    ConfTreasureHuntCheckerboardInfo cell = ctx.treasureHuntContext.GetCheckerboardInfoByStep(ctx.treasureHuntContext.CurrentStep);
                    TipsBoxTask.Show(cell == null ? string.Empty : cell.Desc, 2);
                    UpdateDynamicDataToView();
                }
                else if (netTask.Msg != null && netTask.Msg.Result == -1)
                {
                    // Result -1 is answered with the no-food message, -2 with the activity-over
                    // one, and anything else with the general network failure text.
                    TipsBoxTask.Show(Text("TreasureHuntUI_NoFood", "No food left"), 2);
                }
                else if (netTask.Msg != null && netTask.Msg.Result == -2)
                {
                    TipsBoxTask.Show(Text("GameActivityUI_AcitivityIsOver", "The hunt is over"), 2);
                }
                else
                {
                    TipsBoxTask.Show(Text(netTask.isRelogin ? "NetTaskFailRelogin" : "NetTaskFail", string.Empty), 2);
                }
            };
            netTask.Start();
        }
    }
}
