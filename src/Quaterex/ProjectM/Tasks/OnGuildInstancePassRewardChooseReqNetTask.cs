/*
 * Sends the choice of a pass reward, given as an instance ID and an index, and records the
 * outcome. The handler attached in RegisterNetworkEvent copies Result, treats only 0 as success
 * and stops the task. UnregisterNetworkEvent detaches it before the base cleanup, mirroring the
 * registration order.
 */
namespace Quaterex.ProjectM.Tasks
{
    using Quaterex.ProjectM.Core;
    using Quaterex.ProjectM.Protocol;
    using System;

    internal class OnGuildInstancePassRewardChooseReqNetTask : NetworkTransactionTask
    {
        private int InstanceID;
        private int Index;
        public int Result;

        public OnGuildInstancePassRewardChooseReqNetTask(int instaceID, int index) : base(typeof(OnGuildInstancePassRewardChooseReqNetTask).Name, 0, 8f, false)
        {
            this.InstanceID = instaceID;
            // Index is sent as given with no range check here; an out-of-range choice can only
            // show up as a nonzero Result from the server.
            this.Index = index;
        }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnGuildInstancePassRewardChooseAck += new Action<GuildInstancePassRewardChooseAck>(this.OnGuildInstancePassRewardChooseAck);
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnGuildInstancePassRewardChooseReq(this.InstanceID, this.Index);
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnGuildInstancePassRewardChooseAck -= new Action<GuildInstancePassRewardChooseAck>(this.OnGuildInstancePassRewardChooseAck);
            base.UnregisterNetworkEvent();
        }

        private void OnGuildInstancePassRewardChooseAck(GuildInstancePassRewardChooseAck ack)
        {
            this.Result = ack.Result;
            this.isSuccess = ack.Result == 0;
            base.Stop();
        }
    }
}
