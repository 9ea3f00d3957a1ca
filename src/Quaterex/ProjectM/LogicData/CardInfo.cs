/*
 * Models one card for game logic. After InitializeWithInstanceData resolves its table rows through
 * LogicDataHelper.ConfigDataLoader, the Attack and HPMax getters rebuild level stats from the
 * growth template and scale them by evolution and overfly rates. They then add acupoint bonuses,
 * cached equipment and martial-art sums, and a share of the accompanying card. RecalcIfDirty
 * refreshes those caches lazily, so any change to what the card wears must set the matching dirty
 * flag. UpdateCardLink has to be called again when the team or the worn items change.
 */
using System.Collections.Generic;
using Quaterex.ProjectM.Config;

namespace Quaterex.ProjectM.LogicData
{
    /// <summary>
    /// One card: its instance state, the table rows it points to, what it wears and its stats.
    /// Attack and HPMax follow Level, EvolutionLevel and OverFlyLevel on every read; the equipment
    /// and martial-art bonuses are cached until their dirty flag is set.
    /// </summary>
    public class CardInfo
    {
        public ulong CardInstanceId { get; set; }
        public int CardId { get; private set; }
        public ushort Level { get; set; }
        public int Exp { get; set; }
        public ushort EvolutionLevel { get; set; }
        public ushort OverFlyLevel { get; set; }
        public int XueweiId { get; set; }

        public ConfCardInfo ConfCardInfo { get; private set; }
        public ConfAvatarInfo ConfAvatarInfo { get; private set; }
        public ConfActiveSkillInfo ConfActiveSkillInfo { get; private set; }
        public ConfCardProfessionInfo ConfCardProfessionInfo { get; private set; }
        public List<ConfPassiveSkillInfo> ConfPassiveSkillInfoList { get; private set; }

        /// <summary>
        /// Fixed-size slots, where an empty slot is null. Writing a slot directly needs
        /// SetEquipDirtyFlag before the next stat read.
        /// </summary>
        public EquipInfo[] CardEquipList = new EquipInfo[ConstDefine.CardEquipMax];
        public KongfuInfo[] CardKongfuList = new KongfuInfo[ConstDefine.CardKongfuMax];
        public CardInfo AccompanyCardInfo { get; private set; }

        // Active links: card links whose cards are all in the team; equip and kongfu links in step
        // with the config lists (for every card, in the team or not), null where the linked item is
        // not worn.
        public List<ConfCardLinkInfo> m_CardCardlinkList = new List<ConfCardLinkInfo>();
        public List<CardInfoEquipLink> m_EquiplinkList = new List<CardInfoEquipLink>();
        public List<CardInfoKongfuLink> m_KongfulinkList = new List<CardInfoKongfuLink>();

        /// <summary>
        /// These start dirty so the first stat read computes the sums.
        /// </summary>
        private bool m_EquipDirty = true;
        private bool m_KongfuDirty = true;
        private int m_EquipHP, m_EquipAttack, m_KongfuHP, m_KongfuAttack;

        public CardInfo(ushort cardId)
        {
            // Level starts at 1, where the growth template adds nothing.
            CardId = cardId;
            Level = 1;
        }

        /// <summary>
        /// Must run before Attack, HPMax or UpdateCardLink, all of which read ConfCardInfo.
        /// </summary>
        public void InitializeWithInstanceData()
        {
            IConfigDataLoader loader = LogicDataHelper.ConfigDataLoader;
            ConfCardInfo = loader.GetCardInfo(CardId);
            ConfAvatarInfo = loader.GetAvatarInfo(ConfCardInfo.AvatarInfoId);
            ConfActiveSkillInfo = loader.GetActiveSkillInfo(ConfCardInfo.ActiveSkillId);
            ConfCardProfessionInfo = loader.GetCardProfessionInfo(ConfCardInfo.ProfessionType);
            ConfPassiveSkillInfoList = new List<ConfPassiveSkillInfo>();
            foreach (int id in ConfCardInfo.PassiveSkillIds)
            {
                ConfPassiveSkillInfoList.Add(loader.GetPassiveSkillInfo(id));
            }
            // With a null team list no card-card link is active; equip and kongfu links reflect
            // what is worn at this moment.
            UpdateCardLink(null);
        }

