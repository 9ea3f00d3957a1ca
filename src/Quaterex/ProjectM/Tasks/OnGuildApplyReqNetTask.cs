/*
 * Sends a join application for one guild ID and reports the server's answer. RegisterNetworkEvent
 * subscribes OnGuildApplyAck to playerContext, StartNetWorking sends the request, and the ack sets
 * isSuccess (true only for Result 0), copies Result and stops the task. UnregisterNetworkEvent
 * removes the handler. GuildListAndCreateUITak maps the nonzero codes to tips.
 */
namespace Quaterex.ProjectM.Tasks
{
    using Quaterex.ProjectM.Core;
    using Quaterex.ProjectM.Protocol;
    using System;

    internal class OnGuildApplyReqNetTask : NetworkTransactionTask
    {
        public int Result;
        private string _guildID;

        public OnGuildApplyReqNetTask(string guildID) : base(typeof(OnGuildApplyReqNetTask).Name, 0, 8f, false)
        {
            this._guildID = guildID;
        }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnGuildApplyAck += new Action<GuildApplyAck>(this.OnGuildApplyAck);
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnGuildApplyReq(this._guildID);
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnGuildApplyAck -= new Action<GuildApplyAck>(this.OnGuildApplyAck);
            base.UnregisterNetworkEvent();
        }

        private void OnGuildApplyAck(GuildApplyAck ack)
        {
            this.isSuccess = ack.Result == 0;
            this.Result = ack.Result;
            base.Stop();
        }
    }
}
