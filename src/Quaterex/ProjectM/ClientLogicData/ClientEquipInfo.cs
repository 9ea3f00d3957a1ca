/*
 * Extends the base equipment record with client-side state: whether and by which card it is worn,
 * the game money spent on enhancement, and the reform count and reform bonuses. Instances are
 * built from a protocol record, which marks itself as its own server record, or copied from
 * another instance, which shares the source's server record. The property methods combine config
 * base values, per-level growth and reform bonuses; the Check methods return numeric codes that
 * the matching GetReason methods turn into string-table text; GetLinkList builds and caches, per
 * equip id, the cards whose config links to that equipment.
 */
using System.Collections.Generic;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Protocol;

namespace Quaterex.ProjectM.ClientLogicData
{
    public class ClientEquipInfo : EquipInfo
    {
        /// <summary>
        /// 是否被装备着
        /// </summary>
        public bool IsEquip;

        /// <summary>
        /// 当前所属卡牌
        /// </summary>
        public ClientCardInfo OwnerCard;

        /// <summary>
        /// 玩家使用的游戏币经验强化的消耗(用玩家身上的游戏币强化)
        /// </summary>
        public uint EnhanceGameMoney { get; set; }

        /// <summary>
        /// 已经洗砺过的次数
        /// </summary>
        public uint ReformCount { get; set; }

        /// <summary>
        /// 星级
        /// </summary>
        public int Star { get { return ConfEquipInfo.Star; } }

        /// <summary>
        /// 副星级
        /// </summary>
        public int SubStar { get { return ConfEquipInfo.SubStar; } }

        public EquipSubType EquipType { get { return ConfEquipInfo.SubType; } }

        /// <summary>
        /// 装备出售价格
        /// </summary>
        public int SellMoney
        {
            get
            {
                // Sale price is the config price plus all game money spent enhancing, so a price
                // of 500 with 1200 spent sells for 1700.
                return (int)(ConfEquipInfo.Price + EnhanceGameMoney);
            }
        }

        /// <summary>
        /// Copies the enhancement money, reform count and reform bonuses; IsEquip and OwnerCard are
        /// not copied, so the copy starts unworn with no owner.
        /// </summary>
        public ClientEquipInfo(ClientEquipInfo equip)
            : base(equip.InstanceId, equip.EquipId, equip.EnhanceLevel, null)
        {
            this.EnhanceGameMoney = equip.EnhanceGameMoney;
            this.ReformCount = equip.ReformCount;

            if (equip.ReformInfo != null)
            {
                // A new EquipReformPropertyInfo is created so later changes to the copy's reform
                // values leave the source's untouched; when the source has no reform data this
                // step is skipped.
                this.ReformInfo = new EquipReformPropertyInfo();
                this.ReformInfo.HP = equip.ReformInfo.HP;
                this.ReformInfo.Attack = equip.ReformInfo.Attack;
                this.ReformInfo.DamageRecvAdd = equip.ReformInfo.DamageRecvAdd;
                this.ReformInfo.DamageAdd = equip.ReformInfo.DamageAdd;
            }
            // ServerEquip points at the source equipment's server instance, not at this copy.
            this.ServerEquip = equip.ServerEquip;
        }

        public ClientEquipInfo(ProEquipInfo proInfo)
            : base(proInfo.InstanceId, proInfo.EquipId, proInfo.EnhanceLevel, null)
        {
            this.EnhanceGameMoney = proInfo.EnhanceGameMoney;
            this.ReformCount = proInfo.ReformCount;

            if (proInfo.ReformInfo != null)
            {
                this.ReformInfo = new EquipReformPropertyInfo();
                this.ReformInfo.HP = proInfo.ReformInfo.HP;
                this.ReformInfo.Attack = proInfo.ReformInfo.Attack;
                this.ReformInfo.DamageRecvAdd = proInfo.ReformInfo.DamageRecvAdd;
                this.ReformInfo.DamageAdd = proInfo.ReformInfo.DamageAdd;
            }
            // An instance built from protocol data is the server record itself; copies made with
            // the other constructor keep pointing here.
            this.ServerEquip = this;
        }

        /// <summary>
        /// 装备id和连接信息的映射表
        /// </summary>
        private static Dictionary<int, List<ClientEquipLinkInfo>> EquipLinkMap = new Dictionary<int, List<ClientEquipLinkInfo>>();

        #region public方法
        /// <summary>
        /// 装备是否被装备
        /// </summary>
        public bool IsEquiped()
        {
            return IsEquip;
        }

        /// <summary>
        /// 装备的所有者，如果没被装备则返回null
        /// </summary>
        public ClientCardInfo GetOwner()
        {
            return OwnerCard;
        }

