/*
 * Sends a create-guild request with the chosen name and records the answer. RegisterNetworkEvent
 * subscribes OnGuildCreateAck to playerContext before StartNetWorking sends OnGuildCreateReq, and
 * the ack copies Result, sets isSuccess only when it is 0 and stops the task. Removing the handler
 * with a new Action over the same method works because C# delegates compare equal by target and
 * method.
 */
namespace Quaterex.ProjectM.Tasks
{
    using Quaterex.ProjectM.Core;
    using Quaterex.ProjectM.Protocol;
    using System;

    internal class OnGuildCreateReqNetTask : NetworkTransactionTask
    {
        public int Result;
        private string _guildName;

        public OnGuildCreateReqNetTask(string guildName) : base(typeof(OnGuildCreateReqNetTask).Name, 0, 8f, false)
        {
            this._guildName = guildName;
        }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnGuildCreateAck += new Action<GuildCreateAck>(this.OnGuildCreateAck);
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnGuildCreateReq(this._guildName);
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnGuildCreateAck -= new Action<GuildCreateAck>(this.OnGuildCreateAck);
            base.UnregisterNetworkEvent();
        }

        private void OnGuildCreateAck(GuildCreateAck ack)
        {
            this.isSuccess = ack.Result == 0;
            this.Result = ack.Result;
            base.Stop();
        }
    }
}
