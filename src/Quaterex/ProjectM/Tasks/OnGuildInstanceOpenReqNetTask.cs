/*
 * Asks the server to open one guild instance by ID and keeps its answer. RegisterNetworkEvent
 * attaches OnGuildInstanceOpenAck to playerContext, StartNetWorking sends the request, and the ack
 * copies Result, sets isSuccess only when Result is 0 and stops the task. A nonzero Result is left
 * to the caller to interpret.
 */
namespace Quaterex.ProjectM.Tasks
{
    using Quaterex.ProjectM.Core;
    using Quaterex.ProjectM.Protocol;
    using System;

    internal class OnGuildInstanceOpenReqNetTask : NetworkTransactionTask
    {
        public int Result;
        private int InstanceID;

        public OnGuildInstanceOpenReqNetTask(int instaceID) : base(typeof(OnGuildInstanceOpenReqNetTask).Name, 0, 8f, false)
        {
            this.InstanceID = instaceID;
        }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnGuildInstanceOpenAck += new Action<GuildInstanceOpenAck>(this.OnGuildInstanceOpenAck);
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnGuildInstanceOpenReq(this.InstanceID);
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnGuildInstanceOpenAck -= new Action<GuildInstanceOpenAck>(this.OnGuildInstanceOpenAck);
            base.UnregisterNetworkEvent();
        }

        private void OnGuildInstanceOpenAck(GuildInstanceOpenAck ack)
        {
            // Result keeps the int default of 0 when no ack arrives, so isSuccess, not Result, is
            // what tells a caller that the open went through.
            this.Result = ack.Result;
            this.isSuccess = ack.Result == 0;
            base.Stop();
        }
    }
}
