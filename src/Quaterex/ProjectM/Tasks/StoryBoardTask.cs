/*
 * Holds a story's boards, fetched as one list from the start id, and a cursor into that list. The
 * view shows the board under the cursor, and confirm moves the cursor on. Running past the end, or
 * closing, stops the task first and only then raises OnStoryEndEvent, so its handlers see a
 * stopped screen.
 */
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.LogicData;
using System;
using System.Collections.Generic;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// Plays a story: its boards one by one from the first id, each confirm showing the next; after
    /// the last (or with none) the story ends, OnStoryEndEvent is raised and the task stops.
    /// </summary>
    public class StoryBoardTask : CommonScreenUITask
    {
        public event Action OnStoryEndEvent;

        /// <summary>
        /// Starts empty, so a task started without SetupForStart ends as soon as its resources
        /// load.
        /// </summary>
        private List<ConfStoryBoard> _boards = new List<ConfStoryBoard>();
        private int _index;

        public StoryBoardTask() : base(typeof(StoryBoardTask).Name)
        {
        }

        public void SetupForStart(int storyBoardId)
        {
            _boards = LogicDataHelper.ConfigDataLoader.GetStoryBoardListWithStartId(storyBoardId);
            _index = 0;
        }

        protected override void OnLoadResComplete()
        {
            base.OnLoadResComplete();
            if (_boards.Count == 0)
            {
                EndStory();
            }
        }

        protected override void CollectLines(List<string> lines)
        {
            if (_index < _boards.Count)
            {
                // Each board's text comes from its own key, and the default shows the position:
                // the second of three boards reads "2/3".
                lines.Add(Text("StoryBoard_" + _boards[_index].PrimaryKey, "{0}/{1}", _index + 1, _boards.Count));
            }
        }

        protected override void OnConfirmButtonClick()
        {
            if (IsInputIgnored())
            {
                return;
            }
            // With three boards, confirms move the cursor 0→1→2, and the third confirm makes it 3,
            // which ends the story.
            _index++;
            if (_index < _boards.Count)
            {
                UpdateDynamicDataToView();
                return;
            }
            EndStory();
        }

        protected override void OnCloseButtonClick()
        {
            if (!IsInputIgnored())
            {
                EndStory();
            }
        }

        private void EndStory()
        {
            Stop();
            if (OnStoryEndEvent != null)
            {
                OnStoryEndEvent();
            }
        }
    }
}
