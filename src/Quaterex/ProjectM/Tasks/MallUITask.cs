using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.Core;
using System.Collections.Generic;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// Shows the mall's discounted goods and the player's gold.
    /// </summary>
    public class MallUITask : CommonScreenUITask
    {
        private string _mode;

        public MallUITask() : base(typeof(MallUITask).Name)
        {
        }

        public void SetupForStart(string mode)
        {
            _mode = mode;
        }

        protected override void CollectLines(List<string> lines)
        {
            PlayerContext ctx = GameClient.instance.playerContext;
            lines.Add(Text("MallUI_" + _mode, _mode));
            lines.Add(Text("MallUI_Gold", "Gold {0}", ctx.goldMoney));
            foreach (ClientMallItemInfo item in ctx.DiscountItemList)
            {
                lines.Add(Text("MallUI_Item", "Item {0}", item.ItemID));
            }
        }
    }
}
