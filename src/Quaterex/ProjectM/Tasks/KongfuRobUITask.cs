/*
 * Runs the robbery screen. OnStart asks the server for the fragment list, and its reply refreshes
 * the safe-until time and the view. On load the controller's events are wired once and the rows
 * are drawn. Each draw rebuilds _pieces, which turns a clicked row back into a martial art and
 * piece index, while _opponents holds the last robber list, whose row index is sent with a fight.
 * Each request blocks input until its reply. A won fight request pauses this screen for
 * PvpBattleTask, and the return button pauses it and runs the return action or opens the main
 * scene.
 */
using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.CommonUtility;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Protocol;
using System;
using System.Collections.Generic;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// Robbing martial-art pieces: each missing piece of the player's martial arts can be looked
    /// for among robbers; a fight against one of them (decided by the server, played here) may win
    /// the piece. Shows until when the player is safe from robbers.
    /// </summary>
    public class KongfuRobUITask : UITaskBase
    {
        /// <summary>
        /// When set by SetupForStart it is shown in place of the player context's fragment list;
        /// left null, the context's list is used.
        /// </summary>
        private List<ClientKongfuFragmentInfo> _fragmentList;
        /// <summary>
        /// A tick count, compared against DateTime.Now.Ticks when the view is drawn.
        /// </summary>
        private long _avoidBattleEndTime;
        private Action _returnAction;
        /// <summary>
        /// One pair of martial-art id and 0-based piece index per drawn row, in row order, so a row
        /// index from the controller indexes this list directly.
        /// </summary>
        private readonly List<KeyValuePair<int, int>> _pieces = new List<KeyValuePair<int, int>>();
        /// <summary>
        /// Kept in the server's order; a fight sends a row's position in this list as the opponent
        /// index.
        /// </summary>
        private readonly List<ProKongfuRobPlayerInfo> _opponents = new List<ProKongfuRobPlayerInfo>();

        public KongfuRobUITask() : base(typeof(KongfuRobUITask).Name)
        {
        }

        public void SetupForStartWithNewReturnAction(List<ClientKongfuFragmentInfo> fragmentList, long avoidBattleEndTime, Action returnAction)
        {
            _fragmentList = fragmentList;
            _avoidBattleEndTime = avoidBattleEndTime;
            _returnAction = returnAction;
        }

        private KongfuRobUIController _ctrl
        {
            get { return _uiCtrl as KongfuRobUIController; }
        }

        /// <summary>The pieces are asked for as the screen opens.</summary>
        protected override bool OnStart()
        {
            // Sent before base.OnStart, so its reply may come before the layer is loaded.
            var netTask = new KongfuFragmentListReqNetTask();
            netTask.onStop += task =>
            {
                // Taken from the player context whether or not the request succeeded.
                _avoidBattleEndTime = GameClient.instance.playerContext.avoidBattleEndTime;
                // Drawn here only when the controller exists and the task is still running;
                // otherwise OnLoadResComplete draws later.
                if (_uiCtrl != null && state == TaskState.Running)
                {
                    UpdateDynamicDataToView();
                }
            };
            netTask.Start();
            return base.OnStart();
        }

        protected override void StartLoadLayerRes(ScreenLayerDelegate OnLayerLoadFinished)
        {
            _uiLayer = SceneManager.instance.FindOrCreateLayer("KongfuRobUIPrefab", ScreenLayerType.UI, ResourcePathHelper.GetResPath("KongfuRobUIPrefab"));
            _uiLayer.events += OnLayerLoadFinished;
        }

        protected override void OnLoadResComplete()
        {
            SceneManager.instance.PushStack(_uiLayer);
            // The events are wired only on the first load, so a later load does not add the
            // handlers twice.
            if (_uiCtrl == null)
            {
                _uiCtrl = _uiLayer.GetComponentsInChildren<KongfuRobUIController>(true)[0];
                _ctrl.EventOnFragmentRobClick += OnFragmentRobClick;
                _ctrl.EventOnOpponentFightClick += OnOpponentFightClick;
                _ctrl.EventOnRefreshButtonClick += OnRefreshButtonClick;
                _ctrl.EventOnReturnButtonClick += OnReturnButtonClick;
                _ctrl.EventOnMainUIButtonClick += OnUIMainUIButtonClick;
            }
            UpdateDynamicDataToView();
            UnblockUIInput();
        }

        protected override void UpdateDynamicDataToViewImpl(string param = "")
        {
            var texts = new List<string>();
            var actions = new List<string>();
            _pieces.Clear();
            // A null fragment list falls back to the player context's list.
            foreach (ClientKongfuFragmentInfo kongfu in _fragmentList ?? GameClient.instance.playerContext.clientKongfuFragmentList)
            {
                // For example, CombineCount 3 with a held entry at index 0 of Num 2 gives "piece
                // 1: x2", "piece 2: missing" and "piece 3: missing", and only the two missing rows
                // get a Rob action.
                for (int i = 0; i < kongfu.CombineCount; i++)
                {
                    // An entry whose Num is 0 counts as missing.
                    KongfuFragment held = kongfu.Fragment.Find(f => f.Index == i && f.Num > 0);
                    _pieces.Add(new KeyValuePair<int, int>(kongfu.KongfuId, i));
                    texts.Add(held != null ? Text("KongfuRob_PieceHeld", "{0} piece {1}: x{2}", kongfu.ConfKongfuInfo.Name, i + 1, held.Num)
                        : Text("KongfuRob_PieceMissing", "{0} piece {1}: missing", kongfu.ConfKongfuInfo.Name, i + 1));
                    // Held pieces get a null action; texts, actions and _pieces stay the same
                    // length.
                    actions.Add(held != null ? null : Text("KongfuRob_Rob", "Rob"));
                }
            }
            // If the safe-until tick is not later than now, an empty string is passed.
            _ctrl.SetFragments(_avoidBattleEndTime > DateTime.Now.Ticks ? Text("KongfuRob_AvoidBattle", "Safe until {0:HH:mm}", new DateTime(_avoidBattleEndTime)) : string.Empty, texts, actions);
            _ctrl.SetOpponents(_opponents.ConvertAll(o => Text("KongfuRob_Opponent", "{0} Lv.{1}", o.Name, o.Level)), _opponents.ConvertAll(o => Text("KongfuRob_Fight", "Fight")));
        }

        private void ShowNetFail(NetworkTransactionTask task)
        {
            // isRelogin chooses the text key; both keys fall back to "NetTaskFail".
            TipsBoxTask.Show(Text(task.isRelogin ? "NetTaskFailRelogin" : "NetTaskFail", "NetTaskFail"), 2);
        }

        /// <summary>Looks for robbers holding the missing piece.</summary>
        private void OnFragmentRobClick(int index)
        {
            if (IsInputIgnored())
            {
                return;
            }
            PMCommonUtility.PlaySoundWithID("CommonButton");
            // Because _pieces holds held rows too, the clicked index lines up with the texts
            // drawn.
            ShowOpponents(new KongfuRobPlayerListReqNetTask(_pieces[index].Key, _pieces[index].Value));
        }

        private void OnRefreshButtonClick()
        {
            if (!IsInputIgnored())
            {
                PMCommonUtility.PlaySoundWithID("CommonButton");
                // The request without a martial art and piece is the refresh form.
                ShowOpponents(new KongfuRobPlayerListReqNetTask());
            }
        }

        private void ShowOpponents(KongfuRobPlayerListReqNetTask netTask)
        {
            // Input stays blocked until the reply, so a second request cannot start meanwhile.
            BlockUIInput();
            netTask.onStop += task =>
            {
                UnblockUIInput();
                if (netTask.isSuccess)
                {
                    // The list is replaced only on success; on failure the old opponents stay
                    // shown.
                    _opponents.Clear();
                    _opponents.AddRange(netTask.Ack.PlayerList);
                    UpdateDynamicDataToView();
                }
                else
                {
                    ShowNetFail(netTask);
                }
            };
            netTask.Start();
        }

        /// <summary>The server decides the fight; this screen waits while it is played.</summary>
        private void OnOpponentFightClick(int index)
        {
            if (IsInputIgnored())
            {
                return;
            }
            PMCommonUtility.PlaySoundWithID("FunctionButton");
            // The name is taken before the request because the reply handler clears _opponents.
            string enemyName = _opponents[index].Name;
            BlockUIInput();
            // The opponent's row position is sent, cast to uint.
            var netTask = new KongfuRobPVPFightReqNetTask((uint)index);
            netTask.onStop += task =>
            {
                UnblockUIInput();
                if (!netTask.isSuccess)
                {
                    ShowNetFail(netTask);
                    return;
                }
                // Cleared so that coming back to this screen does not show the old robbers.
                _opponents.Clear();
                // This screen is paused before the battle task starts; the battle gets both names,
                // the rob fight type and this task's type.
                Pause();
                UITaskManager.Instance.StartUITask<PvpBattleTask>(typeof(PvpBattleTask).Name, battle => battle.SetupForStart(netTask.Ack.FightInfo, netTask.Ack.DropInfo,
                    GameClient.instance.playerContext.bjName, enemyName, (int)PVPFightType.PFT_KongfuRob, typeof(KongfuRobUITask)));
            };
            netTask.Start();
        }

        private void OnReturnButtonClick()
        {
            if (IsInputIgnored())
            {
                return;
            }
            PMCommonUtility.PlaySoundWithID("CancelButton");
            // Cleared on leaving, as after a fight.
            _opponents.Clear();
            Pause();
            // With no return action set, the main scene is opened instead.
            if (_returnAction != null)
            {
                _returnAction();
            }
            else
            {
                UITaskManager.Instance.StartUITask<MainSceneUITask>(typeof(MainSceneUITask).Name);
            }
        }
    }
}
