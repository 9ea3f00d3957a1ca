/*
 * Picks and shows user guide steps. Trigger strings made by the Create helpers go into a static
 * list. QueryUserGuide takes the step after the later of the player context's current step and the
 * last one closed here, and returns it only at its location with its condition met.
 * LaunchUserGuide starts the single guide screen with its guide and callbacks.
 */
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using System;
using System.Collections.Generic;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// The user guide. Guides run in id order: the next one shows at its screen (Location) once its
    /// trigger condition, if any, has been met. The screen shows the guide's text; closing it tells
    /// the server the step is done and runs the callers' end actions.
    /// </summary>
    public class UserGuideUITask : CommonScreenUITask
    {
        public const string TaskName = "UserGuideUITask";

        /// <summary>
        /// Static, so conditions and the last closed step outlive each guide screen until
        /// ClearUserGuideCommonData. A condition added twice is kept twice and still matches.
        /// </summary>
        private static List<string> _triggeredConditions = new List<string>();
        private static int _finishedStep;

        private ConfUserGuideData _guide;
        private LogicDataHelper.UserGuideUIFinishCallback _onFinish;
        private Action _onGuideEnd;

        public UserGuideUITask() : base(TaskName)
        {
        }

        public static string CreateTriggerCondByPlayerLevel(int level)
        {
            // Level 10 gives "PlayerLevel:10"; a guide's TriggerCondition must equal such a string
            // exactly, and an empty condition needs no trigger.
            return "PlayerLevel:" + level;
        }

        public static string CreateTriggerCondByPveLevel(int instanceId, int levelIndex)
        {
            return "PveLevel:" + instanceId + ":" + levelIndex;
        }

        public static string CreateTriggerCondByChangeNameFinished()
        {
            return "ChangeNameFinished";
        }

        public static void TriggerUserGuide(string condition)
        {
            _triggeredConditions.Add(condition);
        }

        public static void ClearUserGuideCommonData()
        {
            _triggeredConditions.Clear();
            _finishedStep = 0;
        }

        public static string GetLocationByUITaskName(string taskName)
        {
            return taskName;
        }

        public static ConfUserGuideData QueryUserGuide(string location)
        {
            // With the context at step 4 and step 5 just closed here, the guide with id 6 is
            // looked up.
            int step = Math.Max(GameClient.instance.playerContext.UserGuideCurrStep, _finishedStep);
            ConfUserGuideData guide = LogicDataHelper.ConfigDataLoader.GetUserGuideById(step + 1);
            if (guide == null || guide.Location != location)
            {
                return null;
            }
            return string.IsNullOrEmpty(guide.TriggerCondition) || _triggeredConditions.Contains(guide.TriggerCondition) ? guide : null;
        }

        public static void LaunchUserGuide(ConfUserGuideData guide, LogicDataHelper.UserGuideUIFinishCallback onFinish, Action onGuideStart, Action onGuideEnd)
        {
            UITaskManager.Instance.StartUITask<UserGuideUITask>(TaskName, task =>
            {
                task._guide = guide;
                task._onFinish = onFinish;
                task._onGuideEnd = onGuideEnd;
            });
            if (onGuideStart != null)
            {
                // Runs after the guide screen has been started or reused and set up.
                onGuideStart();
            }
        }

        protected override void CollectLines(List<string> lines)
        {
            lines.Add(Text("UserGuide_" + _guide.PrimaryKey, ""));
        }

        protected override void OnCloseButtonClick()
        {
            if (IsInputIgnored())
            {
                return;
            }
            // The box leaves the stack first, then the step is recorded locally, so a query made
            // by the end actions already sees it. The request is sent after that, and only then do
            // onGuideEnd and onFinish run.
            Pause();
            _finishedStep = _guide.PrimaryKey;
            GameClient.instance.playerContext.OnUserGuideReq(_guide.PrimaryKey);
            if (_onGuideEnd != null)
            {
                _onGuideEnd();
            }
            if (_onFinish != null)
            {
                _onFinish();
            }
        }
    }
}
