using Quaterex.ProjectM.Config;
using System.Collections.Generic;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// Shows an equipment's or a kongfu's name, star and description.
    /// </summary>
    public class EquipKongfuDetailUITask : CommonScreenUITask
    {
        private string _itemName;
        private int _star;
        private string _desc;

        public EquipKongfuDetailUITask() : base(typeof(EquipKongfuDetailUITask).Name)
        {
        }

        public void SetupForStart(ConfEquip equipInfo, string mode, UITaskBase srcTask)
        {
            _itemName = equipInfo.Name;
            _star = equipInfo.Star;
            _desc = equipInfo.DetailDesc;
        }

        public void SetupForStart(ConfKongfu kongfuInfo, string mode, UITaskBase srcTask)
        {
            _itemName = kongfuInfo.Name;
            _star = kongfuInfo.Star;
            _desc = kongfuInfo.DetailDesc;
        }

        protected override void CollectLines(List<string> lines)
        {
            lines.Add(_itemName);
            lines.Add(Text("EquipKongfuDetailUI_Star", "Star {0}", _star));
            lines.Add(_desc);
        }
    }
}
