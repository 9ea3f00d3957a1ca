using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using System;
using System.Collections.Generic;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// Lists the kongfu learnt by the battle team, of one sub type or all.
    /// </summary>
    public class KongfuListUITask : CommonScreenUITask
    {
        private KongfuSubType _subType;

        public KongfuListUITask() : base(typeof(KongfuListUITask).Name)
        {
        }

        public void SetupForStart(string mode, Action returnAction, KongfuSubType subType)
        {
            _subType = subType;
            _returnAction = returnAction;
        }

        protected override void CollectLines(List<string> lines)
        {
            foreach (ClientCardInfo card in GameClient.instance.playerContext.battleTeamCardList)
            {
                foreach (ClientKongfuInfo kongfu in card.kongfuList)
                {
                    if (kongfu != null && (_subType == KongfuSubType.KONGFU_SUBTYPE_NON || kongfu.ConfKongfuInfo.SubType == _subType))
                    {
                        lines.Add(Text("KongfuList_Item", "{0}  ({1})", kongfu.ConfKongfuInfo.Name, card.ConfCardInfo.CharacterName));
                    }
                }
            }
        }
    }
}
