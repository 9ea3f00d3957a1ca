// Stand-in for the game server: the share's handler. A share that the platform reported done earns the game
// money that ConfigableConst CONFIG_CONSTANTS_ID_170 names.
using System.Collections.Generic;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Protocol;

namespace GameServerStub
{
    public partial class GameServer
    {
        private IEnumerable<object> Answer(FaceBookShareReq req)
        {
            var reward = new ProDropItemInfo
            {
                Type = (int)ItemType.GAMEMONEY,
                Num = (uint)Data.GetConfigableConst(ConfigableConstId.CONFIG_CONSTANTS_ID_170).Value,
            };
            var ack = new FaceBookShareAck();
            ack.ItemGet.Add(reward);
            var replies = Give(ack.ItemGet);
            replies.Add(ack);
            return replies;
        }
    }
}
