/*
 * Pairs a card config entry with one of its equipment link entries and resolves the linked card's
 * BookIconRes from the card-picture config at construction.
 */
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.LogicData;

namespace Quaterex.ProjectM.ClientLogicData
{
    /// <summary>
    /// 装备连接关系，以客户端卡牌配置出发，如果装备被此卡牌包含，则认为连接
    /// </summary>
    public class ClientEquipLinkInfo
    {
        public ClientEquipLinkInfo(ConfCardInfo cardInfo, CardInfoEquipLink link)
        {
            this.LinkedCard = cardInfo;
            this.ConfEquipLink = link;

            ConfCardPictureInfo confCardPictureInfo = LogicDataHelper.ConfigDataLoader.GetCardPictureInfo(LinkedCard.CardPictureId);
            // If no picture config exists for the card, LinkCardIconRes stays null.
            if (null != confCardPictureInfo)
            {
                this.LinkCardIconRes = confCardPictureInfo.BookIconRes;
            }
        }

        public CardInfoEquipLink ConfEquipLink { get; private set; }
        /// <summary>
        /// 卡牌配置信息
        /// </summary>
        public ConfCardInfo LinkedCard { get; private set; }
        /// <summary>
        /// 装备链接的卡牌对应的图标
        /// </summary>
        public string LinkCardIconRes { get; private set; }
    }
}
