using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.Protocol;
using System;
using System.Collections.Generic;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// The guild prayer: DoNetworkBeforeSetup fetches the prayer info before the caller goes on.
    /// The screen shows the prayers left and bought today.
    /// </summary>
    public class GuildPrayUITask : CommonScreenUITask
    {
        public GuildPrayUITask() : base(typeof(GuildPrayUITask).Name)
        {
        }

        /// <summary>
        /// Asks the server for the prayer info; its answer (kept in GuildCtx) runs setup(srcTask).
        /// </summary>
        public static void DoNetworkBeforeSetup(UITaskBase srcTask, Action<UITaskBase> setup)
        {
            PlayerContext ctx = GameClient.instance.playerContext;
            Action<GuildPrayInfoAck> onAck = null;
            onAck = ack =>
            {
                ctx.EventOnGuildPrayAck -= onAck;
                setup(srcTask);
            };
            ctx.EventOnGuildPrayAck += onAck;
            ctx.OnGuildPrayInfoReq();
        }

        protected override void CollectLines(List<string> lines)
        {
            PlayerContext ctx = GameClient.instance.playerContext;
            lines.Add(Text("GuildPray_CountLeft", "Prayers left {0}, bought today {1}", ctx.GuildCtx.releasePrayBuyCount, ctx.GuildCtx.todayPrayBuyCount));
        }
    }
}
