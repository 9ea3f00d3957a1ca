/*
 * Drives a three-page express screen whose page is picked by _mode: the slot page, the task list
 * for one free slot, and hero selection for one task. A free-slot click asks the server for tasks
 * and opens the list. A task click records the task and opens selection, where card clicks toggle
 * heroes. Start sends slot, task and heroes and returns to the slot page. _slotIndex, _taskId and
 * _selectedCards carry the choice across pages, and every server call goes through Send, which
 * keeps input blocked until the request stops.
 */
using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.CommonUtility;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Protocol;
using System;
using System.Collections.Generic;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// The express: its task slots (mode ExpressageStart), the tasks offered to a free slot
    /// (ExpressageTaskList) and the heroes sent on the chosen task (ExpressageCardSelect). A task
    /// runs for its time; then its reward is collected and the heroes come back.
    /// </summary>
    public class SFExpressageUITask : UITaskBase
    {
        public const string ModeStart = "ExpressageStart";
        public const string ModeTaskList = "ExpressageTaskList";
        public const string ModeCardSelect = "ExpressageCardSelect";

        /// <summary>
        /// Starts on the slot page unless SetupForStart names another mode; OnReturnButtonClick
        /// sets it back so the next opening also starts on the slots.
        /// </summary>
        private string _mode = ModeStart;
        private Action _returnAction;
        /// <summary>
        /// Set only when a free slot is clicked and read by OnStartButtonClick, so the start
        /// request targets the slot whose task list was opened.
        /// </summary>
        private int _slotIndex;
        private int _taskId;
        /// <summary>
        /// Card instance ids chosen on the selection page; kept across redraws and cleared each
        /// time a task is picked.
        /// </summary>
        private readonly List<ulong> _selectedCards = new List<ulong>();

        public SFExpressageUITask() : base(typeof(SFExpressageUITask).Name)
        {
        }

        /// <summary>The page to open (one of the modes) and what the return button does.</summary>
        public void SetupForStart(string mode, Action returnAction)
        {
            _mode = mode;
            _returnAction = returnAction;
        }

        private SFExpressageUIController _ctrl
        {
            get { return _uiCtrl as SFExpressageUIController; }
        }

        private static PlayerContext Player
        {
            get { return GameClient.instance.playerContext; }
        }

        protected override void StartLoadLayerRes(ScreenLayerDelegate OnLayerLoadFinished)
        {
            _uiLayer = SceneManager.instance.FindOrCreateLayer("SFExpressageUIPrefab", ScreenLayerType.UI, ResourcePathHelper.GetResPath("SFExpressageUIPrefab"));
            _uiLayer.events += OnLayerLoadFinished;
        }

        protected override void OnLoadResComplete()
        {
            SceneManager.instance.PushStack(_uiLayer);
            if (_uiCtrl == null)
            {
                // The null check means the handlers are attached only on the first load; when the
                // layer loads again, the kept controller is reused without adding each handler a
                // second time.
                _uiCtrl = _uiLayer.GetComponentsInChildren<SFExpressageUIController>(true)[0];
                _ctrl.EventOnSlotClick += OnSlotClick;
                _ctrl.EventOnTaskClick += OnTaskClick;
                _ctrl.EventOnCardClick += OnCardClick;
                _ctrl.EventOnRefreshButtonClick += OnRefreshButtonClick;
                _ctrl.EventOnStartButtonClick += OnStartButtonClick;
                _ctrl.EventOnBackButtonClick += OnBackButtonClick;
                _ctrl.EventOnReturnButtonClick += OnReturnButtonClick;
                _ctrl.EventOnMainUIButtonClick += OnUIMainUIButtonClick;
            }
            // The view is drawn before input is unblocked, so no click lands on a page that has
            // not been drawn yet.
            UpdateDynamicDataToView();
            UnblockUIInput();
        }

        /// <summary>
        /// The draw code treats a null result as a free slot; on the selection page a null result
        /// sends the draw to the slot page instead.
        /// </summary>
        private static ConfSFExpressTaskInfo Task(int taskId)
        {
            return ((ConfigDataLoader.ClientConfigDataLoader)LogicDataHelper.ConfigDataLoader).GetSFExpressTaskInfo(taskId);
        }

        /// <summary>The heroes free to go: not on a task already.</summary>
        private static List<ClientCardInfo> FreeCards
        {
            // Rebuilt from the player's cards on every read; OnCardClick indexes this list, so its
            // order must match the rows drawn by SetCards.
            get { return Player.clientCardInfoList.FindAll(c => !c.IsInSFExpress); }
        }

        protected override void UpdateDynamicDataToViewImpl(string param = "")
        {
            // When the chosen task has no config, neither of the first branches matches and the
            // slot page is drawn, even though _mode stays on card selection.
            if (_mode == ModeCardSelect && Task(_taskId) != null)
            {
                ConfSFExpressTaskInfo task = Task(_taskId);
                List<ClientCardInfo> cards = FreeCards;
                // Only selected ids still among the free cards count toward the prediction passed
                // to SetCards.
                List<ClientCardInfo> chosen = cards.FindAll(c => _selectedCards.Contains(c.CardInstanceId));
                _ctrl.ShowPage(2);
                // Each row reads hero name, level and the express point of its sub-star config;
                // the flag list runs parallel to it, one entry per free card.
                _ctrl.SetCards(task.Name + "\n" + task.Desc,
                    cards.ConvertAll(c => HeroText(c) + " " + LogicDataHelper.ConfigDataLoader.GetCardSubStartInfo(c.SubStar).SFExpressPoint),
                    cards.ConvertAll(c => _selectedCards.Contains(c.CardInstanceId)), Player.SFCalcTaskPredictive(chosen, task));
            }
            else if (_mode == ModeTaskList)
            {
                _ctrl.ShowPage(1);
                // Each offered task id becomes one line with its name and duration in seconds; the
                // second text tells whether the next refresh is free or paid in gold.
                _ctrl.SetTasks(Player.SFExpressCtx.TaskList.ConvertAll(id => Text("SFExpress_Task", "{0} ({1}s)", Task(id).Name, Task(id).Duration)),
                    Player.SFExpressCtx.FreeReffreshNumLeft > 0 ? Text("SFExpress_FreeRefresh", "Free refreshes: {0}", Player.SFExpressCtx.FreeReffreshNumLeft)
                        : Text("SFExpress_GoldRefresh", "No free refresh left today: a refresh costs gold"));
            }
            else
            {
                _ctrl.ShowPage(0);
                var texts = new List<string>();
                var actions = new List<string>();
                foreach (ProSFExpressTaskSlotInfo slot in Player.SFExpressCtx.SFExpressTaskSlotInfoList)
                {
                    ConfSFExpressTaskInfo task = Task(slot.TaskId);
                    // A slot is done when the server marks it complete, or when it is sealing and
                    // the server time has reached CompleteTime; both sides are DateTime ticks.
                    bool done = slot.State == SFExpressTaskSlotState.sfexpressSlotComplete || slot.State == SFExpressTaskSlotState.sfexpressSlotSealing && Player.CurrentServerTime.Ticks >= slot.CompleteTime;
                    // Checked in order: state 0 is locked, then no task config is free, then done,
                    // else running, with CompleteTime turned into a DateTime to show the return
                    // time.
                    texts.Add(slot.State == 0 ? Text("SFExpress_SlotLocked", "Slot {0}: locked", slot.Index + 1)
                        : task == null ? Text("SFExpress_SlotFree", "Slot {0}: free", slot.Index + 1)
                        : done ? Text("SFExpress_SlotDone", "Slot {0}: {1} done, {2} stars", slot.Index + 1, task.Name, slot.CompleteStar)
                        : Text("SFExpress_SlotRunning", "Slot {0}: {1}, back at {2:HH:mm:ss}", slot.Index + 1, task.Name, new DateTime(slot.CompleteTime)));
                    // Built with the same checks in the same order as texts, so both lists hold
                    // one entry per slot.
                    actions.Add(slot.State == 0 ? Text("SFExpress_Locked", "Locked") : task == null ? Text("SFExpress_Send", "Send")
                        : done ? Text("SFExpress_Collect", "Collect") : Text("SFExpress_Wait", "Wait"));
                }
                _ctrl.SetSlots(texts, actions);
            }
        }

        private static string HeroText(ClientCardInfo card)
        {
            return card.ConfCardInfo.CharacterName + " Lv." + card.Level;
        }

        private void ShowPage(string mode)
        {
            _mode = mode;
            UpdateDynamicDataToView();
        }

        /// <summary>Runs a request with input blocked; on success the action, on failure the tip.</summary>
        private void Send(NetworkTransactionTask netTask, Action onSuccess, string failTip)
        {
            BlockUIInput();
            // Input is unblocked before onSuccess runs, so a success action that redraws or opens
            // a page leaves the screen usable.
            netTask.onStop += task =>
            {
                UnblockUIInput();
                if (netTask.isSuccess)
                {
                    onSuccess();
                }
                else
                {
                    // A relogin failure shows the NetTaskFailRelogin text; any other failure shows
                    // the failTip text, with the key itself as its fallback.
                    TipsBoxTask.Show(Text(netTask.isRelogin ? "NetTaskFailRelogin" : failTip, failTip), 2);
                }
            };
            netTask.Start();
        }

        /// <summary>
        /// A free slot offers its tasks; a finished one gives its reward; a running one tells when
        /// its heroes come back; a locked one says so.
        /// </summary>
        private void OnSlotClick(int index)
        {
            if (IsInputIgnored())
            {
                return;
            }
            PMCommonUtility.PlaySoundWithID("CommonButton");
            // The click index is used directly as the position in the slot list drawn by the slot
            // page.
            ProSFExpressTaskSlotInfo slot = Player.SFExpressCtx.SFExpressTaskSlotInfoList[index];
            if (slot.State == 0)
            {
                TipsBoxTask.Show(Text("SFExpress_SlotLockedTip", "This slot is not open yet"), 2);
            }
            else if (slot.TaskId == 0)
            {
                // The slot is remembered before the request, and the page switches to the task
                // list only once the server has answered.
                _slotIndex = index;
                Send(new SFExpressTaskListReqNetTask(index), () => ShowPage(ModeTaskList), "NetTaskFail");
            }
            else if (slot.State == SFExpressTaskSlotState.sfexpressSlotComplete || Player.CurrentServerTime.Ticks >= slot.CompleteTime)
            {
                // Collecting is asked for when the slot is complete or its CompleteTime has
                // passed; on success the slot page is redrawn from the updated context.
                Send(new SFExpressTaskSlotEndReqNetTask(index), () =>
                {
                    TipsBoxTask.Show(Text("SFExpress_Collected", "The heroes are back with the reward"), 2);
                    UpdateDynamicDataToView();
                }, "SFExpress_NotDone");
            }
            else
            {
                TipsBoxTask.Show(Text("SFExpress_NotDone", "The heroes are still on the road"), 2);
            }
        }

        private void OnTaskClick(int index)
        {
            if (IsInputIgnored())
            {
                return;
            }
            PMCommonUtility.PlaySoundWithID("CommonButton");
            // The index refers to the task list as drawn; clearing the selection keeps heroes
            // picked for an earlier task from carrying over.
            _taskId = Player.SFExpressCtx.TaskList[index];
            _selectedCards.Clear();
            ShowPage(ModeCardSelect);
        }

        private void OnCardClick(int index)
        {
            if (IsInputIgnored())
            {
                return;
            }
            ulong card = FreeCards[index].CardInstanceId;
            // Remove returns false when the id is absent, so one click adds a card and a second
            // click on it takes it away again.
            if (!_selectedCards.Remove(card))
            {
                _selectedCards.Add(card);
            }
            UpdateDynamicDataToView();
        }

        private void OnStartButtonClick()
        {
            // With no hero chosen, nothing is sent.
            if (IsInputIgnored() || _selectedCards.Count == 0)
            {
                return;
            }
            PMCommonUtility.PlaySoundWithID("FunctionButton");
            // A copy of the selection is sent; on success the screen goes back to the slot page.
            Send(new SFExpressTaskSlotStartReqNetTask(_slotIndex, _taskId, new List<ulong>(_selectedCards)), () => ShowPage(ModeStart), "NetTaskFail");
        }

        private void OnRefreshButtonClick()
        {
            if (IsInputIgnored())
            {
                return;
            }
            // Once the free refreshes are used, a refresh is bought with gold; one the server did not
            // count was refused for want of gold.
            bool isGoldRefresh = Player.SFExpressCtx.FreeReffreshNumLeft <= 0;
            // Example: with two gold refreshes counted before the request and still two after a
            // gold refresh, the refusal tip is shown.
            int goldRefreshes = Player.SFExpressCtx.GoldRefreshNum;
            Send(new SFExpressRefreshReqNetTask(isGoldRefresh), () =>
            {
                if (isGoldRefresh && Player.SFExpressCtx.GoldRefreshNum == goldRefreshes)
                {
                    TipsBoxTask.Show(Text("EquipInfoUI_NeedMoreGoldMoney", "Not enough gold"), 2);
                }
                UpdateDynamicDataToView();
            }, "NetTaskFail");
        }

        private void OnBackButtonClick()
        {
            if (!IsInputIgnored())
            {
                // Back steps from selection to the task list; from the task list it goes to the
                // slot page.
                ShowPage(_mode == ModeCardSelect ? ModeTaskList : ModeStart);
            }
        }

        private void OnReturnButtonClick()
        {
            if (IsInputIgnored())
            {
                return;
            }
            PMCommonUtility.PlaySoundWithID("CancelButton");
            _mode = ModeStart;
            if (_returnAction != null)
            {
                _returnAction();
            }
            else
            {
                // Without a return action from the opener, the screen goes back through
                // PVEEventUITask.ReturnBack.
                PVEEventUITask.ReturnBack(this);
            }
        }
    }
}
