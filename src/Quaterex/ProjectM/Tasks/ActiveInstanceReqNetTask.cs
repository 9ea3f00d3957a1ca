/*
 * Sends the active-instance request through the player context and finishes when the matching ack
 * arrives. The ack handler is attached after the base registration and detached before the base
 * unregistration. When the reply arrives, the task stores it in Msg, marks itself successful and
 * stops, so the onStop listeners can read Msg.
 */
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.Protocol;

namespace Quaterex.ProjectM.Tasks
{
    class ActiveInstanceReqNetTask : NetworkTransactionTask
    {
        public ActiveInstanceReqNetTask() : base(typeof(ActiveInstanceReqNetTask).Name) { }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnActiveInstanceInfoAck += OnActiveInstanceInfoAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnActiveInstanceInfoAck -= OnActiveInstanceInfoAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnActiveInstanceReq();
        }

        private void OnActiveInstanceInfoAck(ActiveInstanceInfoAck ack)
        {
            this.Msg = ack;
            this.isSuccess = true;
            this.Stop();
        }

        public ActiveInstanceInfoAck Msg { get; set; }
    }
}
