/*
 * Fills in the activity details for a levels screen run by ActiveLevelsUITaskBase: the layer,
 * levels, boxes, challenges left, description, open window, battle start, sweep and refresh. The
 * instance id is 1 for the default activity and 2 otherwise, and every config lookup goes through
 * it. StartWithFreshInfo fetches the activities and opens the screen on the default one, falling
 * back to the dynamic one. A failed fetch shows a tip and opens the main scene instead.
 */
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Protocol;
using System;
using System.Collections.Generic;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// A JuXianZhuang activity (the daily one, instance 1, or the timed one, instance 2): its levels
    /// and boxes while the activity runs, the challenges left and their refresh.
    /// </summary>
    public class JuXianZhuangWeiRenUITask : ActiveLevelsUITaskBase
    {
        private ProJuxianzhuangActiveInfo _activeInfo;
        private bool _isDefaultActive;

        public JuXianZhuangWeiRenUITask() : base(typeof(JuXianZhuangWeiRenUITask).Name)
        {
        }

        /// <summary>
        /// The activity shown; with no return action the return button goes back to the events list.
        /// </summary>
        public void SetupForStart(ProJuxianzhuangActiveInfo activeInfo, bool isDefaultActive, Action returnAction = null)
        {
            _activeInfo = activeInfo;
            _isDefaultActive = isDefaultActive;
            // The caller's action is wrapped so this task pauses before it runs. A null action
            // stays null instead of being wrapped.
            _returnAction = returnAction == null ? (Action)null : () => { Pause(); returnAction(); };
        }

        /// <summary>
        /// Asks for the activities, then shows the daily one (the timed one when there is none).
        /// </summary>
        public static void StartWithFreshInfo()
        {
            var netTask = new JuxianzhuangActiveInfoReqNetTask();
            netTask.onStop += task =>
            {
                var returnTask = (JuxianzhuangActiveInfoReqNetTask)task;
                if (returnTask.isSuccess)
                {
                    // DefaultActive ?? DynamicActive chooses the activity, and the bool records
                    // which one was chosen so InstanceId picks config 1 or 2. If both are null,
                    // the screen opens with no activity and IsOpen is false.
                    UITaskManager.Instance.StartUITask<JuXianZhuangWeiRenUITask>(typeof(JuXianZhuangWeiRenUITask).Name,
                        ui => ui.SetupForStart(returnTask.Msg.DefaultActive ?? returnTask.Msg.DynamicActive, returnTask.Msg.DefaultActive != null));
                }
                else
                {
                    // isRelogin chooses the relogin tip over the plain failure tip.
                    ShowTip(returnTask.isRelogin ? "NetTaskFailRelogin" : "NetTaskFail");
                    UITaskManager.Instance.StartUITask<MainSceneUITask>(typeof(MainSceneUITask).Name);
                }
            };
            netTask.Start();
        }

        private int InstanceId
        {
            get { return _isDefaultActive ? 1 : 2; }
        }

        private ConfJuxianzhuangInstanceInfo Conf
        {
            // Looked up again on each access, so every property follows the current InstanceId.
            get { return Loader.GetJuxianzhuangInstanceInfo(InstanceId); }
        }

        protected override string LayerName { get { return "JuXianZhuangWeiRenUIPrefab"; } }
        protected override List<int> LevelIds { get { return Conf.LevelList; } }
        protected override List<int> NeedLevels { get { return Conf.NeedLevelList; } }
        protected override List<int> BoxIds { get { return Conf.BoxIdList; } }
        protected override IEnumerable<int> AllBoxIds { get { return Conf.BoxIdList; } }
        protected override int ChallengeCountLeft { get { return GameClient.instance.playerContext.JuXianZhuangRemainChallengeCount; } }

        protected override string Desc
        {
            get
            {
                // With no activity, only the config text is shown. Otherwise a second line adds
                // the dates, reading ActiveStartTime and ActiveEndTime as DateTime ticks; the
                // fallback format prints each as yyyy-MM-dd.
                return _activeInfo == null ? Conf.Desc
                    : Conf.Desc + "\n" + string.Format(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("JuXianZhuang_Time", "{0:yyyy-MM-dd} - {1:yyyy-MM-dd}").Value, new DateTime(_activeInfo.ActiveStartTime), new DateTime(_activeInfo.ActiveEndTime));
            }
        }

        protected override bool IsOpen
        {
            get
            {
                DateTime now = GameClient.instance.playerContext.CurrentServerTime;
                // Open only when there is an activity and the server time lies between start and
                // end, with both ends included.
                return _activeInfo != null && now >= new DateTime(_activeInfo.ActiveStartTime) && now <= new DateTime(_activeInfo.ActiveEndTime);
            }
        }

        protected override void ShowTabs()
        {
            _ctrl.SetPveEventTabSelected();
        }

        protected override void StartBattle(ConfPveLevelInfo level, int index)
        {
            // Copied into locals before Stop() so the setup lambda carries the values, not this
            // task.
            int instanceId = InstanceId;
            bool isDefault = _isDefaultActive;
            // index picks the entry at the same position in MonsterLevelList; for example, index 2
            // uses the third entry.
            var levelInfo = new ProJuxianzhuangLevelInfo { LevelId = level.LevelId, MonsterLevel = Conf.MonsterLevelList[index] };
            Stop();
            UITaskManager.Instance.StartUITask<PveBattleTask>(typeof(PveBattleTask).Name, task => task.SetupForStartJuXianZhuang(instanceId, levelInfo, isDefault));
        }

        protected override NetworkTransactionTask CreateSweepTask(ConfPveLevelInfo level)
        {
            return new JuxianzhuangSweepReqNetTask(InstanceId, level.LevelId, _isDefaultActive);
        }

        protected override bool HasRefresh
        {
            get { return true; }
        }

        /// <summary>
        /// Refills the day's challenges while the VIP level's refreshes last.
        /// </summary>
        protected override void OnRefreshButtonClick()
        {
            // A refresh count of zero or less shows a tip and sends no request.
            if (GameClient.instance.playerContext.JuXianZhuangRemainRefreshCount <= 0)
            {
                ShowTip("JuXianZhuang_RefreshCountMax");
                return;
            }
            // Stays blocked until the net task stops.
            BlockUIInput();
            var netTask = new JuxianzhuangChallengeNumRefreshReqNetTask(_isDefaultActive);
            netTask.onStop += task =>
            {
                UnblockUIInput();
                if (!netTask.isSuccess)
                {
                    ShowTip(netTask.isRelogin ? "NetTaskFailRelogin" : "NetTaskFail");
                }
                // The view refreshes after success and failure alike, so the counts shown follow
                // the context.
                UpdateDynamicDataToView();
            };
            netTask.Start();
        }
    }
}
