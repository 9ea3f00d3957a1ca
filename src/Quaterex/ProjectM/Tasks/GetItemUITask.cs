using Quaterex.ProjectM.Protocol;
using System;
using System.Collections.Generic;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// Shows the items (or the buff) just gained over the screen that gained them; closing runs the
    /// caller's action, or only closes this window when there is none.
    /// </summary>
    public class GetItemUITask : CommonScreenUITask
    {
        private List<string> _lines = new List<string>();

        public GetItemUITask() : base(typeof(GetItemUITask).Name)
        {
        }

        public void SetupForStart(List<ProDropItemInfo> itemList, Action onEnd = null)
        {
            _lines = itemList.ConvertAll(DropItemText);
            _returnAction = onEnd ?? (() => { });
        }

        public void SetupForStart(string desc, Action onEnd = null)
        {
            _lines = new List<string> { desc };
            _returnAction = onEnd ?? (() => { });
        }

        protected override void CollectLines(List<string> lines)
        {
            lines.Add(Text("GetItemUI_Title", "Get"));
            lines.AddRange(_lines);
        }
    }
}
