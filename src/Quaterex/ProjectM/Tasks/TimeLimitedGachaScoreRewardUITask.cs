/*
 * Shows one score reward box of the time-limited gacha and claims it. Reward reads the player's
 * live reward list at the box index on every access, and Items turns that reward's static box
 * content into drop items. A claim blocks input and sends the request. On success it marks the
 * reward taken, redraws the sending box controller as Got, pauses this screen and opens the item
 * screen with the box content.
 */
using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Protocol;
using System.Collections.Generic;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// Shows a score reward box of the time-limited gacha: the score it needs, its items and its
    /// state. Confirm takes a box the score has unlocked; close goes back to the gacha.
    /// </summary>
    public class TimeLimitedGachaScoreRewardUITask : CommonScreenUITask
    {
        private int _boxIndex;
        private byte _boxState;
        private PveInstanceLevelsBoxItemController _box;

        public TimeLimitedGachaScoreRewardUITask() : base(typeof(TimeLimitedGachaScoreRewardUITask).Name)
        {
            // An empty return action, so closing only closes this box.
            _returnAction = () => { };
        }

        public void SetupForStart(int boxIndex, byte boxState, PveInstanceLevelsBoxItemController sender)
        {
            _boxIndex = boxIndex;
            _boxState = boxState;
            _box = sender;
        }

        private TimeLimitedGachaInfoAck.ScoreReward Reward
        {
            get { return GameClient.instance.playerContext.TimeLimitedGachaScoreRewardList[_boxIndex]; }
        }

        private List<ProDropItemInfo> Items
        {
            get { return LogicDataHelper.ConfigDataLoader.GetStaticBoxInfo(Reward.BoxId).Content.ConvertAll(c => new ProDropItemInfo { Id = c.Id, Num = c.Num, Type = (int)c.Type }); }
        }

        protected override void CollectLines(List<string> lines)
        {
            // Box numbers are shown one-based: index 0 reads "Box 1".
            lines.Add(Text("TimeLimitedGachaScoreReward_Box", "Box {0}: {1} points", _boxIndex + 1, Reward.NeedScore));
            lines.AddRange(Items.ConvertAll(DropItemText));
            lines.Add(Text("TimeLimitedGachaScoreReward_" + (BoxState)_boxState, ((BoxState)_boxState).ToString()));
        }

        protected override void OnConfirmButtonClick()
        {
            // Ignored input, or any state other than unlocked and not yet taken, makes confirm act
            // like close.
            if (IsInputIgnored() || (BoxState)_boxState != BoxState.UnlockNotGet)
            {
                OnCloseButtonClick();
                return;
            }
            BlockUIInput();
            var netTask = new TimeLimitedScoreRewardReqNetTask(_boxIndex);
            netTask.onStop += task =>
            {
                UnblockUIInput();
                if (!netTask.isSuccess)
                {
                    TipsBoxTask.Show(Text(netTask.isRelogin ? "NetTaskFailRelogin" : "NetTaskFail", string.Empty), 2);
                    return;
                }
                // Marks the shared reward entry taken and redraws the sender's box as Got, keeping
                // its index, item id and progress.
                Reward.IsTaken = true;
                _box.SetBox(_box.BoxIndex, _box.BoxItemId, _box.BoxProgressValue, BoxState.Got);
                // Read before pausing and handed to the item screen as a fixed list.
                List<ProDropItemInfo> items = Items;
                Pause();
                UITaskManager.Instance.StartUITask<GetItemUITask>(typeof(GetItemUITask).Name, getItemTask =>
                {
                    getItemTask.SetupForStart(items);
                });
            };
            netTask.Start();
        }
    }
}
