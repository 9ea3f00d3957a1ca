/*
 * Shows the PVP records for one mode and replays a chosen one. SetupForStart must come first: it
 * stores the record list ack that the view reads and the mode string that picks the screen to
 * return to. A record click blocks input, remembers the record and asks the server for its replay.
 * The ack unblocks input; on success it pauses both the source screen and this list and starts a
 * PvpBattleTask given this task's type, so the battle resumes this list when its result closes.
 */
using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Protocol;
using System.Collections.Generic;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// Lists the recorded PVP fights: how long ago, against whom, who won and the rank it moved. A
    /// record's click replays it in a PvpBattleTask that comes back here; close goes back to the
    /// screen of the mode ("ArenaPvp": the arena, "DaoChangPvp": DaoChang).
    /// </summary>
    public class PvpArenaRelplayListUITask : UITaskBase
    {
        private PVPRecordListAck _recordList;
        private string _mode;
        /// <summary>
        /// Kept between the replay request and its ack, only to give the battle the opponent's
        /// name.
        /// </summary>
        private ClientPVPRecordInfo _replayed;

        public PvpArenaRelplayListUITask() : base(typeof(PvpArenaRelplayListUITask).Name)
        {
        }

        public void SetupForStart(PVPRecordListAck recordList, string mode)
        {
            _recordList = recordList;
            _mode = mode;
        }

        private PvpArenaRelplayListUIController _listCtrl
        {
            get { return _uiCtrl as PvpArenaRelplayListUIController; }
        }

        private string SourceTaskName
        {
            // Any mode other than "DaoChangPvp", a null one included, maps to the arena screen.
            get { return _mode == "DaoChangPvp" ? typeof(DaoChangUITask).Name : typeof(PvpArenaUITask).Name; }
        }

        protected override bool OnStart()
        {
            // Subscribed only while the task runs; OnStop removes the same handler, so a stopped
            // list hears no replay acks.
            GameClient.instance.playerContext.EventOnPVPRecordReplayAck += OnPVPRecordReplayAck;
            return base.OnStart();
        }

        protected override void OnStop()
        {
            GameClient.instance.playerContext.EventOnPVPRecordReplayAck -= OnPVPRecordReplayAck;
            base.OnStop();
        }

        protected override void StartLoadLayerRes(ScreenLayerDelegate OnLayerLoadFinished)
        {
            _uiLayer = SceneManager.instance.FindOrCreateLayer("PvpArenaRelplayListUI", ScreenLayerType.UI, ResourcePathHelper.GetResPath("PvpArenaRelplayListUI"));
            _uiLayer.events += OnLayerLoadFinished;
        }

        protected override void OnLoadResComplete()
        {
            SceneManager.instance.PushStack(_uiLayer);
            if (_uiCtrl == null)
            {
                _uiCtrl = _uiLayer.GetComponentsInChildren<PvpArenaRelplayListUIController>(true)[0];
                _listCtrl.EventOnCloseButtonClick += OnCloseButtonClick;
                _listCtrl.EventOnRecordItemClick += OnRecordItemClick;
            }
            UpdateDynamicDataToView(_storedUpdateViewParam);
            UnblockUIInput();
        }

        protected override void UpdateDynamicDataToViewImpl(string param = "")
        {
            string win = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("PvpRelplay_Win", "Won").Value;
            string lose = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("PvpRelplay_Lose", "Lost").Value;
            // The rank change uses a three-section number format: a gain of 5 prints +5, a loss of
            // 3 prints -3, and no change prints 0.
            string format = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("PvpRelplay_Record", "{0}  vs {1} Lv.{2}  {3}  rank {4:+0;-0;0}").Value;
            // Each protocol record is wrapped in a ClientPVPRecordInfo. The controller gets a
            // formatter that builds each line from the fight time, the enemy's name and level, the
            // won or lost text and the rank change.
            _listCtrl.UpdateRecordList(_recordList.RecordList.ConvertAll(r => new ClientPVPRecordInfo(r)), record => string.Format(format,
                record.GetPVPRecordFightTime(), record.GetPVPRecordEnemyName(), record.GetPVPRecordEnemyLevel(),
                record.GetPVPRecordFightResult() ? win : lose, record.GetPVPRecordRankChange()));
        }

        private void OnCloseButtonClick()
        {
            if (IsInputIgnored())
            {
                return;
            }
            Pause();
            // The source screen is found by name; if it is not there, only this list is paused and
            // nothing is resumed.
            Task source = UITaskManager.Instance.GetUITask(SourceTaskName);
            if (source != null)
            {
                source.Resume();
            }
        }

        private void OnRecordItemClick(ClientPVPRecordInfo record)
        {
            if (IsInputIgnored())
            {
                return;
            }
            BlockUIInput();
            _replayed = record;
            GameClient.instance.playerContext.OnPVPRecordReplayReq(record.GetPVPRecordInstanceId());
        }

        /// <summary>
        /// The replay shows no drops; the screen under this one waits paused until the list closes.
        /// </summary>
        private void OnPVPRecordReplayAck(PVPRecordReplayAck ack)
        {
            // Input is unblocked before the result is checked, so a failed replay leaves the list
            // usable.
            UnblockUIInput();
            if (ack.Result != 0 || ack.FightInfo == null)
            {
                TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail", "NetTaskFail").Value);
                return;
            }
            UITaskManager.Instance.PauseUITask(SourceTaskName);
            Pause();
            UITaskManager.Instance.StartUITask<PvpBattleTask>(typeof(PvpBattleTask).Name, battleTask =>
            {
                // A replay passes no drop info and fight type 0, and hands over this list's type
                // as the screen to resume.
                battleTask.SetupForStart(ack.FightInfo, null, GameClient.instance.playerContext.bjName, _replayed.GetPVPRecordEnemyName(), 0, GetType());
            });
        }
    }
}
