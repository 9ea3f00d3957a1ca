/*
 * Requests guild instance info through playerContext and stops as soon as the ack arrives, setting
 * isSuccess without reading the ack. The handler is attached and removed as a method group, which
 * C# converts to equal delegates each time, so the -= in UnregisterNetworkEvent detaches the same
 * handler that RegisterNetworkEvent attached.
 */
using UnityEngine;
using Quaterex.ProjectM.Protocol;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.LogicData;

namespace Quaterex.ProjectM.Tasks
{
    internal class OnGuildInstanceInfoReqNetTask : NetworkTransactionTask
    {
        public OnGuildInstanceInfoReqNetTask()
            : base(typeof(OnGuildInstanceInfoReqNetTask).Name, 0, 8f, false) { }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnGuildInstanceInfoAck += EventOnGuildInstanceInfoAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnGuildInstanceInfoAck -= EventOnGuildInstanceInfoAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnGuildInstanceInfoReq();
        }

        private void EventOnGuildInstanceInfoAck(GuildInstanceInfoAck ack)
        {
            this.isSuccess = true;
            Stop();
        }
    }
}
