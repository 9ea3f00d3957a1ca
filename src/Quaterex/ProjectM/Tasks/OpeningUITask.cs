using System.Collections.Generic;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// The opening a new player sees once after the first login; closing it plays the opening fight
    /// (DemoPvpBattleTask), which enters the main scene as it ends.
    /// </summary>
    public class OpeningUITask : CommonScreenUITask
    {
        public OpeningUITask() : base(typeof(OpeningUITask).Name)
        {
            _returnAction = () =>
            {
                Stop();
                UITaskManager.Instance.StartUITask<DemoPvpBattleTask>(typeof(DemoPvpBattleTask).Name, demoTask => demoTask.SetupForStart());
            };
        }

        protected override void CollectLines(List<string> lines)
        {
            lines.Add(Text("OpeningUI_Text", "..."));
        }
    }
}
