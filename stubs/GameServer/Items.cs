// Stand-in for the game server: using the items of the bag: strength and energy restores, chests and their
// keys, from the Item and StaticBox tables.
using System.Collections.Generic;
using System.Linq;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Protocol;

namespace GameServerStub
{
    public partial class GameServer
    {
        /// <summary>
        /// Uses ItemNum of the item: a restore adds UseParam strength or energy each; a chest (with its key,
        /// or a key with its chest) gives the chest's StaticBox each time. The ack has no result: a use the
        /// state can't satisfy gets no answer, and the client's request runs out of time.
        /// </summary>
        private IEnumerable<object> Answer(ItemUseReq req)
        {
            ConfItem item = Data.GetItemInfo(req.ItemId);
            uint num = req.ItemNum;
            if (item == null || num == 0 || ItemCount(req.ItemId) < num)
            {
                return Refused(req, "too few of the item");
            }
            var replies = new List<object>();
            var ack = new ItemUseAck();
            switch (item.UseFunId)
            {
                case ItemUseFunctionType.ItemUseFunctionTypeBuyStamina:
                    replies.Add(TakeItem(item.ID, num));
                    Info.Strength += item.UseParam * (int)num;
                    replies.Add(StrengthEnergy());
                    break;
                case ItemUseFunctionType.ItemUseFunctionTypeBuyRes:
                    replies.Add(TakeItem(item.ID, num));
                    Info.Energy += item.UseParam * (int)num;
                    replies.Add(StrengthEnergy());
                    break;
                case ItemUseFunctionType.ItemUseFunctionTypeOpenBox:
                case ItemUseFunctionType.ItemUseFunctionTypeBuyChest:
                case ItemUseFunctionType.ItemUseFunctionTypeKey:
                    bool isKey = item.UseFunId == ItemUseFunctionType.ItemUseFunctionTypeKey;
                    ConfItem box = isKey ? Data.GetItemInfo(item.NeedItemId) : item;
                    int other = item.NeedItemId;
                    ConfStaticBox content = box == null ? null : Data.GetStaticBoxInfo(box.UseParam);
                    if (content == null || (other != 0 && ItemCount(other) < num))
                    {
                        return Refused(req, "no chest content or too few of item " + other);
                    }
                    replies.Add(TakeItem(item.ID, num));
                    if (other != 0)
                    {
                        replies.Add(TakeItem(other, num));
                    }
                    ack.ItemList.AddRange(content.Content.Select(c => new ProDropItemInfo { Type = (int)c.Type, Id = c.Id, Num = c.Num * num }));
                    replies.AddRange(Give(ack.ItemList));
                    break;
                default:
                    return Refused(req, "the item has no use here");
            }
            replies.Add(ack);
            return replies;
        }

        private static IEnumerable<object> Refused(object req, string why)
        {
            System.Console.Error.WriteLine("GameServer: " + req.GetType().Name + " refused: " + why);
            return new object[0];
        }
    }
}
