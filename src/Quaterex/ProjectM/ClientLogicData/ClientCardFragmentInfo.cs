/*
 * Wraps a card's fragment-collection state for the client: the collected count comes either from a
 * protocol record or starts at zero from a card config entry. The card and card-picture config
 * entries are looked up once at construction. Name, required count and star values are read from
 * the card config on each access, and IsCombineable compares the collected count against the
 * required count.
 */
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Protocol;

namespace Quaterex.ProjectM.ClientLogicData
{
    /// <summary>
    /// 卡牌碎片信息
    /// </summary>
    public class ClientCardFragmentInfo
    {
        public ClientCardFragmentInfo(ProCardFragmentInfo proInfo)
        {
            this.CardId = proInfo.CardId;
            this.CurrCount = proInfo.CollectCount;

            // The card config must be fetched first, because the picture lookup on the next line
            // needs its CardPictureId.
            this.confCardInfo = LogicDataHelper.ConfigDataLoader.GetCardInfo(proInfo.CardId);
            this.confCardPictureInfo = LogicDataHelper.ConfigDataLoader.GetCardPictureInfo(this.confCardInfo.CardPictureId);
        }

        public ClientCardFragmentInfo(ConfCardInfo cardInfo)
        {
            this.CardId = cardInfo.CardId;
            // Built from config alone, the fragment starts with nothing collected.
            this.CurrCount = 0;

            this.confCardInfo = cardInfo;
            this.confCardPictureInfo = LogicDataHelper.ConfigDataLoader.GetCardPictureInfo(this.confCardInfo.CardPictureId);
        }

        public ConfCardInfo confCardInfo { get; private set; }
        public ConfCardPictureInfo confCardPictureInfo { get; private set; }

        /// <summary>
        /// 卡牌ID
        /// </summary>
        public int CardId { get; private set; }

        /// <summary>
        /// 卡牌名称
        /// </summary>
        public string CardName
        {
            get
            {
                return confCardInfo.CharacterName;
            }
        }

        /// <summary>
        /// 当前收集数量
        /// </summary>
        public uint CurrCount { get; set; }
        /// <summary>
        /// 合成需要数量
        /// </summary>
        public int CombineCount
        {
            get
            {
                return (int)confCardInfo.FragmentCount;
            }
        }
        public int Star
        {
            get
            {
                return confCardInfo.Star;
            }
        }
        public int SubStar
        {
            get
            {
                return confCardInfo.SubStar;
            }
        }

        internal bool IsCombineable()
        {
            // CurrCount is uint and CombineCount is int, so both widen to long for the comparison;
            // with a FragmentCount of 30, holding 30 returns true and holding 29 returns false.
            return CurrCount >= CombineCount;
        }
    }
}