        /// <summary>
        /// Returns the string-table name for the three equipment subtypes; any other subtype
        /// returns null, so callers must handle a missing name.
        /// </summary>
        internal string GetTypeName()
        {
            switch (this.ConfEquipInfo.SubType)
            {
                case EquipSubType.EST_Weapon:
                    return LogicDataHelper.ConfigDataLoader.GetStringTableInfo("Weapon", "ST:Weapon").Value;
                case EquipSubType.EST_Armor:
                    return LogicDataHelper.ConfigDataLoader.GetStringTableInfo("Armor", "ST:Armor").Value;
                case EquipSubType.EST_Jewelry:
                    return LogicDataHelper.ConfigDataLoader.GetStringTableInfo("Jewelry", "ST:Jewelry").Value;
                default:
                    return null;
            }
        }

        /// <summary>
        /// 获得装备下一强化等级的属性值
        /// </summary>
        /// <returns></returns>
        public int GetPropertiesByIdForNextEnhanceLevel(PropertiesId propertiesId)
        {
            int result = 0;
            // Uses the level after one more enhancement: with InitPropertiesHP 100,
            // PropertiesHPGrows 10 and EnhanceLevel 4, HP is 100 + 10 * 5 = 150, plus any reform
            // HP.
            uint nextEnhanceLevel = EnhanceLevel + 1;
            switch (propertiesId)
            {
                case PropertiesId.PROP_HP:
                    result = (ConfEquipInfo.InitPropertiesHP + GrowsTemplateConf.PropertiesHPGrows * (int)nextEnhanceLevel);
                    if (ReformInfo != null)
                    {
                        result += ReformInfo.HP;
                    }
                    break;
                case PropertiesId.PROP_ATTACK:
                    result = ConfEquipInfo.InitPropertiesAttack + GrowsTemplateConf.PropertiesAttackGrows * (int)nextEnhanceLevel;
                    if (ReformInfo != null)
                    {
                        result += ReformInfo.Attack;
                    }
                    break;
                case PropertiesId.PROP_DAMAGE_RECVADD:
                    // The two damage properties have no per-level growth, so only reform bonuses
                    // contribute and the result is 0 without ReformInfo.
                    result = 0;
                    if (ReformInfo != null)
                    {
                        result += ReformInfo.DamageRecvAdd;
                    }
                    break;
                case PropertiesId.PROP_DAMAGE_ADD:
                    result = 0;
                    if (ReformInfo != null)
                    {
                        result += ReformInfo.DamageAdd;
                    }
                    break;
                // Property ids not listed above return 0.
                default:
                    break;
            }
            return result;
        }

        /// <summary>
        /// 获得装备强化消耗游戏币
        /// </summary>
        /// <returns></returns>
        public int GetEnhanceCost()
        {
            // The cost row is chosen by the current enhancement level, and its GameMoney list is
            // indexed by star, with star 1 at position 0.
            ConfEquipEnhanceCost costConf = LogicDataHelper.ConfigDataLoader.GetEquipEnhanceCost((int)EnhanceLevel);

            // Returns 0 when no cost row exists for this level or the list is shorter than the
            // star count; a 3-star item needs at least 3 entries and reads the one at index 2.
            if (costConf != null && costConf.GameMoney.Count >= Star)
            {
                return costConf.GameMoney[Star - 1];
            }
            return 0;
        }

        /// <summary>
        /// 获得装备基础的属性值（但是没有任何其他加成）
        /// </summary>
        /// <param name="propertiesId"></param>
        /// <returns></returns>
        public int GetPropertiesByIdForWithOutReform(PropertiesId propertiesId)
        {
            int result = 0;

            switch (propertiesId)
            {
                case PropertiesId.PROP_HP:
                    // Same formula as the next-level method but at the current EnhanceLevel and
                    // with no reform bonus, so the damage properties give 0 here.
                    result = ConfEquipInfo.InitPropertiesHP + GrowsTemplateConf.PropertiesHPGrows * (int)EnhanceLevel;
                    break;
                case PropertiesId.PROP_ATTACK:
                    result = ConfEquipInfo.InitPropertiesAttack + GrowsTemplateConf.PropertiesAttackGrows * (int)EnhanceLevel;
                    break;
                case PropertiesId.PROP_DAMAGE_RECVADD:
                    break;
                case PropertiesId.PROP_DAMAGE_ADD:
                    break;
                default:
                    break;
            }
            return result;
        }

