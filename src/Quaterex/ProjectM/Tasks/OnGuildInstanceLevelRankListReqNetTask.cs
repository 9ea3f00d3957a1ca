/*
 * Fetches the ranking for one level of one guild instance. Both IDs are fixed at construction and
 * sent by StartNetWorking. The ack handler, attached in RegisterNetworkEvent and detached in
 * UnregisterNetworkEvent before the base cleanup, keeps the full ack, marks success on any ack and
 * stops the task.
 */
namespace Quaterex.ProjectM.Tasks
{
    using Quaterex.ProjectM.Core;
    using Quaterex.ProjectM.Protocol;
    using System;

    internal class OnGuildInstanceLevelRankListReqNetTask : NetworkTransactionTask
    {
        public GuildInstanceLevelRankListAck mGuildInstanceLevelRankListAck;
        private int InstanceID;
        private int LevelID;

        public OnGuildInstanceLevelRankListReqNetTask(int instaceID, int levelID) : base(typeof(OnGuildInstanceLevelRankListReqNetTask).Name, 0, 8f, false)
        {
            this.InstanceID = instaceID;
            this.LevelID = levelID;
        }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnGuildInstanceLevelRankListAck += new Action<GuildInstanceLevelRankListAck>(this.OnGuildInstanceLevelRankListAck);
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnGuildInstanceLevelRankListReq(this.InstanceID, this.LevelID);
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnGuildInstanceLevelRankListAck -= new Action<GuildInstanceLevelRankListAck>(this.OnGuildInstanceLevelRankListAck);
            base.UnregisterNetworkEvent();
        }

        private void OnGuildInstanceLevelRankListAck(GuildInstanceLevelRankListAck ack)
        {
            this.isSuccess = true;
            // The stored ack is the task's only output; it is set before Stop and remains null if
            // no ack ever arrives, so callers check isSuccess first.
            this.mGuildInstanceLevelRankListAck = ack;
            base.Stop();
        }
    }
}
