using Quaterex.ProjectM.ClientLogicData;
using System.Collections.Generic;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// Shows the box being opened and how many.
    /// </summary>
    public class MultiSelectBoxTask : CommonScreenUITask
    {
        private ClientItemInfo _itemInfo;
        private int _useNum;

        public MultiSelectBoxTask() : base(typeof(MultiSelectBoxTask).Name)
        {
            // A box over the screen that opened it: closing only closes the box.
            _returnAction = () => { };
        }

        public void SetupForStart(ClientItemInfo itemInfo, int useNum)
        {
            _itemInfo = itemInfo;
            _useNum = useNum;
        }

        protected override void CollectLines(List<string> lines)
        {
            lines.Add(Text("MultiSelectBox_Use", "{0} x{1}", _itemInfo.confItem.Name, _useNum));
            lines.Add(_itemInfo.confItem.DetailDesc);
        }
    }
}
