/*
 * Turns a server protocol card record into a client card. The constructor copies the instance
 * fields, loads the config entries the card depends on, and precomputes per-step evolution and
 * overfly costs. InitClientCardInfo builds a card from a battle slot. It attaches equips and
 * kongfu with their slot positions kept, and can link an accompany card through the two-way
 * AccompanyCard/MasterCard references; ClearForLeaveBattleTeam undoes all of these links. The
 * other members answer display questions by reading config through
 * LogicDataHelper.ConfigDataLoader, mostly keyed by the current Level, EvolutionLevel,
 * OverFlyLevel or XueweiId.
 */
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Protocol;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quaterex.ProjectM.ClientLogicData
{
    /// <summary>
    /// 客户端的英雄数据结构
    /// </summary>
    public class ClientCardInfo : CardInfo
    {
        // 友情角色
        public ClientCardInfo AccompanyCard = null;
        // 拥有友情角色的主角色
        public ClientCardInfo MasterCard = null;
        /// <summary>
        /// 这个变量保存小队当前的顺序,自己队伍的时候，它是[0-5], 南天门八个队伍的时候，需要加上group * 6
        /// 这个数字主要用于保存真实的队伍位置，因为队伍交换服务器不一定知道
        /// 但这里值得注意的是客户端显示的队伍可能是经过排序的，就是说，[0]的index可能是2
        /// 其他的详见ClientPlayerContext里 battleTeamCardList 排序的地方
        /// 默认值为Int32.MaxValue
        /// </summary>
        public int BattleTeamSlotIndex = Int32.MaxValue;

        // 英雄装备
        public List<ClientEquipInfo> equipList = new List<ClientEquipInfo>();

        // 招式
        public List<ClientKongfuInfo> kongfuList = new List<ClientKongfuInfo>();

        /// <summary>
        /// The card id goes to the base constructor and the remaining instance fields are copied
        /// from the protocol record, with level values narrowed to ushort.
        /// </summary>
        public ClientCardInfo(ProCardInfo proCardInfo)
            : base((ushort)proCardInfo.CardId)
        {
            CardInstanceId = proCardInfo.InstanceId;
            Level = (ushort)proCardInfo.Level;
            Exp = proCardInfo.Exp;
            EvolutionLevel = (ushort)proCardInfo.EvolutionLevel;
            OverFlyLevel = (ushort)proCardInfo.OverFlyLevel;
            XueweiId = proCardInfo.XueweiId;
            IsLock = proCardInfo.IsLock;
            IsInSFExpress = proCardInfo.IsSFExpress;

            // The config lookups below all read ConfCardInfo, so they run after the base
            // constructor and InitializeWithInstanceData.
            InitializeWithInstanceData();

            // The overfly template is loaded with the same GetCardEvoutionTemplate call as the
            // evolution template, only with OverFlyTemplateId, so both share the
            // ConfCardEvolutionTemplate shape.
            confCardPictureInfo = LogicDataHelper.ConfigDataLoader.GetCardPictureInfo(ConfCardInfo.CardPictureId);
            confProfessionSkillBall = LogicDataHelper.ConfigDataLoader.GetProfessionSkillBall(ConfCardInfo.ProfessionType);
            confCardEvolutionTemplate = LogicDataHelper.ConfigDataLoader.GetCardEvoutionTemplate((int)ConfCardInfo.EvolutionTemplateId);
            confCardOverFlyTemplate = LogicDataHelper.ConfigDataLoader.GetCardEvoutionTemplate((int)ConfCardInfo.OverFlyTemplateId);
            // This depends on XueweiId already being copied above, because
            // GetNextJingMaiChongXueIDOnMap reads it.
            confNextCardJinMaiChongXueInfo = LogicDataHelper.ConfigDataLoader.GetCardJinMaiChongXueInfo(GetNextJingMaiChongXueIDOnMap());
            confCardSellBasicInfo = LogicDataHelper.ConfigDataLoader.GetCardSellBasicInfo(ConfCardInfo.Star);
            accompanySkillInfo = LogicDataHelper.ConfigDataLoader.GetPassiveSkillInfo((int)ConfCardInfo.AccompanySkillId);
            // Both cost tables iterate the templates loaded just above, so these two calls must
            // stay after those assignments.
            CalcEvolultionNeedThings();
            CalcOverflyNeedThings();
        }
        // 根据格斗中英雄界面的槽位信息，初始化客户端的英雄队伍

        public static ClientCardInfo InitClientCardInfo(ProBattleSlotInfo slotInfo, List<int> nameIdList)
        {
            // A null slot gives a null card rather than an exception, so callers must check the
            // result.
            if (slotInfo == null)
                return null;

            ClientCardInfo card = new ClientCardInfo(slotInfo.Card.Card);
            ClientCardInfo accompanyCard = null;
            // One equips list and one kongfu list are reused for the accompany card and then the
            // main card. InitEquip and InitKongfu copy entries out, so clearing the lists
            // afterwards does not touch what was stored.
            List<ClientEquipInfo> equips = new List<ClientEquipInfo>();
            List<ClientKongfuInfo> kongfus = new List<ClientKongfuInfo>();
            // 友情角色
            if (slotInfo.Card.AccompanyCard != null)
            {
                // The accompany card is built from its own protocol record and gets its own equips
                // and kongfu from the AccompanyEquip and AccompanyKongfu lists of the slot.
                accompanyCard = new ClientCardInfo(slotInfo.Card.AccompanyCard);
                accompanyCard.MasterCard = card;
                foreach (var equip in slotInfo.Card.AccompanyEquip)
                {
                    // An EquipId of 0 marks an empty slot. It is added as null so that list
                    // positions keep matching slot positions.
                    if (equip.EquipId != 0)
                    {
                        ClientEquipInfo clientEquip = new ClientEquipInfo(equip);
                        equips.Add(clientEquip);
                    }
                    else
                    {
                        equips.Add(null);
                    }
                }
                accompanyCard.InitEquip(equips);
                // Without this clear, the main card's equips would be appended after the accompany
                // card's.
                equips.Clear();
                foreach (var kongfu in slotInfo.Card.AccompanyKongfu)
                {
                    if (kongfu.KongfuId != 0)
                    {
                        // Accompany kongfu is built with false as the second argument, while the
                        // main card's kongfu below uses true.
                        ClientKongfuInfo clientKongfu = new ClientKongfuInfo(kongfu, false);
                        kongfus.Add(clientKongfu);
                    }
                    else
                    {
                        kongfus.Add(null);
                    }
                }
                accompanyCard.InitKongfu(kongfus);
                accompanyCard.UpdateCardLink(nameIdList);
                kongfus.Clear();
            }

            // 装备
            foreach (var equip in slotInfo.Card.Equip)
            {
                // This uses the same null-for-empty rule as the accompany loop, so index i in
                // equipList always refers to slot i.
                if (equip.EquipId == 0)
                {
                    equips.Add(null);
                }
                else
                {
                    equips.Add(new ClientEquipInfo(equip));
                }
            }

            // 武功
            foreach (var kongfu in slotInfo.Card.Kongfu)
            {
                if (kongfu.KongfuId == 0)
                {
                    kongfus.Add(null);
                }
                else
                {
                    kongfus.Add(new ClientKongfuInfo(kongfu, true));
                }
            }

            card.InitEquip(equips);
            card.InitKongfu(kongfus);
            // The accompany card is linked before UpdateCardLink and RecalcChachedProperties run,
            // so both of those calls see the complete card.
            card.InitAccompanyCard(accompanyCard);
            card.UpdateCardLink(nameIdList);
            // The slot index from the server is stored as the real team position. Display order
            // may be sorted differently.
            card.BattleTeamSlotIndex = (int)slotInfo.Index;
            // 进入客户端游戏战斗队伍前统一刷新需要缓存的属性
            card.RecalcChachedProperties();
            return card;
        }

        /// <summary>
        /// Each entry lands in equipList at the same index it had in the input. An entry that is
        /// null or has EquipId 0 is stored as null. A real equip is marked equipped and takes this
        /// card as its owner.
        /// </summary>
        public void InitEquip(List<ClientEquipInfo> list)
        {
            foreach (var equip in list)
            {
                if (equip != null && equip.EquipId != 0)
                {
                    equip.IsEquip = true;
                    equip.OwnerCard = this;
                    equipList.Add(equip);
                }
                else
                {
                    equipList.Add(null);
                }
            }
            // The base gets the input list as an array, not equipList.
            base.InitCardEquip(list.ToArray());
        }

        /// <summary>
        /// This mirrors InitEquip: slot positions are kept, empty or zero-id kongfu become null,
        /// and real ones are marked equipped and owned by this card.
        /// </summary>
        public void InitKongfu(List<ClientKongfuInfo> list)
        {
            foreach (var kongfu in list)
            {
                if (kongfu != null && kongfu.KongfuId != 0)
                {
                    kongfu.IsEquip = true;
                    kongfu.OwnerCard = this;
                    kongfuList.Add(kongfu);
                }
                else
                {
                    kongfuList.Add(null);
                }
            }
            base.InitCardKongfu(list.ToArray());
        }

        /// <summary>
        /// Both directions are set here, so AccompanyCard.MasterCard points back to this card. A
        /// null argument clears AccompanyCard and still reaches the base.
        /// </summary>
        public void InitAccompanyCard(ClientCardInfo card)
        {
            AccompanyCard = card;
            if (card != null)
            {
                card.MasterCard = this;
            }
            base.InitAccompanyCard(card);
        }

        /// <summary>
        /// This reverses the setup from InitClientCardInfo. The slot index goes back to its
        /// Int32.MaxValue default, and the accompany card is cleared recursively before it is
        /// unlinked in both directions.
        /// </summary>
        public void ClearForLeaveBattleTeam()
        {
            BattleTeamSlotIndex = Int32.MaxValue;
            if (AccompanyCard != null)
            {
                AccompanyCard.ClearForLeaveBattleTeam();
                AccompanyCard.MasterCard = null;
                AccompanyCard = null;
            }
            // Every non-null equip and kongfu is released: IsEquip becomes false and the owner is
            // dropped. Only then are the lists emptied, because after the clear no references
            // remain to reset.
            equipList.ForEach(c =>
            {
                if (c != null)
                {
                    c.IsEquip = false;
                    c.OwnerCard = null;
                }
            });
            kongfuList.ForEach(c =>
            {
                if (c != null)
                {
                    c.IsEquip = false;
                    c.OwnerCard = null;
                }
            });
            equipList.Clear();
            kongfuList.Clear();

            LeaveBattleTeam();
        }

        /// <summary>
        /// This returns the slot index of the first equipped kongfu with the given id, or null if
        /// there is none. Empty slots are skipped, so the index is a real slot position.
        /// </summary>
        public int? GetEquippedKongfuIndex(int kongfuId)
        {
            int? ret = null;
            for (int i = 0; i < kongfuList.Count; i++)
            {
                if (kongfuList[i] != null && kongfuList[i].KongfuId == kongfuId)
                {
                    ret = i;
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// The level cap is not per card. It comes from the shared player context.
        /// </summary>
        internal int GetCurrentMaxLevel()
        {
            return GameClient.instance.playerContext.bjLevel;
        }

        /// <summary>
        /// The maximum evolution and overfly levels equal the number of cost steps in their
        /// templates. For example, a template with five cost ids caps the level at 5.
        /// </summary>
        internal int GetCurrentMaxEvolutionLevel()
        {
            return confCardEvolutionTemplate.EvolutionCostIdList.Count;
        }

        internal int GetCurrentMaxOverFlyLevel()
        {
            return confCardOverFlyTemplate.EvolutionCostIdList.Count;
        }

        /// <summary>
        /// Membership is decided by CardInstanceId, not by object reference. A different
        /// ClientCardInfo object for the same instance still counts as being in the team.
        /// </summary>
        internal bool IsInBattleTeam()
        {
            foreach (var teamCard in GameClient.instance.playerContext.battleTeamCardList)
            {
                if (teamCard.CardInstanceId == CardInstanceId)
                    return true;
            }
            return false;
        }

        #region 卡牌Config表数据

        /// <summary>
        /// These config entries are resolved once, in the constructor.
        /// confNextCardJinMaiChongXueInfo is the only one with a non-private setter, so other code
        /// can replace it.
        /// </summary>
        internal Quaterex.ProjectM.Config.ConfCardPictureInfo confCardPictureInfo { get; private set; }

        internal Quaterex.ProjectM.Config.ConfProfessionSkillBall confProfessionSkillBall { get; private set; }

        internal Quaterex.ProjectM.Config.ConfCardEvolutionTemplate confCardEvolutionTemplate { get; private set; }

        internal Quaterex.ProjectM.Config.ConfCardEvolutionTemplate confCardOverFlyTemplate { get; private set; }

        internal Quaterex.ProjectM.Config.ConfCardJinMaiChongXueInfo confNextCardJinMaiChongXueInfo { get; set; }

        internal Quaterex.ProjectM.Config.ConfCardSellBasicInfo confCardSellBasicInfo { get; private set; }

        internal Quaterex.ProjectM.Config.ConfPassiveSkillInfo accompanySkillInfo { get; private set; }

        //长图路径
        internal string GetCardLongPicPath()
        {
            return confCardPictureInfo.LongPicRes;
        }

        //图片路径
        internal string GetCardCutScenePath()
        {
            return confCardPictureInfo.BattleCutInRes;
        }

        //普通立绘路径
        internal string GetCardNormalPicPath()
        {
            return confCardPictureInfo.NormalPicRes;
        }

        #region 技能相关

        internal string GetCardProfessionName()
        {
            return ConfCardProfessionInfo.ProfessionName;
        }

        // 获取卡牌主动技能名称
        internal string GetActiveSkillName()
        {
            return ConfActiveSkillInfo.SkillName;
        }

        // 获取卡牌主动技能文字描述
        internal string GetActiveSkillDesc()
        {
            return ConfActiveSkillInfo.SkillDesc;
        }

        /// <summary>
        /// A skill configured with PROCESS_NONE is reported as PROCESS_START, so callers never
        /// receive PROCESS_NONE.
        /// </summary>
        internal FightProcessType GetActiveSkillProcessType()
        {
            if (ConfActiveSkillInfo.CastingProcessType == FightProcessType.PROCESS_NONE)
                return FightProcessType.PROCESS_START;
            return ConfActiveSkillInfo.CastingProcessType;
        }

        //技能球图片路径
        internal string GetSkillBallPicPath()
        {
            return confProfessionSkillBall.SkillBallPath;
        }

        //技能球技能消耗的数量
        internal int GetSkillBallCostCount()
        {
            return ConfActiveSkillInfo.Cost;
        }

        #endregion

        #region 升级相关

        /// <summary>
        /// This is the exp still missing at the current level. For example, a level exp of 500 with
        /// Exp of 120 gives 380.
        /// </summary>
        internal int GetCurrentLevelUpNeedLegacy()
        {
            return GetCurrentLevelMaxExp() - Exp;
        }

        internal int GetCurrentLevelMaxExp()
        {
            ConfCardLevelInfo levelInfo = LogicDataHelper.ConfigDataLoader.GetCardLevelInfo(Level);
            return levelInfo.Exp;
        }

        /// <summary>
        /// This does a fresh loader lookup on every call, using the same AccompanySkillId as the
        /// cached accompanySkillInfo property.
        /// </summary>
        internal ConfPassiveSkillInfo GetAccompanySkillInfo()
        {
            return LogicDataHelper.ConfigDataLoader.GetPassiveSkillInfo((int)ConfCardInfo.AccompanySkillId);
        }

        #endregion

        #region 天赋技能

        /// <summary>
        /// The position of each passive skill in PassiveSkillIds sets its unlock evolution level:
        /// index 0 unlocks at 1, index 1 at 2, and so on. A skill with no config is skipped, but it
        /// still uses up its position, so later skills keep their requirement.
        /// </summary>
        internal List<CardPassiveSkillDataEntry> GetPassiveSkillList()
        {
            List<CardPassiveSkillDataEntry> list = new List<CardPassiveSkillDataEntry>();
            for (int i = 0; i < ConfCardInfo.PassiveSkillIds.Count; i++)
            {
                var skillInfo = LogicDataHelper.ConfigDataLoader.GetPassiveSkillInfo((int)ConfCardInfo.PassiveSkillIds[i]);
                if (skillInfo == null)
                {
                    continue;
                }

                int requireLevel = i + 1;
                CardPassiveSkillDataEntry entry = new CardPassiveSkillDataEntry();
                entry.skillId = skillInfo.PassiveSkillId;
                entry.skilldescription = skillInfo.SkillDesc;
                entry.skillName = skillInfo.SkillName;
                entry.unlockEvolution = requireLevel;
                // The icon shows the current state. For example, with EvolutionLevel 2, the
                // entries requiring 1 and 2 get the unlock icon and the entry requiring 3 gets the
                // lock icon. skillIconPathUnLock always holds the unlocked icon.
                entry.skillIconPath = EvolutionLevel >= requireLevel ? skillInfo.SkillUnlockIcon : skillInfo.SkillLockIcon;
                entry.skillIconPathUnLock = skillInfo.SkillUnlockIcon;
                list.Add(entry);
            }

            return list;
        }

        #endregion

        /// <summary>
        /// The total is the current Exp plus the full exp of every lower level. For example, at
        /// Level 3 with Exp 40, it adds the config exp of levels 2 and 1 to the 40.
        /// </summary>
        public int GetTotalCardExp()
        {
            ushort tmpLvl = (ushort)(Level - 1);
            int currentExp = Exp;
            while (tmpLvl > 0)
            {
                var tempConfLevelInfo = LogicDataHelper.ConfigDataLoader.GetCardLevelInfo(tmpLvl);
                currentExp = currentExp + tempConfLevelInfo.Exp;
                tmpLvl--;
            }
            return currentExp;
        }

        internal string GetCardDescription()
        {
            return ConfCardInfo.CharacterDesc;
        }

        internal ProfessionType GetCardProfession()
        {
            return (ProfessionType)this.ConfCardProfessionInfo.ProfessionType;
        }
        //英雄进阶
        internal bool GetNextLevelProperties(out int hpMax, out int attack)
        {
            // At the level cap, the current stats are returned and the method returns true.
            // Otherwise Level is raised by one, HPMax and Attack are read, Level is restored, and
            // the method returns false.
            if (Level == GetCurrentMaxLevel())
            {
                hpMax = HPMax;
                attack = Attack;
                return true;
            }
            Level += 1;
            hpMax = HPMax;
            attack = Attack;
            Level -= 1;
            return false;
        }
        //英雄进化
        internal bool GetNextEvolutionLevelProperties(out int hpMax, out int attack)
        {
            // The check uses equality with the template step count, so true means exactly at the
            // cap.
            if (EvolutionLevel == GetCurrentMaxEvolutionLevel())
            {
                hpMax = HPMax;
                attack = Attack;
                return true;
            }
            // Like the level and overfly versions, EvolutionLevel is raised only long enough to
            // read the stats at the next level, then restored.
            EvolutionLevel += 1;
            hpMax = HPMax;
            attack = Attack;
            EvolutionLevel -= 1;
            return false;
        }
        //飞升
        internal bool GetNextOverFlyLevelProperties(out int hpMax, out int attack)
        {
            if (OverFlyLevel == GetCurrentMaxOverFlyLevel())
            {
                hpMax = HPMax;
                attack = Attack;
                return true;
            }
            // This follows the same pattern as the level and evolution versions: OverFlyLevel is
            // raised, the stats are read, and the level is put back before returning.
            OverFlyLevel += 1;
            hpMax = HPMax;
            attack = Attack;
            OverFlyLevel -= 1;
            return false;
        }
        //获取进阶需求信息
        internal ConfCardEvolutionCost GetEvolutionCostInfo()
        {
            // The cost id for going from level n to n+1 is at index n of the template list. For
            // example, EvolutionLevel 2 needs at least three ids and reads index 2. At the cap the
            // method returns null.
            int nextLevelNum = EvolutionLevel + 1;
            if (confCardEvolutionTemplate.EvolutionCostIdList.Count >= nextLevelNum)
            {
                return LogicDataHelper.ConfigDataLoader.GetCardEvolutionCost(confCardEvolutionTemplate.EvolutionCostIdList[nextLevelNum - 1]);
            }
            return null;
        }

        internal ConfCardEvolutionCost GetOverflyCostInfo()
        {
            // This uses the same indexing as GetEvolutionCostInfo, but against the overfly
            // template.
            int nextLevelNum = OverFlyLevel + 1;
            if (confCardOverFlyTemplate.EvolutionCostIdList.Count >= nextLevelNum)
            {
                return LogicDataHelper.ConfigDataLoader.GetCardEvolutionCost(confCardOverFlyTemplate.EvolutionCostIdList[nextLevelNum - 1]);
            }
            return null;
        }

        internal ConfCardEvolutionCost GetJingMaiConstInfo()
        {
            // The id of the next Xuewei on the map is passed directly as the evolution cost id.
            int xueweiID = GetNextJingMaiChongXueIDOnMap();

            return LogicDataHelper.ConfigDataLoader.GetCardEvolutionCost(xueweiID);
        }

        /// <summary>
        /// A missing cost config gives null rather than an empty list. Otherwise the list holds
        /// material items, then other cards, then this card when SelfCardNum is above zero.
        /// </summary>
        internal List<ProDropItemInfo> GetJingMaiNeedItemInforList()
        {
            var retList = new List<Protocol.ProDropItemInfo>();
            var evolutionCostInfo = GetJingMaiConstInfo();
            if (evolutionCostInfo == null)
            {
                return null;
            }

            foreach (var itemCost in evolutionCostInfo.ItemList)
            {
                ProDropItemInfo prodropInfo = new ProDropItemInfo();
                prodropInfo.Id = (int)itemCost.ItemId;
                prodropInfo.Num = itemCost.Num;
                prodropInfo.Type = 10;   //typeID 等于10时，表示材料
                retList.Add(prodropInfo);
            }
            foreach (var cardCost in evolutionCostInfo.CardList)
            {
                ProDropItemInfo prodropInfo = new ProDropItemInfo();
                prodropInfo.Num = cardCost.Num;
                prodropInfo.Id = (int)cardCost.CardId;
                prodropInfo.Type = 4;   //typeID 等于4时，表示卡牌
                retList.Add(prodropInfo);
            }
            if (evolutionCostInfo.SelfCardNum > 0)
            {
                ProDropItemInfo prodropInfo = new ProDropItemInfo();
                prodropInfo.Id = CardId;
                prodropInfo.Type = 4;   //typeID 等于4时，表示卡牌
                prodropInfo.Num = evolutionCostInfo.SelfCardNum;
                retList.Add(prodropInfo);
            }

            //以typeID等于14表示真气，同时由于是固定需求真气，所以TmpcardId=0
            ProDropItemInfo zhenqiInfo = new ProDropItemInfo();
            zhenqiInfo.Id = 0;
            zhenqiInfo.Type = 14;
            zhenqiInfo.Num = (uint)evolutionCostInfo.ZhenQi;
            retList.Add(zhenqiInfo);

            return retList;
        }

        /// <summary>
        /// This is true only when XueweiId equals the last id in the template named by
        /// JinMaiXueWeiId. Any other value, including 0, gives false.
        /// </summary>
        public bool isAllClearJingMai()
        {
            bool isAll = false;
            var tempJinMaiInfoIDL = LogicDataHelper.ConfigDataLoader.GetCardEvoutionTemplate((int)ConfCardInfo.JinMaiXueWeiId);
            if (XueweiId == tempJinMaiInfoIDL.EvolutionCostIdList[tempJinMaiInfoIDL.EvolutionCostIdList.Count - 1])
            {
                isAll = true;
            }
            return isAll;
        }

        public string GetCurrentXueWeiJinMaiName()
        {
            // With no Xuewei opened yet, the name comes from the first id in the list that
            // GeJinMaiAllXueWeiId returns for 0.
            if (XueweiId == 0)
            {
                List<int> tempXuewyeList = LogicDataHelper.ConfigDataLoader.GeJinMaiAllXueWeiId((int)XueweiId);

                return LogicDataHelper.ConfigDataLoader.GetCardJinMaiChongXueInfo(tempXuewyeList[0]).JinMaiName;
            }
            return LogicDataHelper.ConfigDataLoader.GetCardJinMaiChongXueInfo((int)XueweiId).JinMaiName;
        }

        /// <summary>
        /// This returns an empty string when no Xuewei is open, or when the current one is flagged
        /// as last in its JinMai. Otherwise it returns the current Xuewei name.
        /// </summary>
        public string GetCurrentJingMaiXueWeiName()
        {
            if (XueweiId == 0)
            {
                return string.Empty;
            }
            var tempjingMaiInfoLastXuewei = LogicDataHelper.ConfigDataLoader.GetCardJinMaiChongXueInfo((int)XueweiId);
            if (1 == tempjingMaiInfoLastXuewei.IsLastInJinMai)
            {
                return string.Empty;
            }

            return tempjingMaiInfoLastXuewei.XueWeiName;
        }

        public string GetCurrentXueWeiCatalogName()
        {
            return LogicDataHelper.ConfigDataLoader.GetCardJinMaiChongXueInfo((int)XueweiId).CatalogName;
        }

        public string GetLastXueWeiName()
        {
            // The previous Xuewei is taken as the config entry whose id is one less than XueweiId.
            // The result is empty if that entry is missing or is flagged as last in its JinMai.
            var tempjingMaiInfoLastXuewei = LogicDataHelper.ConfigDataLoader.GetCardJinMaiChongXueInfo((int)XueweiId - 1);
            if (tempjingMaiInfoLastXuewei == null)
            {
                return string.Empty;
            }
            if (1 == tempjingMaiInfoLastXuewei.IsLastInJinMai)
            {
                return string.Empty;
            }

            return tempjingMaiInfoLastXuewei.XueWeiName;
        }

        //获取第count个穴位的名称。当英雄未经脉开过穴位时，返回第一个穴位
        public string GetNextCountXueWeiName(int count)
        {
            // count is 1-based. For example, with list [101, 102, 103, 104], XueweiId 102 at index
            // 1 and count 2, index 1+2 = 3 is below 4, so the name of 104 is returned.
            string jingMaiName = string.Empty;
            List<int> tempXuewyeList = LogicDataHelper.ConfigDataLoader.GeJinMaiAllXueWeiId((int)XueweiId);
            // When nothing is open yet, the count-th id of the list is read directly, with no
            // range check.
            if (XueweiId <= 0)
            {
                jingMaiName = LogicDataHelper.ConfigDataLoader.GetCardJinMaiChongXueInfo(tempXuewyeList[count - 1]).XueWeiName;
                return jingMaiName;
            }
            else
            {
                int tempnextXuewei = -1;//记录第count个穴位的ID
                int currXueweiIndex = tempXuewyeList.IndexOf((int)XueweiId);//记录当前穴位在穴位列表中的位置
                if (currXueweiIndex + count < tempXuewyeList.Count)
                {
                    // If XueweiId is not in its own list, counting restarts from the first id.
                    if (currXueweiIndex == -1)
                    {
                        tempnextXuewei = tempXuewyeList[count - 1];   //只有经脉中某个穴位开启时，count穴位才可以在本经脉中找
                    }
                    else
                    {
                        tempnextXuewei = tempXuewyeList[currXueweiIndex + count];
                    }
                }
                else if (1 == LogicDataHelper.ConfigDataLoader.GetCardJinMaiChongXueInfo((int)XueweiId).IsLastInJinMai
                    || 1 == LogicDataHelper.ConfigDataLoader.GetCardJinMaiChongXueInfo((int)XueweiId).IsLastInCatalog)//当穴位是经脉中最后一个穴位或者位于大目录中的最后一个穴位时的处理
                {
                    tempXuewyeList = LogicDataHelper.ConfigDataLoader.GeJinMaiAllXueWeiId(GetNextJingMaiChongXueIDOnMap());
                    tempnextXuewei = tempXuewyeList[count - 1];
                }
                else
                {
                    jingMaiName = string.Empty;
                }

                if (tempnextXuewei == -1)
                {
                    jingMaiName = string.Empty;
                }
                else
                {
                    jingMaiName = LogicDataHelper.ConfigDataLoader.GetCardJinMaiChongXueInfo(tempnextXuewei).XueWeiName;
                }
            }
            return jingMaiName;
        }

        //找出经脉情况中全局穴位数的情况（此处在经脉情况下才会使用）
        internal int GetNextJingMaiChongXueIDOnMap()
        {
            // The map keys are copied into a list in enumeration order. The method returns the
            // XueWeiId of the entry after the one matching XueweiId. A XueweiId of 0 gives the
            // first entry, the last entry gives XueweiId itself, and no match gives -1.
            int nextID = -1;
            Dictionary<int, ConfCardJinMaiChongXueInfo> jingMaiInfoMap = LogicDataHelper.ConfigDataLoader.GetCardJingMaiInfoMap();
            List<int> mapKeys = new List<int>(jingMaiInfoMap.Keys);

            if (XueweiId == 0)
            {
                nextID = jingMaiInfoMap[mapKeys[0]].XueWeiId;
                return nextID;
            }

            for (int i = 0; i < mapKeys.Count; i++)
            {
                if (jingMaiInfoMap[mapKeys[i]].XueWeiId == (int)XueweiId)
                {
                    if ((i + 1) >= mapKeys.Count)
                    {
                        return (int)XueweiId;
                    }

                    nextID = jingMaiInfoMap[mapKeys[(i + 1)]].XueWeiId;
                    return nextID;
                }
            }
            return nextID;
        }

        //目前想要突破的穴位X，对应x在列表中的下标Y，下标为Y+count-1的穴位ID为count穴位ID
        internal int GetNextJingMaiChongXueCount() //此处应用于经脉情况下
        {
            // This counts how many ids follow the current one in its list. For example, with five
            // ids and the current one at index 1, it returns 3. If the current id is not in the
            // list, it returns the full count.
            List<int> tempXuewyeList = LogicDataHelper.ConfigDataLoader.GeJinMaiAllXueWeiId((int)XueweiId);
            int tempCurrXueweiIndex = tempXuewyeList.IndexOf((int)XueweiId);
            if (-1 == tempCurrXueweiIndex)   //当目前穴位是ID为0的默认时，直接去数组中组存储的穴位的个数，因为此时的英雄穴位
            {                              //情况是没有点击英雄经脉的情况，即表示所有记录的穴位都没有通过。
                return tempXuewyeList.Count;
            }
            // When the current id is the last one in its list, nothing follows it, and the method
            // returns 20 instead of 0.
            if ((tempXuewyeList.Count - 1 - tempCurrXueweiIndex) <= 0)
            {
                return 20;
            }
            return (tempXuewyeList.Count - 1 - tempCurrXueweiIndex);
        }

        // 获取突破一个小目录的穴位显示的属性和值,得到的传入值时目录需要加成的委曲
        internal void GetJingMaiCatalogReward(ref List<PropertiesId> propertiesIDList, ref List<int> valueList, ref List<string> jingMaiNameList, ref List<int> jingMaiIDList)//此处type对应着目录，value是目录对应的值
        {
            // The four lists are filled in parallel, one entry per distinct JinMaiId, and the
            // first occurrence wins. The caller's lists are not cleared, so new entries are
            // appended after whatever they already hold.
            List<int> jingMaiList = new List<int>();
            if (XueweiId > 0) //当正常解析出来是，穴位才大于0
            {
                var confChongxueList = LogicDataHelper.ConfigDataLoader.GetAllCardJinMaiChongInforByXueweiId((int)XueweiId);

                foreach (var confChongxueInfo in confChongxueList)
                {
                    var tempJingmaiId = confChongxueInfo.JinMaiId;
                    if (!jingMaiList.Contains(tempJingmaiId))
                    {
                        jingMaiIDList.Add(confChongxueInfo.JinMaiId);
                        jingMaiList.Add(confChongxueInfo.JinMaiId);
                        propertiesIDList.Add(confChongxueInfo.JinMaiPropertiesId);
                        jingMaiNameList.Add(confChongxueInfo.JinMaiName);
                        valueList.Add(confChongxueInfo.JinMaiPropertiesValue);
                    }
                }
            }
            else  //当穴位为0时
            {
                // With XueweiId 0, the lookup uses the first id of the default list in place of
                // the current Xuewei. The deduplication is the same as in the branch above.
                List<int> tempXuewyeList = LogicDataHelper.ConfigDataLoader.GeJinMaiAllXueWeiId((int)XueweiId);
                var confChongxueList = LogicDataHelper.ConfigDataLoader.GetAllCardJinMaiChongInforByXueweiId(tempXuewyeList[0]);

                foreach (var confChongxueInfo in confChongxueList)
                {
                    var tempJingmaiId = confChongxueInfo.JinMaiId;
                    if (!jingMaiList.Contains(tempJingmaiId))
                    {
                        jingMaiIDList.Add(confChongxueInfo.JinMaiId);
                        jingMaiList.Add(confChongxueInfo.JinMaiId);
                        propertiesIDList.Add(confChongxueInfo.JinMaiPropertiesId);
                        jingMaiNameList.Add(confChongxueInfo.JinMaiName);
                        valueList.Add(confChongxueInfo.JinMaiPropertiesValue);
                    }
                }
            }
        }


        //主要是跟遍历一个穴位项目下的所有大目录的技能。//这样写就增加了一个接口，返回值是一个技能列表
        internal List<ConfPassiveSkillInfo> GetJingMaiPassiveSkillIDList()
        {
            List<ConfPassiveSkillInfo> retSkillIDList = new List<ConfPassiveSkillInfo>();
            // 这个字典是为了保证获取到的技能ID不会有重复
            Dictionary<int, int> tempAlreadyHaveSkillIDList = new Dictionary<int, int>();
            // Only entries with a nonzero CatalogSkillId that are flagged as last in their catalog
            // add a passive skill. Each one is looked up by CatalogSkillId.
            var confChongxueList = LogicDataHelper.ConfigDataLoader.GetAllCardJinMaiChongXueInfo((int)this.XueweiId);
            foreach (var confChongxueInfo in confChongxueList)
            {
                if (confChongxueInfo.CatalogSkillId != 0 && !tempAlreadyHaveSkillIDList.ContainsKey(confChongxueInfo.CatalogId)
                    && 1 == confChongxueInfo.IsLastInCatalog) // 要想生成技能就必须是目录最后一个穴位
                {
                    retSkillIDList.Add(LogicDataHelper.ConfigDataLoader.GetPassiveSkillInfo(confChongxueInfo.CatalogSkillId));
                }
            }
            tempAlreadyHaveSkillIDList.Clear();
            return retSkillIDList;
        }
        #endregion

        #region 友情角色属性
        /// <summary>
        /// The stat bonus given as an accompany card is a share of this card's stat, using a
        /// per-ten-thousand rate for the current EvolutionLevel. For example, Attack 5000 with rate
        /// 2500 gives 5000*2500/10000 = 1250. The long cast keeps the product from overflowing int.
        /// </summary>
        internal int GetAttackAddAsAccompanyCard()
        {
            ConfCardEvolutionLevelInfo tmpConfEvolutionLevel = LogicDataHelper.ConfigDataLoader.GetCardEvolutionLevelInfo((int)EvolutionLevel);
            return (int)((long)Attack * tmpConfEvolutionLevel.AccompanyTransferRate / 10000);
        }

        internal int GetHpAddAsAccompanyCard()
        {
            ConfCardEvolutionLevelInfo tmpConfEvolutionLevel = LogicDataHelper.ConfigDataLoader.GetCardEvolutionLevelInfo((int)EvolutionLevel);
            return (int)((long)HPMax * tmpConfEvolutionLevel.AccompanyTransferRate / 10000);
        }
        #endregion

        #region 进化飞升相关

        /// <summary>
        /// For each template step i, this builds two maps: item id to quantity and card id to
        /// quantity. Duplicate ids are summed, so items (7,2) and (7,3) become 7 → 5. A missing
        /// cost config is logged and leaves step i absent from both maps.
        /// </summary>
        private void CalcEvolultionNeedThings()
        {
            for (int i = 0; i < confCardEvolutionTemplate.EvolutionCostIdList.Count; i++)
            {
                int evolutionId = confCardEvolutionTemplate.EvolutionCostIdList[i];
                ConfCardEvolutionCost costInfo = LogicDataHelper.ConfigDataLoader.GetCardEvolutionCost(evolutionId);
                if (costInfo == null)
                {
                    Debug.LogError("The ConfCardEvolutionCost of id={0} is not exist!", evolutionId.ToString());
                    continue;
                }

                evolutionNeedItems[i] = new Dictionary<int, uint>();
                evolutionNeedCards[i] = new Dictionary<int, uint>();
                foreach (var item in costInfo.ItemList)
                {
                    if (evolutionNeedItems[i].ContainsKey(item.ItemId))
                    {
                        evolutionNeedItems[i][item.ItemId] += item.Num;
                    }
                    else
                    {
                        evolutionNeedItems[i][item.ItemId] = item.Num;
                    }
                }
                foreach (var card in costInfo.CardList)
                {
                    if (evolutionNeedCards[i].ContainsKey(card.CardId))
                    {
                        evolutionNeedCards[i][card.CardId] += card.Num;
                    }
                    else
                    {
                        evolutionNeedCards[i][card.CardId] = card.Num;
                    }
                }

                // 自己
                if (costInfo.SelfCardNum > 0)
                {
                    // The self-card requirement is stored under this card's own CardId. If the
                    // CardList already names the same card, the two counts are added together.
                    if (evolutionNeedCards[i].ContainsKey(CardId))
                    {
                        evolutionNeedCards[i][CardId] += costInfo.SelfCardNum;
                    }
                    else
                    {
                        evolutionNeedCards[i][CardId] = costInfo.SelfCardNum;
                    }
                }
            }
        }

        /// <summary>
        /// This has the same structure as CalcEvolultionNeedThings, but reads the overfly template
        /// and fills the overfly maps. Steps with no config stay absent.
        /// </summary>
        private void CalcOverflyNeedThings()
        {
            for (int i = 0; i < confCardOverFlyTemplate.EvolutionCostIdList.Count; i++)
            {
                int evolutionId = confCardOverFlyTemplate.EvolutionCostIdList[i];
                ConfCardEvolutionCost costInfo = LogicDataHelper.ConfigDataLoader.GetCardEvolutionCost(evolutionId);
                if (costInfo == null)
                {
                    Debug.LogError("The ConfCardEvolutionCost of id={0} is not exist!", evolutionId.ToString());
                    continue;
                }

                overflyNeedItems[i] = new Dictionary<int, uint>();
                overflyNeedCards[i] = new Dictionary<int, uint>();
                foreach (var item in costInfo.ItemList)
                {
                    if (overflyNeedItems[i].ContainsKey(item.ItemId))
                    {
                        overflyNeedItems[i][item.ItemId] += item.Num;
                    }
                    else
                    {
                        overflyNeedItems[i][item.ItemId] = item.Num;
                    }
                }
                foreach (var card in costInfo.CardList)
                {
                    if (overflyNeedCards[i].ContainsKey(card.CardId))
                    {
                        overflyNeedCards[i][card.CardId] += card.Num;
                    }
                    else
                    {
                        overflyNeedCards[i][card.CardId] = card.Num;
                    }
                }

                // 自己
                if (costInfo.SelfCardNum > 0)
                {
                    if (overflyNeedCards[i].ContainsKey(CardId))
                    {
                        overflyNeedCards[i][CardId] += costInfo.SelfCardNum;
                    }
                    else
                    {
                        overflyNeedCards[i][CardId] = costInfo.SelfCardNum;
                    }
                }
            }
        }

        /// <summary>
        /// These are keyed by zero-based template step, then by id. Step i holds what is needed to
        /// reach level i+1. A step can be missing, so readers should check the key.
        /// </summary>
        public Dictionary<int, Dictionary<int, uint>> evolutionNeedItems = new Dictionary<int, Dictionary<int, uint>>();

        public Dictionary<int, Dictionary<int, uint>> evolutionNeedCards = new Dictionary<int, Dictionary<int, uint>>();

        public Dictionary<int, Dictionary<int, uint>> overflyNeedItems = new Dictionary<int, Dictionary<int, uint>>();

        public Dictionary<int, Dictionary<int, uint>> overflyNeedCards = new Dictionary<int, Dictionary<int, uint>>();

        public Dictionary<int, Dictionary<int, uint>> jingMaiNeedItems = new Dictionary<int, Dictionary<int, uint>>();

        /// <summary>
        /// 当前进化等级所需的卡牌等级
        /// </summary>
        internal int? GetEvolutionNeedLevel()
        {
            // The requirement is read from the config for the current EvolutionLevel. The method
            // returns null when that level has no config entry.
            ConfCardEvolutionLevelInfo evolutionLevelInfo = LogicDataHelper.ConfigDataLoader.GetCardEvolutionLevelInfo((int)EvolutionLevel);
            if (evolutionLevelInfo == null)
            {
                return null;
            }
            return (int)evolutionLevelInfo.NeedCardLevel;
        }

        /// <summary>
        /// 当前进化等级所需的飞升等级
        /// </summary>
        internal int? GetEvolutionNeedOverFlyLevel()
        {
            ConfCardEvolutionLevelInfo evolutionLevelInfo = LogicDataHelper.ConfigDataLoader.GetCardEvolutionLevelInfo((int)EvolutionLevel);
            if (evolutionLevelInfo == null)
            {
                return null;
            }
            return (int)evolutionLevelInfo.NeedCardFlyLevel;
        }


        #endregion

        public bool IsLock
        {
            get;
            set;
        }

        public int Star  
        {
            get
            {
                return this.ConfCardInfo.Star;
            }
        }

        public int SubStar
        {
            get
            {
                return this.ConfCardInfo.SubStar;
            }
        }

        public string CardName
        {
            get
            {
                return this.ConfCardInfo.CharacterName;
            }
        }

        public int Gender
        {
            get
            {
                return this.ConfCardInfo.CharacterSex;
            }
        }

        public int NameId
        {
            get
            {
                return this.ConfCardInfo.NameId;
            }
        }

        /// <summary>
        /// 加成=战斗力*(100+天赋技能加成)/100
        /// 战斗力=主角战力/10
        /// </summary>
        public int Power
        {
            // Each evolution level unlocks one entry of ConfPassiveSkillInfoList, and the
            // FightPowerMulti values of the unlocked entries are summed as percentages. Null
            // entries add nothing, and the loop stops at the end of the list.
            get
            {
                int percentageWeight = 0;//天赋加成
                for (int i = 0; i < EvolutionLevel; i++)
                {
                    if (i >= ConfPassiveSkillInfoList.Count)
                    {
                        break;
                    }
                    var skillCfg = ConfPassiveSkillInfoList[i];
                    if (skillCfg == null)
                    {
                        continue;
                    }
                    percentageWeight += skillCfg.FightPowerMulti;
                }
                
                //主界面战斗力 = 主角战斗力/10*(100+天赋技能加成)/100
                return this.FightPower / 10 * (100 + percentageWeight) / 100;
            }
        }

        // 出售价格
        public int SellMoney
        {
            get
            {
                // The sell price is the card's own SellGameMoney plus the base amount for its
                // star. For example, 300 plus 200 gives 500.
                return (int)(ConfCardInfo.SellGameMoney + confCardSellBasicInfo.BasicGameMoney);
            }
        }

        public bool IsInSFExpress { get; set; }
    }
}
