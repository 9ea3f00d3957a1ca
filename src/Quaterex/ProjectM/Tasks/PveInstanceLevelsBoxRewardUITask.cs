/*
 * Shows and opens one star box of a PVE chapter difficulty. SetupForStart stores the chapter id,
 * the difficulty and the zero-based box index. Each later read goes through Difficulty, which
 * fetches the chapter again from the player context, so the lines and the confirm check see
 * current data. CollectLines builds the text from the box's reward config and its state.
 * OnConfirmButtonClick sends an InstanceChestRewardReqNetTask only when the box state is
 * UnlockNotGet, then updates the cached state and redraws on success.
 */
using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Protocol;
using System.Collections.Generic;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// One star box of a chapter's difficulty: the stars it needs, what it holds and whether it can
    /// be opened; confirm opens a box whose stars are reached.
    /// </summary>
    public class PveInstanceLevelsBoxRewardUITask : CommonScreenUITask
    {
        private int _instanceId;
        private InstanceDifficultType _difficulty;
        private int _boxIndex;

        public PveInstanceLevelsBoxRewardUITask() : base(typeof(PveInstanceLevelsBoxRewardUITask).Name)
        {
            // Return starts the levels screen by name; that screen pauses itself before it starts
            // this one.
            _returnAction = () => UITaskManager.Instance.StartUITask<PveInstanceLevelsTask>(typeof(PveInstanceLevelsTask).Name);
        }

        public void SetupForStart(int instanceId, InstanceDifficultType difficulty, int boxIndex)
        {
            _instanceId = instanceId;
            _difficulty = difficulty;
            _boxIndex = boxIndex;
        }

        private ClientPveInstanceDifficultInfo Difficulty
        {
            get
            {
                ClientPveInstanceInfo instance = GameClient.instance.playerContext.GetInstanceInfoById(_instanceId);
                // This is null when no chapter has the id; otherwise it is whatever
                // GetDifficultInfo returns for the difficulty's enum name. Both callers treat null
                // as nothing to show or open.
                return instance == null ? null : instance.GetDifficultInfo(_difficulty.ToString());
            }
        }

        protected override void CollectLines(List<string> lines)
        {
            ClientPveInstanceDifficultInfo info = Difficulty;
            if (info == null)
            {
                return;
            }
            PveLevelListInfoReward reward = info.ConfPveLevelListInfo.Reward[_boxIndex];
            // _boxIndex is zero-based, so index 1 with 7 current stars and 9 needed reads "Box 2:
            // 7/9 stars". The current count is the difficulty's, and every box of that difficulty
            // shows the same count.
            lines.Add(Text("PveInstanceLevelsBoxReward_Stars", "Box {0}: {1}/{2} stars", _boxIndex + 1, info.StarNumCurr, reward.StarNum));
            ConfStaticBox box = LogicDataHelper.ConfigDataLoader.GetStaticBoxInfo(reward.BoxId);
            // A box id missing from config adds no content lines; otherwise each content entry
            // becomes one drop line.
            if (box != null)
            {
                foreach (StaticBoxContent content in box.Content)
                {
                    lines.Add(DropItemText(new ProDropItemInfo { Type = (int)content.Type, Id = content.Id, Num = content.Num }));
                }
            }
            switch ((BoxState)info.boxState[_boxIndex])
            {
                case BoxState.NotUnlock:
                    lines.Add(Text("PveInstanceLevelsBoxReward_NotEnoughStars", "Not enough stars"));
                    break;
                case BoxState.UnlockNotGet:
                    lines.Add(Text("PveInstanceLevelsBoxReward_Open", "Confirm to open"));
                    break;
                default:
                    lines.Add(Text("PveInstanceLevelsBoxReward_Taken", "Opened"));
                    break;
            }
        }

        /// <summary>
        /// Opens a box whose stars are reached; on success it shows as opened.
        /// </summary>
        protected override void OnConfirmButtonClick()
        {
            ClientPveInstanceDifficultInfo info = Difficulty;
            if (IsInputIgnored() || info == null || (BoxState)info.boxState[_boxIndex] != BoxState.UnlockNotGet)
            {
                base.OnConfirmButtonClick();
                return;
            }
            // Input stays blocked until the net task stops. The handler unblocks first, so both
            // success and failure release it.
            BlockUIInput();
            var netTask = new InstanceChestRewardReqNetTask(_instanceId, _difficulty, _boxIndex);
            netTask.onStop += task =>
            {
                UnblockUIInput();
                var returnTask = (InstanceChestRewardReqNetTask)task;
                if (returnTask.isSuccess)
                {
                    // The state is written into the same info object that CollectLines reads
                    // through Difficulty, so after the redraw the box no longer offers confirm.
                    info.boxState[_boxIndex] = 2;
                    UpdateDynamicDataToView();
                }
                else
                {
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(returnTask.isRelogin ? "NetTaskFailRelogin" : "NetTaskFail").Value, 2);
                }
            };
            netTask.Start();
        }
    }
}
