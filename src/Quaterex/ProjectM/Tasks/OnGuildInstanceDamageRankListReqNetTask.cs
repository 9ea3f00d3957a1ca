/*
 * Fetches the damage ranking of one guild instance. StartNetWorking sends the instance ID through
 * playerContext, and the ack handler, subscribed in RegisterNetworkEvent, keeps the whole ack in
 * mGuildInstanceDamageRankListAck for the caller to read. isSuccess is set on every ack, since no
 * Result code is checked here.
 */
namespace Quaterex.ProjectM.Tasks
{
    using Quaterex.ProjectM.Core;
    using Quaterex.ProjectM.Protocol;
    using System;

    internal class OnGuildInstanceDamageRankListReqNetTask : NetworkTransactionTask
    {
        public GuildInstanceDamageRankListAck mGuildInstanceDamageRankListAck;
        private int InstanceID;

        public OnGuildInstanceDamageRankListReqNetTask(int instaceID) : base(typeof(OnGuildInstanceDamageRankListReqNetTask).Name, 0, 8f, false)
        {
            this.InstanceID = instaceID;
        }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnGuildInstanceDamageRankListAck += new Action<GuildInstanceDamageRankListAck>(this.OnGuildInstanceDamageRankListAck);
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnGuildInstanceDamageRankListReq(this.InstanceID);
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnGuildInstanceDamageRankListAck -= new Action<GuildInstanceDamageRankListAck>(this.OnGuildInstanceDamageRankListAck);
            base.UnregisterNetworkEvent();
        }

        private void OnGuildInstanceDamageRankListAck(GuildInstanceDamageRankListAck ack)
        {
            this.isSuccess = true;
            // Assigned before Stop is called; until an ack arrives the field stays null, so a
            // caller should test isSuccess before reading it.
            this.mGuildInstanceDamageRankListAck = ack;
            base.Stop();
        }
    }
}
