using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using System;
using System.Collections.Generic;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// Lists the equipment worn by the battle team, of one sub type or all.
    /// </summary>
    public class EquipListUITask : CommonScreenUITask
    {
        private EquipSubType _subType;

        public EquipListUITask() : base(typeof(EquipListUITask).Name)
        {
        }

        public void SetupForStart(string mode, Action returnAction, EquipSubType subType)
        {
            _subType = subType;
            _returnAction = returnAction;
        }

        protected override void CollectLines(List<string> lines)
        {
            foreach (ClientCardInfo card in GameClient.instance.playerContext.battleTeamCardList)
            {
                foreach (ClientEquipInfo equip in card.equipList)
                {
                    if (equip != null && (_subType == EquipSubType.EQUIP_SUBTYPE_NON || equip.EquipType == _subType))
                    {
                        lines.Add(Text("EquipList_Item", "{0} +{1}  ({2})", equip.ConfEquipInfo.Name, equip.EnhanceLevel, card.ConfCardInfo.CharacterName));
                    }
                }
            }
        }
    }
}
