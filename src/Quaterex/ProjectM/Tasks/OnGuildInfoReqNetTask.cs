/*
 * Requests the player's guild info and stops as soon as any GuildInfoAck arrives. The ack's
 * contents are not read, so isSuccess here only records that an answer came back. The handler is
 * subscribed in RegisterNetworkEvent, before StartNetWorking sends the request, and detached
 * before the base cleanup.
 */
namespace Quaterex.ProjectM.Tasks
{
    using Quaterex.ProjectM.Core;
    using Quaterex.ProjectM.Protocol;
    using System;

    internal class OnGuildInfoReqNetTask : NetworkTransactionTask
    {
        public OnGuildInfoReqNetTask() : base(typeof(OnGuildInfoReqNetTask).Name, 0, 8f, false)
        {
        }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnGuildInfoAck += new Action<GuildInfoAck>(this.OnGuildInfoAck);
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnGuildInfoReq();
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnGuildInfoAck -= new Action<GuildInfoAck>(this.OnGuildInfoAck);
            base.UnregisterNetworkEvent();
        }

        private void OnGuildInfoAck(GuildInfoAck ack)
        {
            this.isSuccess = true;
            base.Stop();
        }
    }
}