        /// <summary>
        /// 只是获得装备的洗砺属性值
        /// </summary>
        /// <param name="propertiesId"></param>
        /// <returns></returns>
        public int GetPropertiesByIdForOnlyReform(PropertiesId propertiesId)
        {
            int result = 0;
            // Without reform data every property reads 0.
            if (ReformInfo == null)
            {
                return 0;
            }

            switch (propertiesId)
            {
                case PropertiesId.PROP_HP:
                    result += ReformInfo.HP;
                    break;
                case PropertiesId.PROP_ATTACK:
                    result += ReformInfo.Attack;
                    break;
                case PropertiesId.PROP_DAMAGE_RECVADD:
                    result += ReformInfo.DamageRecvAdd;
                    break;
                case PropertiesId.PROP_DAMAGE_ADD:
                    result += ReformInfo.DamageAdd;
                    break;
                default:
                    break;
            }

            return result;
        }

        /// <summary>
        /// 获得洗练属性的极限值
        /// </summary>
        public int GetMaxPropertiesByIdForReform(PropertiesId propertiesId)
        {
            int result = 0;
            // The reform caps come from the template named by the equip config; a missing template
            // yields 0 for every property.
            ConfEquipReformTemplate conf = LogicDataHelper.ConfigDataLoader.GetEquipReformTemplate(ConfEquipInfo.ReformTemplateId);

            if (conf == null)
            {
                return 0;
            }
            // Caps grow in steps: by integer division, EnhanceLevel 25 with GrowupInterval 10
            // gives times 2, so the HP cap is HPMaxInit + 2 * HPMaxGrows, and levels 20 to 29
            // share that cap.
            int times = (int)(EnhanceLevel) / conf.GrowupInterval;

            switch (propertiesId)
            {
                case PropertiesId.PROP_HP:
                    result += conf.HPMaxInit + conf.HPMaxGrows * times;
                    break;
                case PropertiesId.PROP_ATTACK:
                    result += conf.AttackMaxInit + conf.AttackMaxGrows * times;
                    break;
                case PropertiesId.PROP_DAMAGE_RECVADD:
                    result += conf.DamageRecvAddMaxInit + conf.DamageRecvAddMaxGrows * times;
                    break;
                case PropertiesId.PROP_DAMAGE_ADD:
                    result += conf.DamageAddMaxInit + conf.DamageAddMaxGrows * times;
                    break;
                default:
                    break;
            }

            return result;
        }

        /// <summary>
        /// Returns 0 when enhancement is allowed, 1 when the level cap is reached and 2 when game
        /// money is short; the level check comes first, so an item at the cap reports 1 even if
        /// money is also short.
        /// </summary>
        public int CheckEnhanceable()
        {
            int retOftype = -1;
            int gameMoneyCost = GetEnhanceCost();
            PlayerContext playerContext = GameClient.instance.playerContext;

            // The cap is twice the player's bjLevel: at bjLevel 15, levels 0 to 29 may be enhanced
            // and level 30 is blocked.
            if (EnhanceLevel >= playerContext.bjLevel * 2)
            {
                //不允许突破玩家等级的限制
                retOftype = 1;
            }
            else if (gameMoneyCost > playerContext.gameMoney)
            {
                //装备强化需要的游戏币不足
                retOftype = 2;
            }
            else
            {
                retOftype = 0;
            }

            return retOftype;
        }
        /// <summary>
        /// Maps CheckEnhanceable codes to string-table text; 0, -1 and any other unlisted code give
        /// an empty string.
        /// </summary>
        public string GetReasonFormCheckEnhanceable(int retOfCheckEnhanceable)
        {
            string reason = string.Empty;
            switch (retOfCheckEnhanceable)
            {
                case -1:
                    break;
                case 0:
                    break;
                case 1:
                    reason = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("EquipInfoUI_NeedHigherBjLevel", string.Empty).Value;
                    break;
                case 2:
                    reason = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("EquipInfoUI_NeedMoreGameMoney", string.Empty).Value;
                    break;
            }
            return reason;
        }

