/*
 * Sends an equipment fragment combine request for one equipment id through playerContext and ends
 * the task when the matching ack arrives. The ack handler is added in RegisterNetworkEvent and
 * removed in UnregisterNetworkEvent. Base setup runs before the handler is added and base teardown
 * runs after it is removed. StartNetWorking sends the request after the base start.
 */
using Quaterex.ProjectM.Protocol;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.ClientLogicData;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// 装备合成
    /// </summary>
    internal class EquipFragmentCombineNetTask : NetworkTransactionTask
    {
        /// <summary>
        /// Equipment id given to the constructor and passed unchanged to OnEquipFragmentCombine.
        /// </summary>
        private int _equipId;

        public EquipFragmentCombineNetTask(int equipId)
            : base(typeof(EquipFragmentCombineNetTask).Name)
        {
            this._equipId = equipId;
        }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnEquipFragmentCombineAck += OnEquipFragmentCombineAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnEquipFragmentCombineAck -= OnEquipFragmentCombineAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnEquipFragmentCombine(_equipId);
        }

        private void OnEquipFragmentCombineAck(EquipFragmentCombineAck msg)
        {
            // A Result of 0 is the only value counted as success; any other code still stops the
            // task, but as failed.
            this.isSuccess = msg.Result == 0;
            Stop();
        }
    }
}
