/*
 * Shows a short-lived text box. Each Show starts the single task by name or reuses it. On a reused
 * task the manager pauses and resumes it, and the resume redraws the text and restarts the timer,
 * so a new text replaces the shown one with a fresh countdown. The close time is set only when the
 * view is drawn.
 */
using Quaterex.ProjectM.Core;
using UnityEngine;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// A message box that shows a text for some seconds and closes; a new text replaces the shown one.
    /// </summary>
    public class TipsBoxTask : UITaskBase
    {
        public enum TipsBoxLevel
        {
            /// <summary>
            /// The level's value is passed on as seconds, so Low shows a text for 2 seconds.
            /// </summary>
            Low = 2,
        }

        private string _text;
        private int _seconds;
        private float _closeTime;

        public TipsBoxTask() : base(typeof(TipsBoxTask).Name)
        {
        }

        public static void Show(string text)
        {
            Show(text, TipsBoxLevel.Low);
        }

        public static void Show(string text, TipsBoxLevel level)
        {
            Show(text, (int)level);
        }

        public static void Show(string text, Config.TipsVisibility visibility)
        {
            Show(text, TipsBoxLevel.Low);
        }

        /// <summary>
        /// Shows the text for the given number of seconds.
        /// </summary>
        public static void Show(string text, int seconds)
        {
            UITaskManager.Instance.StartUITask<TipsBoxTask>(typeof(TipsBoxTask).Name, t =>
            {
                t._text = text;
                t._seconds = seconds;
            });
        }

        protected override void StartLoadLayerRes(ScreenLayerDelegate OnLayerLoadFinished)
        {
            _uiLayer = SceneManager.instance.FindOrCreateLayer("TipsBoxUI", ScreenLayerType.UI, ResourcePathHelper.GetResPath("TipsBoxUI"));
            _uiLayer.events += OnLayerLoadFinished;
        }

        protected override void OnLoadResComplete()
        {
            SceneManager.instance.PushStack(_uiLayer);
            UpdateDynamicDataToView();
            // Clears the input block that was set when the task started.
            UnblockUIInput();
        }

        protected override void UpdateDynamicDataToViewImpl(string param = "")
        {
            _uiLayer.transform.Find("Text").GetComponent<UILabel>().text = _text;
            _closeTime = Time.realtimeSinceStartup + _seconds;
        }

        protected override bool OnTick()
        {
            // _closeTime is 0 until the first draw, so a box that is still loading reads as open.
            // A Show for 2 seconds drawn at time 100 reads as open until 102.
            return _closeTime == 0f || Time.realtimeSinceStartup < _closeTime;
        }
    }
}
