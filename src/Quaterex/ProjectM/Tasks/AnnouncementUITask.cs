using Quaterex.ProjectM.Core;
using System;
using System.Collections.Generic;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// Shows the announcements the server sent at login; closing runs the caller's action.
    /// </summary>
    public class AnnouncementUITask : CommonScreenUITask
    {
        public AnnouncementUITask() : base(typeof(AnnouncementUITask).Name)
        {
        }

        public void SetupForStart(Action onClose)
        {
            _returnAction = onClose;
        }

        protected override void CollectLines(List<string> lines)
        {
            lines.AddRange(GameClient.instance.playerContext.proLoginAnnouncementInfo);
        }
    }
}
