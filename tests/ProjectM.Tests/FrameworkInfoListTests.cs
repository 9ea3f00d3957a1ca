using System;
using System.Collections.Generic;
using System.Linq;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.Tasks;
using UnityEngine;
using Xunit;

// The engine stand-in is one process-wide scene: tests that drive it run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ProjectM.Tests
{
    /// <summary>
    /// Only one test runs at a time, and each gets a new instance, so Dispose clears the shared
    /// scene after every test.
    /// </summary>
    public class FrameworkInfoListTests : IDisposable
    {
        /// <summary>
        /// Ticks the task manager before each engine frame, so a task's state change is in place
        /// when that frame draws.
        /// </summary>
        static void Frames(int n)
        {
            for (int i = 0; i < n; i++)
            {
                TaskManager.Instance.Tick();
                Engine.RunFrames(1);
            }
        }

        /// <summary>
        /// Keeps dump lines under the layer's path that carry a quote, and returns the text after
        /// the first quote with trailing quotes removed, so a line such as InfoListUIPrefab/Item
        /// "first" yields first.
        /// </summary>
        static string[] Labels(string layer)
        {
            return Engine.Show().Split('\n').Where(l => l.StartsWith(layer + "/") && l.Contains('"'))
                .Select(l => l.Substring(l.IndexOf('"') + 1).TrimEnd('"')).ToArray();
        }

        static InfoListUITask Start(params string[] lines)
        {
            var prefab = Resources.Load<GameObject>(ResourcePathHelper.GetResPath("InfoListUIPrefab"));
            var ctrl = prefab.GetComponent<InfoListUIController>();
            // The prefab asset itself is changed, so the clone the task builds inherits 4 units of
            // spacing and a 20-unit item height; each item then sits 24 below the last.
            ctrl.distanceBetweenItems = 4;
            ctrl.InfoItemSource.height = 20;
            var task = UITaskManager.Instance.StartUITask<InfoListUITask>("InfoListUITask", t => t.SetupForStart(lines.ToList()));
            // Three frames give the task time to build its items before the caller reads the dump.
            Frames(3);
            return task;
        }

        public void Dispose()
        {
            UITaskManager.Instance.StopUITask("InfoListUITask");
            UITaskManager.Instance.StopUITask("TipsBoxTask");
            Frames(1);
        }

        [Fact]
        public void InfoListShowsItsLinesAndPausesOnClose()
        {
            var task = Start("first", "second", "third");
            // The lines are checked in the order they were passed to Start.
            Assert.Equal(new[] { "first", "second", "third" }, Labels("InfoListUIPrefab"));
            var layer = SceneManager.instance.FindOrCreateLayer("InfoListUIPrefab", ScreenLayerType.UI);
            float[] ys = layer.GetComponentsInChildren<UILabel>().Select(l => l.transform.localPosition.y).ToArray();
            // Each step is one item's 20 plus 4 of spacing: 0, -24, -48.
            Assert.Equal(new[] { 0f, -24f, -48f }, ys);

            // Starting the task again under the same name shows the new lines instead of adding to
            // the old ones.
            Start("only");
            Assert.Equal(new[] { "only" }, Labels("InfoListUIPrefab"));

            Assert.True(Engine.Click("InfoListUIPrefab/CloseButton"));
            // Closing pauses the task rather than stopping it, and its items leave the dump.
            Assert.Equal(TaskState.Paused, task.state);
            Assert.Empty(Labels("InfoListUIPrefab"));
        }

        [Fact]
        public void ClickWhileInputIsBlockedDoesNothing()
        {
            var task = Start("line");
            task.BlockUIInput();
            Engine.Click("InfoListUIPrefab/CloseButton");
            // While input is blocked, the close click leaves the task running.
            Assert.Equal(TaskState.Running, task.state);
        }

        [Fact]
        public void TipsBoxShowsTheTextAndCloses()
        {
            TipsBoxTask.Show("Not enough gold");
            Frames(3);
            Assert.Equal(new[] { "Not enough gold" }, Labels("TipsBoxUI"));
            // The box has closed by itself within these 70 frames.
            Frames(70);
            Assert.Empty(Labels("TipsBoxUI"));
        }
    }
}