        public int Attack
        {
            get
            {
                RecalcIfDirty();
                ConfPropertiesGrowsTemplate grows = LogicDataHelper.ConfigDataLoader.GetPropertiesGrowsTemplate(ConfCardInfo.PropertiesGrowsTemplateId);
                // Example: InitPropertiesAttack 100, PropertiesAttackGrows 10 and Level 5 give 100
                // + 10 * 4 = 140. A growth rate of 10500 turns this into 140 * 10500 / 10000 = 147
                // before the flat bonuses are added.
                long value = ConfCardInfo.InitPropertiesAttack + (grows == null ? 0 : grows.PropertiesAttackGrows * (Level - 1));
                // Only the level-based part is scaled; acupoint, equipment, martial-art and
                // accompany bonuses are added unscaled.
                return (int)(value * GetGrowthRate() / 10000) + CalcPropertiesFromXueWei(PropertiesId.ADDITION_SSPRITE_ATK_MAXVALUE)
                    + m_EquipAttack + m_KongfuAttack + AccompanyTransfer(true);
            }
        }

        public int HPMax
        {
            get
            {
                RecalcIfDirty();
                ConfPropertiesGrowsTemplate grows = LogicDataHelper.ConfigDataLoader.GetPropertiesGrowsTemplate(ConfCardInfo.PropertiesGrowsTemplateId);
                long value = ConfCardInfo.InitPropertiesHP + (grows == null ? 0 : grows.PropertiesHPGrows * (Level - 1));
                return (int)(value * GetGrowthRate() / 10000) + CalcPropertiesFromXueWei(PropertiesId.ADDITION_SSPRITE_HP_MAXVALUE)
                    + m_EquipHP + m_KongfuHP + AccompanyTransfer(false);
            }
        }

        public int FightPower
        {
            // Each getter recomputes in full; for Attack 147 and HPMax 1000 this gives 294 + 200 =
            // 494.
            get { return Attack * 2 + HPMax / 5; }
        }

        // Evolution and overfly levels raise the level-based values by their rates, in 1/10000.
        private long GetGrowthRate()
        {
            // 10000 is the unscaled rate; a missing evolution or overfly row adds nothing.
            long rate = 10000;
            ConfCardEvolutionLevelInfo evolution = LogicDataHelper.ConfigDataLoader.GetCardEvolutionLevelInfo(EvolutionLevel);
            if (evolution != null)
            {
                rate += evolution.PropertiesAddRate;
            }
            ConfCardOverFlyLevelInfo overFly = LogicDataHelper.ConfigDataLoader.GetCardOverFlyLevelInfo(OverFlyLevel);
            if (overFly != null)
            {
                rate += overFly.PropertiesAddRate;
            }
            return rate;
        }

        // The accompanying card hands over a share of its own stats, at its evolution level's rate.
        private int AccompanyTransfer(bool attack)
        {
            if (AccompanyCardInfo == null)
            {
                return 0;
            }
            ConfCardEvolutionLevelInfo evolution = LogicDataHelper.ConfigDataLoader.GetCardEvolutionLevelInfo(AccompanyCardInfo.EvolutionLevel);
            if (evolution == null)
            {
                return 0;
            }
            // Uses the accompanying card's full Attack or HPMax, its own bonuses included, with
            // the product taken in long. For example, 200 at AccompanyTransferRate 1500 gives 200
            // * 1500 / 10000 = 30.
            return (int)((long)(attack ? AccompanyCardInfo.Attack : AccompanyCardInfo.HPMax) * evolution.AccompanyTransferRate / 10000);
        }

        /// <summary>
        /// Sums the given property over every opened acupoint (ids up to XueweiId), and over the
        /// meridians completed by their last acupoint.
        /// </summary>
        public int CalcPropertiesFromXueWei(PropertiesId id)
        {
            int result = 0;
            // No acupoint has been opened yet, so no lookup is done.
            if (XueweiId <= 0)
            {
                return 0;
            }
            foreach (ConfCardJinMaiChongXueInfo info in LogicDataHelper.ConfigDataLoader.GetAllCardJinMaiChongXueInfo(XueweiId))
            {
                if (info.XueWeiPropertiesId == id)
                {
                    result += info.XueWeiPropertiesValue;
                }
                // An entry that ends its meridian can add both its own value and the meridian's
                // value when both use this property.
                if (info.IsLastInJinMai == 1 && info.JinMaiPropertiesId == id)
                {
                    result += info.JinMaiPropertiesValue;
                }
            }
            return result;
        }

