/*
 * Reads the box's config by _boxIndex, then lists the number of finished tasks it needs and its
 * rewards as text lines. The rewards are rebuilt as ProDropItemInfo both for those lines and for
 * GetItemUITask. The reply handler is subscribed in OnStart and removed in OnStop. Confirm blocks
 * input until that reply arrives.
 */
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Protocol;
using System.Collections.Generic;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// Shows a daily-task bonus box: how many finished tasks it needs and its rewards. Confirm on a
    /// ready box asks the server to open it; the rewards then show in GetItemUITask.
    /// </summary>
    public class DailyTaskBonusBoxRewardUITask : CommonScreenUITask
    {
        private int _boxIndex;
        /// <summary>
        /// Compared only against BonusBoxState.Ready; every other state makes confirm act as close.
        /// </summary>
        private byte _boxState;

        public DailyTaskBonusBoxRewardUITask() : base(typeof(DailyTaskBonusBoxRewardUITask).Name)
        {
        }

        public void SetupForStart(int boxIndex, byte boxState)
        {
            _boxIndex = boxIndex;
            _boxState = boxState;
        }

        protected override bool OnStart()
        {
            GameClient.instance.playerContext.EventOnDailyTaskBonusBoxAck += OnDailyTaskBonusBoxAck;
            return base.OnStart();
        }

        protected override void OnStop()
        {
            GameClient.instance.playerContext.EventOnDailyTaskBonusBoxAck -= OnDailyTaskBonusBoxAck;
            base.OnStop();
        }

        private List<ProDropItemInfo> Rewards()
        {
            var items = new List<ProDropItemInfo>();
            foreach (DailyTaskBonusBoxReward reward in LogicDataHelper.ConfigDataLoader.GetDailyTaskBonusBox(_boxIndex).Reward)
            {
                // The reward type is stored as an int in the drop item so DropItemText can name
                // it.
                items.Add(new ProDropItemInfo { Id = reward.Id, Num = reward.Num, Type = (int)reward.Type });
            }
            return items;
        }

        protected override void CollectLines(List<string> lines)
        {
            ConfDailyTaskBonusBox box = LogicDataHelper.ConfigDataLoader.GetDailyTaskBonusBox(_boxIndex);
            // Built as the finished text, then AchieveNum, then the open text; with 5 this reads
            // as those two table strings around "5".
            lines.Add(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("DailyTaskBonusBox_Finished", string.Empty).Value + box.AchieveNum
                + LogicDataHelper.ConfigDataLoader.GetStringTableInfo("DailyTaskBonusBox_TimesToOpen", string.Empty).Value);
            foreach (ProDropItemInfo item in Rewards())
            {
                lines.Add(DropItemText(item));
            }
        }

        protected override void OnConfirmButtonClick()
        {
            if (IsInputIgnored())
            {
                return;
            }
            if (_boxState != (byte)DailyTaskBonusBoxController.BonusBoxState.Ready)
            {
                OnCloseButtonClick();
                return;
            }
            // Input stays blocked until OnDailyTaskBonusBoxAck unblocks it.
            BlockUIInput();
            GameClient.instance.playerContext.OnDailyTaskBonusBoxReq(_boxIndex);
        }

        private void OnDailyTaskBonusBoxAck(DailyTaskBonusBoxAck ack)
        {
            UnblockUIInput();
            // The screen closes on any result; only a result of 0 then shows the rewards, taken
            // from config rather than from the ack, and a failure shows no tip.
            OnCloseButtonClick();
            if (ack.Result == 0)
            {
                List<ProDropItemInfo> items = Rewards();
                UITaskManager.Instance.StartUITask<GetItemUITask>(typeof(GetItemUITask).Name, task => task.SetupForStart(items));
            }
        }
    }
}
