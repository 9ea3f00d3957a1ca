/*
 * Feeds ActiveLevelsUITaskBase the data for one active instance, chosen by _activeInstanceId. The
 * level, box, need-level and description values are read through Loader from that instance's
 * config, while open state and box totals come from the stored ActiveInstanceInfoAck.
 * SetupForStart must run before any of these reads, because they dereference _msg.
 * StartWithFreshInfo first fetches the ack with ActiveInstanceReqNetTask and then starts this
 * screen. A tab click changes the id and redraws, a battle stops this screen before PveBattleTask
 * starts, and sweeps are built for the current id.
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
    /// The active instances: the money instance (1) and the exp instance (2) on two tabs, each with
    /// its levels, their boxes and the day's challenges.
    /// </summary>
    public class ChuangWangBaoZangUITask : ActiveLevelsUITaskBase
    {
        /// <summary>
        /// Null until SetupForStart; AllBoxIds and IsOpen read it directly.
        /// </summary>
        private ActiveInstanceInfoAck _msg;
        /// <summary>
        /// 1 selects the money tab and the money challenge count; any other value selects the event
        /// tab and the exp count.
        /// </summary>
        private int _activeInstanceId;

        public ChuangWangBaoZangUITask() : base(typeof(ChuangWangBaoZangUITask).Name)
        {
        }

        /// <summary>
        /// The instances' state and what the return button does; the open instance is shown first.
        /// </summary>
        public void SetupForStart(ActiveInstanceInfoAck msg, Action returnAction)
        {
            _msg = msg;
            _returnAction = returnAction;
            ProActiveInstanceInfo open = msg.InstanceInfo.Find(i => i.IsOpen);
            // The first open instance wins, then the first listed one, and 1 when the list is
            // empty. For example, [2 closed, 1 open] gives 1, [2 closed] gives 2, and [] gives 1.
            _activeInstanceId = open != null ? open.ActiveInstanceId : msg.InstanceInfo.Count > 0 ? msg.InstanceInfo[0].ActiveInstanceId : 1;
        }

        /// <summary>
        /// Asks for the active instances, then shows them with the given instance's tab (the open one
        /// for 0); their return goes to the events list.
        /// </summary>
        public static void StartWithFreshInfo(int activeInstanceId)
        {
            var netTask = new ActiveInstanceReqNetTask();
            // The reply is handled in onStop, so success and failure are both decided after the
            // request finishes.
            netTask.onStop += task =>
            {
                var returnTask = (ActiveInstanceReqNetTask)task;
                if (returnTask.isSuccess)
                {
                    UITaskManager.Instance.StartUITask<ChuangWangBaoZangUITask>(typeof(ChuangWangBaoZangUITask).Name, ui =>
                    {
                        ui.SetupForStart(returnTask.Msg, () => PVEEventUITask.ReturnBack(ui));
                        // This runs after SetupForStart in the same callback, so a non-zero
                        // argument replaces the pick: 2 shows the exp tab even when instance 1 is
                        // open.
                        ui._activeInstanceId = activeInstanceId != 0 ? activeInstanceId : ui._activeInstanceId;
                    });
                }
                else
                {
                    // On failure a tip is shown and the main scene is started instead of this
                    // screen.
                    ShowTip(returnTask.isRelogin ? "NetTaskFailRelogin" : "NetTaskFail");
                    UITaskManager.Instance.StartUITask<MainSceneUITask>(typeof(MainSceneUITask).Name);
                }
            };
            netTask.Start();
        }

        /// <summary>
        /// The config is looked up on every read, so after a tab click all the lists follow the new
        /// id without extra state.
        /// </summary>
        private ConfActiveInstanceInfo Conf
        {
            get { return Loader.GetActiveInstanceInfo(_activeInstanceId); }
        }

        protected override string LayerName { get { return "ChuangWangBaoZangUIPrefab"; } }
        protected override List<int> LevelIds { get { return Conf.LevelList; } }
        protected override List<int> NeedLevels { get { return Conf.NeedLevelList; } }
        protected override List<int> BoxIds { get { return Conf.BoxIdList; } }
        protected override string Desc { get { return Conf.Desc; } }

        protected override IEnumerable<int> AllBoxIds
        {
            get
            {
                var boxes = new List<int>();
                // Gathers the box ids of every instance in the reply, not only the shown one.
                _msg.InstanceInfo.ForEach(i => boxes.AddRange(Loader.GetActiveInstanceInfo(i.ActiveInstanceId).BoxIdList));
                return boxes;
            }
        }

        protected override bool IsOpen
        {
            get
            {
                ProActiveInstanceInfo info = _msg.InstanceInfo.Find(i => i.ActiveInstanceId == _activeInstanceId);
                // An id that is missing from the reply reads as closed.
                return info != null && info.IsOpen;
            }
        }

        protected override int ChallengeCountLeft
        {
            get
            {
                PlayerContext playerContext = GameClient.instance.playerContext;
                return _activeInstanceId == 1 ? playerContext.MoneyInstanceChallengeCount : playerContext.ExpInstanceChallengeCount;
            }
        }

        protected override void ShowTabs()
        {
            if (_activeInstanceId == 1)
            {
                _ctrl.SetPveMoneyTabSelected();
            }
            else
            {
                _ctrl.SetPveEventTabSelected();
            }
        }

        protected override void OnTabClick(bool money)
        {
            _activeInstanceId = money ? 1 : 2;
            // Only the id changes; the redraw picks up the new config through Conf.
            UpdateDynamicDataToView();
        }

        protected override void StartBattle(ConfPveLevelInfo level, int index)
        {
            // The id is copied into a local before Stop, and the battle setup lambda uses that
            // copy.
            int activeInstanceId = _activeInstanceId;
            Stop();
            UITaskManager.Instance.StartUITask<PveBattleTask>(typeof(PveBattleTask).Name, task => task.SetupForStartChuangWangBaoZang(activeInstanceId, level));
        }

        protected override NetworkTransactionTask CreateSweepTask(ConfPveLevelInfo level)
        {
            return new ActiveSweepReqNetTask(_activeInstanceId, level.LevelId);
        }
    }
}