        public void InitCardEquip(EquipInfo[] equips)
        {
            // A fresh array, so the caller's array is not kept; extra entries are dropped and
            // missing ones stay null. Links are not refreshed here, so call UpdateCardLink
            // afterwards.
            CardEquipList = new EquipInfo[ConstDefine.CardEquipMax];
            for (int i = 0; i < equips.Length && i < CardEquipList.Length; i++)
            {
                CardEquipList[i] = equips[i];
            }
            SetEquipDirtyFlag();
        }

        public void InitCardKongfu(KongfuInfo[] kongfus)
        {
            CardKongfuList = new KongfuInfo[ConstDefine.CardKongfuMax];
            for (int i = 0; i < kongfus.Length && i < CardKongfuList.Length; i++)
            {
                CardKongfuList[i] = kongfus[i];
            }
            SetKongfuDirtyFlag();
        }

        public void InitAccompanyCard(CardInfo card)
        {
            AccompanyCardInfo = card;
        }

        /// <summary>
        /// nameIdList holds the NameIds of the cards in the team. Equip and kongfu links follow what
        /// this card wears now.
        /// </summary>
        public void UpdateCardLink(List<int> nameIdList)
        {
            m_CardCardlinkList.Clear();
            foreach (int linkId in ConfCardInfo.CardLink)
            {
                ConfCardLinkInfo link = LogicDataHelper.ConfigDataLoader.GetCardLinkInfo(linkId);
                // A card link is active only when every NameId it lists is among the team's
                // NameIds; a null team activates none.
                if (link != null && nameIdList != null && link.NameIdList.TrueForAll(nameIdList.Contains))
                {
                    m_CardCardlinkList.Add(link);
                }
            }
            m_EquiplinkList.Clear();
            foreach (CardInfoEquipLink link in ConfCardInfo.EquipLink)
            {
                bool worn = System.Array.Exists(CardEquipList, e => e != null && e.EquipId == link.EquipId);
                // Null keeps the slot, so index i here matches entry i of ConfCardInfo.EquipLink.
                m_EquiplinkList.Add(worn ? link : null);
            }
            m_KongfulinkList.Clear();
            foreach (CardInfoKongfuLink link in ConfCardInfo.KongfuLink)
            {
                bool worn = System.Array.Exists(CardKongfuList, k => k != null && k.KongfuId == link.KongfuId);
                m_KongfulinkList.Add(worn ? link : null);
            }
        }

        public void SetEquipDirtyFlag()
        {
            m_EquipDirty = true;
        }

        public void SetKongfuDirtyFlag()
        {
            m_KongfuDirty = true;
        }

        /// <summary>
        /// Forces both sums to be rebuilt now rather than at the next stat read.
        /// </summary>
        public void RecalcChachedProperties()
        {
            SetEquipDirtyFlag();
            SetKongfuDirtyFlag();
            RecalcIfDirty();
        }

        private void RecalcIfDirty()
        {
            // Each sum is recomputed from the current slots only when its flag is set.
            if (m_EquipDirty)
            {
                m_EquipHP = m_EquipAttack = 0;
                foreach (EquipInfo e in CardEquipList)
                {
                    if (e != null)
                    {
                        m_EquipHP += e.HPAdd;
                        m_EquipAttack += e.AttackAdd;
                    }
                }
                m_EquipDirty = false;
            }
            if (m_KongfuDirty)
            {
                m_KongfuHP = m_KongfuAttack = 0;
                foreach (KongfuInfo k in CardKongfuList)
                {
                    if (k != null)
                    {
                        // A martial art contributes its enhance value plus its reform value for
                        // that property.
                        m_KongfuHP += k.GetEnhancePropertiesById(PropertiesId.HP) + k.GetReformPropertiesById(PropertiesId.HP);
                        m_KongfuAttack += k.GetEnhancePropertiesById(PropertiesId.Attack) + k.GetReformPropertiesById(PropertiesId.Attack);
                    }
                }
                m_KongfuDirty = false;
            }
        }

        public void LeaveBattleTeam()
        {
            // Empties every slot and drops the accompanying card, then refreshes links and caches.
            // All equip and kongfu links become null, and those bonuses fall to zero.
            CardEquipList = new EquipInfo[ConstDefine.CardEquipMax];
            CardKongfuList = new KongfuInfo[ConstDefine.CardKongfuMax];
            AccompanyCardInfo = null;
            UpdateCardLink(null);
            RecalcChachedProperties();
        }
    }
}
