/*
 * Pairs an item's config record, looked up by id at construction, with a held count, and checks
 * whether the item can be used. CheckUseable returns 0 when usable, 1 when an OpenBox item's
 * required item is not held, and 2 for the same case on a UseKey item. GetReasonOfCheckUseable
 * turns those codes into localized messages, and returns an empty string for 0 or any other code.
 */
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;

namespace Quaterex.ProjectM.ClientLogicData
{
    public class ClientItemInfo
    {
        public ClientItemInfo(int itemId, uint count)
        {
            confItem = LogicDataHelper.ConfigDataLoader.GetItemInfo(itemId);
            Count = count;
        }

        public ConfItem confItem { get; private set; }
        public uint Count { get; set; }

        /// <summary>
        /// Every use function other than GetItem counts as usable.
        /// </summary>
        public bool IsUseable()
        {
            return confItem.UseFunId != ItemUseFunctionType.GetItem;
        }

        /// <summary>
        /// Only OpenBox and UseKey have a condition; all other use functions return 0.
        /// </summary>
        public int CheckUseable(int count)
        {
            PlayerContext playerContext = GameClient.instance.playerContext;
            int retVal = 0;
            switch (confItem.UseFunId)
            {
                case ItemUseFunctionType.OpenBox:
                    if (playerContext.GetItemCountById(confItem.NeedItemId) == 0)
                    {
                        retVal = 1;
                    }
                    break;
                case ItemUseFunctionType.UseKey:
                    if (playerContext.GetItemCountById(confItem.NeedItemId) == 0)
                    {
                        retVal = 2;
                    }
                    break;
            }
            return retVal;
        }

        public string GetReasonOfCheckUseable(int retOfCheckUseable)
        {
            string retStr = string.Empty;
            switch (retOfCheckUseable)
            {
                case 1:
                    retStr = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("ItemListUI_UseNeedKey").Value;
                    break;
                case 2:
                    retStr = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("ItemListUI_UseNeedBox").Value;
                    break;
                default:
                    break;
            }
            return retStr;
        }

    }
}
