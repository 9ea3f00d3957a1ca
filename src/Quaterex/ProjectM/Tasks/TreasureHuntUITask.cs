using System.Collections.Generic;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// The treasure hunt; closing goes back to the activity screen it was started from, else to the
    /// main scene.
    /// </summary>
    public class TreasureHuntUITask : CommonScreenUITask
    {
        public TreasureHuntUITask() : base(typeof(TreasureHuntUITask).Name)
        {
        }

        public void SetupForStart(bool isActive, string srcTaskName)
        {
            if (srcTaskName == typeof(GameActivityUITask).Name)
            {
                _returnAction = () => UITaskManager.Instance.StartUITask<GameActivityUITask>(srcTaskName);
            }
            else
            {
                _returnAction = () => UITaskManager.Instance.StartUITask<MainSceneUITask>(typeof(MainSceneUITask).Name);
            }
        }

        protected override void CollectLines(List<string> lines)
        {
            lines.Add(Text("TreasureHuntUI_Title", "Treasure hunt"));
        }
    }
}
