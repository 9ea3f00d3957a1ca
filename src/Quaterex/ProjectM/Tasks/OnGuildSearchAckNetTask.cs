/*
 * Sends a guild search string through playerContext and stops when the GuildSearchAck arrives,
 * marking success without reading the ack. The task exposes no result of its own; after a
 * successful run, GuildListAndCreateUITak redraws its list from playerContext.GuildCtx.
 */
namespace Quaterex.ProjectM.Tasks
{
    using Quaterex.ProjectM.Core;
    using Quaterex.ProjectM.Protocol;
    using System;

    internal class OnGuildSearchAckNetTask : NetworkTransactionTask
    {
        private string _strSearch;

        public OnGuildSearchAckNetTask(string strSearch) : base(typeof(OnGuildSearchAckNetTask).Name, 0, 8f, false)
        {
            this._strSearch = strSearch;
        }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnGuildSearchAck += new Action<GuildSearchAck>(this.OnGuildSearchAck);
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnGuildSearchReq(this._strSearch);
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnGuildSearchAck -= new Action<GuildSearchAck>(this.OnGuildSearchAck);
            base.UnregisterNetworkEvent();
        }

        private void OnGuildSearchAck(GuildSearchAck ack)
        {
            this.isSuccess = true;
            base.Stop();
        }
    }
}
