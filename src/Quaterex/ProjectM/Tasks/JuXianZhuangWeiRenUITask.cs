using Quaterex.ProjectM.Protocol;
using System;
using System.Collections.Generic;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// Shows a JuXianZhuang activity: its time and the challenges left.
    /// </summary>
    public class JuXianZhuangWeiRenUITask : CommonScreenUITask
    {
        private ProJuxianzhuangActiveInfo _activeInfo;
        private bool _isDefaultActive;

        public JuXianZhuangWeiRenUITask() : base(typeof(JuXianZhuangWeiRenUITask).Name)
        {
        }

        public void SetupForStart(ProJuxianzhuangActiveInfo activeInfo, bool isDefaultActive, Action returnAction = null)
        {
            _activeInfo = activeInfo;
            _isDefaultActive = isDefaultActive;
            _returnAction = returnAction;
        }

        public static void StartWithFreshInfo()
        {
        }

        protected override void CollectLines(List<string> lines)
        {
            if (_activeInfo == null)
            {
                return;
            }
            lines.Add(_isDefaultActive ? Text("JuXianZhuang_Default", "Daily") : Text("JuXianZhuang_Dynamic", "Event"));
            lines.Add(Text("JuXianZhuang_Time", "{0:yyyy-MM-dd HH:mm} - {1:yyyy-MM-dd HH:mm}", new DateTime(_activeInfo.ActiveStartTime), new DateTime(_activeInfo.ActiveEndTime)));
            lines.Add(Text("JuXianZhuang_ChallengeNumLeft", "Challenges left {0}", _activeInfo.ChallengeNumLeft));
        }
    }
}
