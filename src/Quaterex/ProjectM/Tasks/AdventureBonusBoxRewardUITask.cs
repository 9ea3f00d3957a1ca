/*
 * Shows what one adventure level's bonus box holds and lets the player open it. SetupForStart
 * stores the level, and that level is used both to read the level config and as a bit position in
 * the player's BonusTaken mask. CollectLines lists the level name, then every item of every static
 * box in the level's Content, then one state line. Confirm sends AdventureBonusBoxReqNetTask only
 * for a box that is reached and not yet taken, and blocks UI input until the reply. Back always
 * returns to AdventureUITask.
 */
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Protocol;
using System.Collections.Generic;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// The box of a special point of the adventure's way: what it holds and whether it is reached
    /// or taken; confirm opens a reached box.
    /// </summary>
    public class AdventureBonusBoxRewardUITask : CommonScreenUITask
    {
        /// <summary>
        /// Level number taken from the way point; it selects both the config entry and the bit in
        /// BonusTaken.
        /// </summary>
        private int _level;

        public AdventureBonusBoxRewardUITask() : base(typeof(AdventureBonusBoxRewardUITask).Name)
        {
            _returnAction = () => UITaskManager.Instance.StartUITask<AdventureUITask>(typeof(AdventureUITask).Name);
        }

        public void SetupForStart(Controller.AdventureUISpecialWayPointController wayPoint)
        {
            _level = wayPoint.Level;
        }

        private bool IsTaken
        {
            // Tests bit _level of the taken mask, for example _level 3 gives mask 1L << 3 = 8, and
            // BonusTaken 10 (binary 1010) gives 10 & 8 = 8, so the box counts as taken.
            get { return (GameClient.instance.playerContext.clientAdventrueInfo.BonusTaken & (1L << _level)) != 0; }
        }

        protected override void CollectLines(List<string> lines)
        {
            ConfAdventrueLevelInfo level = LogicDataHelper.ConfigDataLoader.GetAdventrueLevelInfo(_level);
            // A level missing from config leaves the screen with no lines at all, not even the
            // state line.
            if (level == null)
            {
                return;
            }
            lines.Add(level.Name);
            foreach (int boxId in level.Content)
            {
                ConfStaticBox box = LogicDataHelper.ConfigDataLoader.GetStaticBoxInfo(boxId);
                if (box != null)
                {
                    // Each box entry is wrapped in a ProDropItemInfo so that the shared
                    // DropItemText formatter can be used.
                    box.Content.ForEach(c => lines.Add(DropItemText(new ProDropItemInfo { Type = (int)c.Type, Id = c.Id, Num = c.Num })));
                }
            }
            // Taken is checked first, so an opened box never shows as unreached; a level equal to
            // CurrentLevel counts as reached, for example CurrentLevel 5 and level 5 not taken
            // gives the open prompt.
            lines.Add(IsTaken ? Text("AdventureBonusBox_Taken", "Opened")
                : _level > GameClient.instance.playerContext.clientAdventrueInfo.CurrentLevel ? Text("AdventureBonusBox_NotReached", "Reach this point to open the box")
                : Text("AdventureBonusBox_Open", "Confirm to open the box"));
        }

        /// <summary>
        /// Opens a reached box that is not yet taken, then shows it opened.
        /// </summary>
        protected override void OnConfirmButtonClick()
        {
            // The same three conditions that pick the non-open state lines send the click to the
            // base handling instead of the server.
            if (IsInputIgnored() || IsTaken || _level > GameClient.instance.playerContext.clientAdventrueInfo.CurrentLevel)
            {
                base.OnConfirmButtonClick();
                return;
            }
            // Input stays blocked from before Start until onStop, so a second click cannot send a
            // duplicate request; both outcomes unblock.
            BlockUIInput();
            var netTask = new Net.Tasks.AdventureBonusBoxReqNetTask(_level);
            netTask.onStop += task =>
            {
                UnblockUIInput();
                var returnTask = (Net.Tasks.AdventureBonusBoxReqNetTask)task;
                if (returnTask.isSuccess)
                {
                    // Rebuilds the view from the player context so that the state line is
                    // recomputed.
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
