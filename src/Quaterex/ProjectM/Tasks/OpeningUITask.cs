using System.Collections.Generic;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// The opening a new player sees once after the first login; closing it enters the main scene.
    /// </summary>
    public class OpeningUITask : CommonScreenUITask
    {
        public OpeningUITask() : base(typeof(OpeningUITask).Name)
        {
            _returnAction = () =>
            {
                Stop();
                UITaskManager.Instance.StartUITask<MainSceneUITask>(typeof(MainSceneUITask).Name, mainTask => mainTask.SetupForStart(true));
            };
        }

        protected override void CollectLines(List<string> lines)
        {
            lines.Add(Text("OpeningUI_Text", "..."));
        }
    }
}