        /// <summary>
        /// 是否可洗砺
        /// </summary>
        /// <param name="reformCount"></param>
        /// <param name="isAdvance"></param>
        /// <returns>
        ///   0 可以洗练
        ///   1 金币不足
        ///   2 洗练石不足
        ///   3 已达上限
        /// </returns>
        public int CheckReformable(int reformCount, bool isAdvance)
        {
            // The reform material's item id is a configurable constant, read on every call.
            int itemId = LogicDataHelper.ConfigDataLoader.GetConfigableConst(ProjectM.Config.ConfigableConstId.CONF_EQUIP_RESTORE_ITEM_ID).Value;
            int itemCount = 0;
            int goldCount = 0;
            PlayerContext playerContext = GameClient.instance.playerContext;
            // Costs scale linearly with reformCount. Advanced reform costs both items and gold;
            // normal reform costs items only, so goldCount stays 0 and the gold check below is
            // skipped.
            if (isAdvance)
            {
                itemCount = LogicDataHelper.ConfigDataLoader.GetConfigableConst(ProjectM.Config.ConfigableConstId.CONF_CARD_PASSIVESKILL_ADVANCERESET_ITEM_COUNT).Value * (int)reformCount;
                goldCount = LogicDataHelper.ConfigDataLoader.GetConfigableConst(ProjectM.Config.ConfigableConstId.CONF_CARD_PASSIVESKILL_ADVANCERESET_GOLD_COUNT).Value * (int)reformCount;
            }
            else
            {
                itemCount = LogicDataHelper.ConfigDataLoader.GetConfigableConst(ProjectM.Config.ConfigableConstId.CONF_CARD_PASSIVESKILL_NORMALRESET_ITEM_COUNT).Value * (int)reformCount;
            }
            // Checks run in the order gold, items, template, cap, and the first failure decides
            // the code; a cost of 0 never fails its check.
            if (goldCount > 0 && goldCount > playerContext.goldMoney)
            {
                //金币不足
                return 1;
            }
            if (itemCount > 0 && itemCount > playerContext.GetItemCountById(itemId))
            {
                //洗练石不足
                return 2;
            }

            ConfEquipReformTemplate conf = LogicDataHelper.ConfigDataLoader.GetEquipReformTemplate(ConfEquipInfo.ReformTemplateId);
            // A missing template reports code 3, the same code as reaching the cap.
            if (conf == null)
            {
                //意外，应该不会走到此处
                return 3;
            }

            // The caps are computed the same way as in GetMaxPropertiesByIdForReform.
            int times = (int)(EnhanceLevel) / conf.GrowupInterval;

            int HPMax = conf.HPMaxInit + conf.HPMaxGrows * times;
            int AttackMax = conf.AttackMaxInit + conf.AttackMaxGrows * times;
            int DamageRecvAddMax = conf.DamageRecvAddMaxInit + conf.DamageRecvAddMaxGrows * times;
            int DamageAddMax = conf.DamageAddMaxInit + conf.DamageAddMaxGrows * times;

            // Reform is refused only when all four bonuses equal their caps exactly; an item with
            // no ReformInfo passes this check whenever the costs are met.
            if (ReformInfo != null
                && ReformInfo.Attack == AttackMax
                && ReformInfo.HP == HPMax
                && ReformInfo.DamageRecvAdd == DamageRecvAddMax
                && ReformInfo.DamageAdd == DamageAddMax)
            {
                //已达极限值
                return 3;
            }

            return 0;
        }
        /// <summary>
        /// Maps CheckReformable codes 1 to 3 to string-table text; 0, -1 and any other code give an
        /// empty string.
        /// </summary>
        public string GetReasonFromCheckReformable(int retOfCheckReformable)
        {
            string reason = string.Empty;
            switch (retOfCheckReformable)
            {
                case -1:
                    break;
                case 0:
                    break;
                case 1:
                    reason = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("EquipInfoUI_NeedMoreGoldMoney", string.Empty).Value;
                    break;
                case 2:
                    reason = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("EquipInfoUI_NeedMoreXiliangShi", string.Empty).Value;
                    break;
                case 3:
                    reason = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("EquipInfoUI_MaxReformValue", string.Empty).Value;
                    break;
                default:
                    break;
            }
            return reason;

        }

        /// <summary>
        /// Returns the cached list for the equip id, building it on first request by scanning every
        /// card config's EquipLink list.
        /// </summary>
        public static List<ClientEquipLinkInfo> GetLinkList(int equipId)
        {
            if (!EquipLinkMap.ContainsKey(equipId))
            {
                Dictionary<int, ConfCardInfo> cardInfoMap = LogicDataHelper.ConfigDataLoader.GetCardInfoMap();
                List<ClientEquipLinkInfo> linkList = new List<ClientEquipLinkInfo>();
                foreach (KeyValuePair<int, ConfCardInfo> pair in cardInfoMap)
                {
                    List<CardInfoEquipLink> cardLinkList = pair.Value.EquipLink;
                    foreach (CardInfoEquipLink link in cardLinkList)
                    {
                        if (link.EquipId == equipId)
                        {
                            ClientEquipLinkInfo clientLink = new ClientEquipLinkInfo(pair.Value, link);
                            linkList.Add(clientLink);
                            // Each card contributes at most one link, even if its config lists the
                            // same equipment more than once.
                            break;
                        }
                    }
                }
                // Callers receive the cached list itself, so adding to or removing from it changes
                // what later calls for this id return.
                EquipLinkMap.Add(equipId, linkList);
                return linkList;
            }
            else
            {
                return EquipLinkMap[equipId];
            }
        }
        #endregion
    }
}
