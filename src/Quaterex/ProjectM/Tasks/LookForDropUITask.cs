using Quaterex.ProjectM.ClientLogicData;
using System;
using System.Collections.Generic;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// Shows how many of an item or of a card's fragments are held. The source
    /// screens are paused while it shows; closing runs the return action.
    /// </summary>
    public class LookForDropUITask : CommonScreenUITask
    {
        private string _itemName;
        private string _count;

        public LookForDropUITask() : base(typeof(LookForDropUITask).Name)
        {
        }

        public void SetupForStart(ClientItemInfo itemInfo, UITaskBase[] srcTasks, Action returnAction)
        {
            _itemName = itemInfo.confItem.Name;
            _count = itemInfo.Count.ToString();
            PauseSources(srcTasks);
            _returnAction = returnAction;
        }

        public void SetupForStart(ClientCardFragmentInfo fragmentInfo, UITaskBase srcTask, Action returnAction, Action leaveAction, bool isHighStar)
        {
            _itemName = fragmentInfo.CardName;
            _count = fragmentInfo.CurrCount + "/" + fragmentInfo.CombineCount;
            PauseSources(new UITaskBase[] { srcTask });
            if (leaveAction != null)
            {
                leaveAction();
            }
            _returnAction = returnAction;
        }

        private static void PauseSources(UITaskBase[] srcTasks)
        {
            foreach (UITaskBase task in srcTasks)
            {
                if (task != null)
                {
                    task.Pause();
                }
            }
        }

        protected override void CollectLines(List<string> lines)
        {
            lines.Add(Text("LookForDrop_Count", "{0}  {1}", _itemName, _count));
        }
    }
}
