using Quaterex.ProjectM.ClientLogicData;
using System;
using System.Collections.Generic;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// Shows the kongfu fragments that can be robbed and until when the player is safe from robbers.
    /// </summary>
    public class KongfuRobUITask : CommonScreenUITask
    {
        private List<ClientKongfuFragmentInfo> _fragmentList;
        private long _avoidBattleEndTime;

        public KongfuRobUITask() : base(typeof(KongfuRobUITask).Name)
        {
        }

        public void SetupForStartWithNewReturnAction(List<ClientKongfuFragmentInfo> fragmentList, long avoidBattleEndTime, Action returnAction)
        {
            _fragmentList = fragmentList;
            _avoidBattleEndTime = avoidBattleEndTime;
            _returnAction = returnAction;
        }

        protected override void CollectLines(List<string> lines)
        {
            if (_avoidBattleEndTime > DateTime.Now.Ticks)
            {
                lines.Add(Text("KongfuRob_AvoidBattle", "Safe until {0:HH:mm}", new DateTime(_avoidBattleEndTime)));
            }
            foreach (ClientKongfuFragmentInfo fragment in _fragmentList)
            {
                lines.Add(Text("KongfuRob_Fragment", "{0} ({1})", fragment.ConfKongfuInfo.Name, fragment.CurrCount));
            }
        }
    }
}
