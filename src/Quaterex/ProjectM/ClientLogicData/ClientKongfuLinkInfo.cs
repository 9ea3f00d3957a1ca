/*
 * Pairs a card config entry with one of its kongfu link entries and resolves the linked card's
 * icon from the card-picture config at construction.
 */
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.LogicData;

namespace Quaterex.ProjectM.ClientLogicData
{
    /// <summary>
    /// 武功连接关系，以客户端卡牌配置出发，如果武功被此卡牌包含，则认为连接
    /// </summary>
    public class ClientKongfuLinkInfo
    {
        public ClientKongfuLinkInfo(ConfCardInfo cardInfo, CardInfoKongfuLink link)
        {
            this.LinkedCard = cardInfo;
            this.ConfKongfuLink = link;

            ConfCardPictureInfo confCardPictureInfo = LogicDataHelper.ConfigDataLoader.GetCardPictureInfo(LinkedCard.CardPictureId);
            if (null != confCardPictureInfo)
            {
                // Uses IconRes, where the equipment link uses BookIconRes; a missing picture
                // config leaves LinkCardIconRes null.
                this.LinkCardIconRes = confCardPictureInfo.IconRes;
            }
        }

        public CardInfoKongfuLink ConfKongfuLink { get; private set; }
        /// <summary>
        /// 卡牌配置信息
        /// </summary>
        public ConfCardInfo LinkedCard { get; private set; }
        /// <summary>
        /// 武功链接的卡牌对应的图标
        /// </summary>
        public string LinkCardIconRes { get; private set; }
    }
}
