/*
 * Builds a client view of a kongfu from its protocol message and answers UI questions by combining
 * its enhance and reform levels with config rows fetched through LogicDataHelper.ConfigDataLoader.
 * The constructor copies experience and, by default, precomputes per-step reform costs into three
 * dictionaries that GetCurrentReformNeedMoney later reads by ReformLevel. Next-level property
 * lists are produced by briefly raising the level, calling the base class's per-property
 * calculators, and lowering it again. Card links are cached in a static map shared by every
 * instance and by the static GetLinkList overload. The fragment classes pair a kongfu id with
 * per-index fragment counts, built from a protocol message or a config row.
 */
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Protocol;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Quaterex.ProjectM.ClientLogicData
{
    public class ClientKongfuInfo : KongfuInfo
    {
        /// <summary>
        /// Ids and levels go to the base constructor. needFillReformInfo=false skips building the
        /// reform cost tables, leaving them empty, so GetCurrentReformNeedMoney then returns 0 for
        /// every level.
        /// </summary>
        public ClientKongfuInfo(ProKongfuInfo proInfo, bool needFillReformInfo = true)
            : base(proInfo.InstanceId, proInfo.KongfuId, proInfo.EnhanceLevel, proInfo.ReformLevel)
        {
            this.CurrentExp = proInfo.CurrentExp;
            this.TotalExp = proInfo.TotalExp;

            // Points the base class's ServerKongfu member at this same object.
            ServerKongfu = this;

            if (needFillReformInfo)
            {
                FillReformNeedThings();
            }
        }

        /// <summary>
        /// Static cache from kongfu id to the cards that link it, filled lazily by both GetLinkList
        /// overloads and shared by all instances; nothing here ever removes or refreshes an entry.
        /// </summary>
        private static Dictionary<int, List<ClientKongfuLinkInfo>> KongfuLinkMap = new Dictionary<int, List<ClientKongfuLinkInfo>>();

        public bool IsEquiped()
        {
            return this.IsEquip;
        }

        public ClientCardInfo GetOwner()
        {
            return this.OwnerCard;
        }

        public bool IsEquip;

        public ClientCardInfo OwnerCard;

        public UInt32 CurrentExp { get; set; }

        public UInt32 TotalExp { get; set; }

        public Int32 SubStar
        {
            get
            {
                return ConfKongfuInfo.SubStar;
            }
        }

        public Int32 Star
        {
            get
            {
                return ConfKongfuInfo.Star;
            }
        }

        /// <summary>
        /// Only exact equality with the config maximum counts as top, so a level above
        /// EnhanceLevelMax reads as not top.
        /// </summary>
        public bool IsEnhanceTop
        {
            get
            {
                return EnhanceLevel == ConfKongfuInfo.EnhanceLevelMax;
            }
        }

        public bool IsReformTop
        {
            get
            {
                return ReformLevel == ConfKongfuInfo.ReformLevelMax;
            }
        }

        public int EnhanceProvideExp
        {
            get
            {
                return ConfKongfuInfo.EnhanceExp;
            }
        }

        public int EnhanceLevelMax
        {
            get
            {
                return ConfKongfuInfo.EnhanceLevelMax;
            }
        }

        /// <summary>
        /// Returns the cached list for this KongfuId if present. Otherwise it scans every card
        /// config, takes at most one link per card because of the break, caches the result even
        /// when it is empty, and returns it. The instance and static overloads share one cache, so
        /// whichever runs first fills it.
        /// </summary>
        public List<ClientKongfuLinkInfo> GetLinkList()
        {
            if (KongfuLinkMap.ContainsKey(this.KongfuId)) {
                return KongfuLinkMap[this.KongfuId];
            }

            Dictionary<int, ConfCardInfo> cardInfoMap = LogicDataHelper.ConfigDataLoader.GetCardInfoMap();
            List<ClientKongfuLinkInfo> result = new List<ClientKongfuLinkInfo>();

            //遍历cardInfoMap
            foreach (KeyValuePair<int, ConfCardInfo> kvp in cardInfoMap)
            {
                //遍历kongfuLink找kongfu匹配
                List<CardInfoKongfuLink> confKongfuLinks = ((ConfCardInfo)kvp.Value).KongfuLink;
                foreach (CardInfoKongfuLink link in confKongfuLinks)
                {
                    if (link.KongfuId == KongfuId)
                    {
                        ClientKongfuLinkInfo linkedCardInfo = new ClientKongfuLinkInfo((ConfCardInfo)kvp.Value, link);
                        result.Add(linkedCardInfo);
                        break;
                    }
                }
            }

            KongfuLinkMap.Add(this.KongfuId, result);
            return result;
        }

        //获得武功增加的属性
        public List<KeyValuePair<ConfPropertiesNameInfo, int>> GetEnhancePropertiesList()
        {
            ConfKongfuEnhanceTemplate confKongfuEnhanceTemplate = LogicDataHelper.ConfigDataLoader.GetKongfuEnhanceTemplate(ConfKongfuInfo.EnhanceTemplateId);
            if (confKongfuEnhanceTemplate != null)
            {

                ConfPropertiesNameInfo[] infos = new ConfPropertiesNameInfo[3];
                infos[0] = LogicDataHelper.ConfigDataLoader.GetPropertiesNameInfo(confKongfuEnhanceTemplate.PropertiesId1);
                infos[1] = LogicDataHelper.ConfigDataLoader.GetPropertiesNameInfo(confKongfuEnhanceTemplate.PropertiesId2);
                infos[2] = LogicDataHelper.ConfigDataLoader.GetPropertiesNameInfo(confKongfuEnhanceTemplate.PropertiesId3);

                List<KeyValuePair<ConfPropertiesNameInfo, int>> result = new List<KeyValuePair<ConfPropertiesNameInfo, int>>();
                foreach (ConfPropertiesNameInfo info in infos)
                {
                    if (info != null)
                    {
                        int grow = GetEnhancePropertiesById((Quaterex.ProjectM.Config.PropertiesId)info.PropertiesId);
                        result.Add(new KeyValuePair<ConfPropertiesNameInfo, int>(info, grow));
                    }
                }

                return result;
            }

            //error
            return null;
        }

        //下一级增加的属性
        public List<KeyValuePair<ConfPropertiesNameInfo, int>> GetNextEnhancePropertiesList()
        {
            if (ConfKongfuInfo.EnhanceLevelMax == EnhanceLevel)
            {
                return null;
			}

            ConfKongfuEnhanceTemplate confKongfuEnhanceTemplate = LogicDataHelper.ConfigDataLoader.GetKongfuEnhanceTemplate(ConfKongfuInfo.EnhanceTemplateId);
            if (confKongfuEnhanceTemplate != null)
            {

                ConfPropertiesNameInfo[] infos = new ConfPropertiesNameInfo[3];
                infos[0] = LogicDataHelper.ConfigDataLoader.GetPropertiesNameInfo(confKongfuEnhanceTemplate.PropertiesId1);
                infos[1] = LogicDataHelper.ConfigDataLoader.GetPropertiesNameInfo(confKongfuEnhanceTemplate.PropertiesId2);
                infos[2] = LogicDataHelper.ConfigDataLoader.GetPropertiesNameInfo(confKongfuEnhanceTemplate.PropertiesId3);

                List<KeyValuePair<ConfPropertiesNameInfo, int>> result = new List<KeyValuePair<ConfPropertiesNameInfo, int>>();

                // The base calculator reads EnhanceLevel, so the level is raised by one for the
                // loop and lowered afterwards. For example, at level 4 the values are computed as
                // level 5, and the object is back at 4 on return.
                this.EnhanceLevel++;

                foreach (ConfPropertiesNameInfo info in infos)
                {
                    if (info != null)
                    {
                        int grow = GetEnhancePropertiesById((Quaterex.ProjectM.Config.PropertiesId)info.PropertiesId);
                        result.Add(new KeyValuePair<ConfPropertiesNameInfo, int>(info, grow));
                    }
                }

                this.EnhanceLevel--;

                return result;
            }

            //error
            return null;
        }

        /// <summary>
        /// Always checks HP, Attack and Defence, in that order, and omits any whose reform growth
        /// in config is zero. If only Attack growth is nonzero, the list has one entry.
        /// </summary>
        public List<KeyValuePair<ConfPropertiesNameInfo, int>> GetReformPropertiesList()
        {
            ConfPropertiesNameInfo[] infos = new ConfPropertiesNameInfo[3];

            infos[0] = LogicDataHelper.ConfigDataLoader.GetPropertiesNameInfo(PropertiesId.HP);
            infos[1] = LogicDataHelper.ConfigDataLoader.GetPropertiesNameInfo(PropertiesId.Attack);
            infos[2] = LogicDataHelper.ConfigDataLoader.GetPropertiesNameInfo(PropertiesId.Defence);

            List<KeyValuePair<ConfPropertiesNameInfo, int>> result = new List<KeyValuePair<ConfPropertiesNameInfo, int>>();
            foreach (ConfPropertiesNameInfo info in infos)
            {
                if (info != null)
                {
                    if (info.PropertiesId == (int)PropertiesId.HP && ConfKongfuInfo.ReformPropertiesGrowHP == 0) {
                        continue;
                    }

                    if (info.PropertiesId == (int)PropertiesId.Attack && ConfKongfuInfo.ReformPropertiesGrowAttack == 0) {
                        continue;
                    }

                    if (info.PropertiesId == (int)PropertiesId.Defence && ConfKongfuInfo.ReformPropertiesGrowDefence == 0) {
                        continue;
                    }

                    int grow = GetReformPropertiesById((Quaterex.ProjectM.Config.PropertiesId)info.PropertiesId);
                    result.Add(new KeyValuePair<ConfPropertiesNameInfo, int>(info, grow));
                }
            }

            return result;
        }

        /// <summary>
        /// Same filtering as GetReformPropertiesList, but evaluated at ReformLevel + 1. There is no
        /// max-level check here, so at top the values are computed for a level beyond the maximum.
        /// </summary>
        public List<KeyValuePair<ConfPropertiesNameInfo, int>> GetNextReformPropertiesList()
        {
            ConfPropertiesNameInfo[] infos = new ConfPropertiesNameInfo[3];
            infos[0] = LogicDataHelper.ConfigDataLoader.GetPropertiesNameInfo(PropertiesId.HP);
            infos[1] = LogicDataHelper.ConfigDataLoader.GetPropertiesNameInfo(PropertiesId.Attack);
            infos[2] = LogicDataHelper.ConfigDataLoader.GetPropertiesNameInfo(PropertiesId.Defence);

            List<KeyValuePair<ConfPropertiesNameInfo, int>> result = new List<KeyValuePair<ConfPropertiesNameInfo, int>>();
            // Temporary bump so GetReformPropertiesById reads the next level, undone after the
            // loop.
            this.ReformLevel++;
            foreach (ConfPropertiesNameInfo info in infos)
            {
                if (info != null)
                {
                    if (info.PropertiesId == (int)PropertiesId.HP && ConfKongfuInfo.ReformPropertiesGrowHP == 0)
                    {
                        continue;
                    }

                    if (info.PropertiesId == (int)PropertiesId.Attack && ConfKongfuInfo.ReformPropertiesGrowAttack == 0)
                    {
                        continue;
                    }

                    if (info.PropertiesId == (int)PropertiesId.Defence && ConfKongfuInfo.ReformPropertiesGrowDefence == 0)
                    {
                        continue;
                    }
                    int grow = GetReformPropertiesById((Quaterex.ProjectM.Config.PropertiesId)info.PropertiesId);
                    result.Add(new KeyValuePair<ConfPropertiesNameInfo, int>(info, grow));
                }
            }
            this.ReformLevel--;
            return result;
        }

        /// <summary>
        /// Static form of the instance GetLinkList for any kongfu id, using the same scan, the same
        /// one-link-per-card rule and the same shared cache.
        /// </summary>
        public static List<ClientKongfuLinkInfo> GetLinkList(int kongfuId)
        {
            if (!KongfuLinkMap.ContainsKey(kongfuId)) {

                Dictionary<int, ConfCardInfo> cardInfoMap = LogicDataHelper.ConfigDataLoader.GetCardInfoMap();
                List<ClientKongfuLinkInfo> result = new List<ClientKongfuLinkInfo>();

                //遍历cardInfoMap
                foreach (KeyValuePair<int, ConfCardInfo> kvp in cardInfoMap)
                {
                    //遍历kongfuLink找kongfu匹配
                    List<CardInfoKongfuLink> confKongfuLinks = kvp.Value.KongfuLink;
                    foreach (CardInfoKongfuLink link in confKongfuLinks)
                    {
                        if (link.KongfuId == kongfuId)
                        {
                            ClientKongfuLinkInfo linkedCardInfo = new ClientKongfuLinkInfo(kvp.Value, link);
                            result.Add(linkedCardInfo);
                            break;
                        }
                    }
                }

                KongfuLinkMap.Add(kongfuId, result);
                return result;
            }

            return KongfuLinkMap[kongfuId];
        }

        /// <summary>
        /// The money table is keyed by reform step index, so ReformLevel 0 reads the first entry of
        /// the template's ReformCostIdList. Returns 0 when the level has no entry, which happens
        /// when the template or that step's cost row was missing, or when the level is past the end
        /// of the list.
        /// </summary>
        public UInt32 GetCurrentReformNeedMoney()
        {
            UInt32 result;
            if (reformNeedMoney.TryGetValue((int)ReformLevel, out result))
                return result;

            return 0;
        }

        /// <summary>
        /// Returns null at max enhance level, and also when the loader returns Int32.MaxValue,
        /// which is treated as having no cost for the next level. EnhanceLevel is cast to int and
        /// Star to byte for the lookup.
        /// </summary>
        public UInt32? GetCurrentEnhanceNeedExp()
        {
            if (IsEnhanceTop)
            {
                return null;
            }
            
            UInt32 cost = LogicDataHelper.ConfigDataLoader.GetKongfuLevelUpExp((int)EnhanceLevel, (byte)Star);
            if (cost == (UInt32)Int32.MaxValue) {
                return null;
            }
            
            return cost;
        }

        /// <summary>
        /// For each position i in the template's ReformCostIdList, records the items, kongfus and
        /// game money that step needs. Repeated ids within one step are summed: a step listing item
        /// 7 twice with counts 2 and 3 stores 7 → 5. Calling it a second time on the same object
        /// would throw on the money Add because index i already exists.
        /// </summary>
        protected void FillReformNeedThings()
        {
            ConfKongfuReformTemplate confTemplate = LogicDataHelper.ConfigDataLoader.GetKongfuReformTemplate(ConfKongfuInfo.ReformTemplateId);

            if (confTemplate == null)
            {
                Debug.LogError("ClientKongfuInfo.FillReformNeedThings: could not find reform template when templateId={0}", ConfKongfuInfo.ReformTemplateId.ToString());
                return;
            }

            for (int i = 0; i < confTemplate.ReformCostIdList.Count; i++)
            {
                ConfKongfuReformCost costInfo = LogicDataHelper.ConfigDataLoader.GetKongfuReformCost(confTemplate.ReformCostIdList[i]);
                // A missing cost row leaves step i without any item, kongfu or money entry, while
                // later steps keep their own indices.
                if (costInfo == null)
                {
                    Debug.LogError("ClientKongfuInfo.FillReformNeedThings: could not find reform cost info when costId={0}", confTemplate.ReformCostIdList[i].ToString());
                    continue;
                }

                foreach (KongfuReformCostItemList item in costInfo.ItemList)
                {
                    // An inner dictionary is created only when a step has at least one item, so
                    // callers must check for the key rather than expect an empty map.
                    if (!reformNeedItems.ContainsKey(i)) {
                        reformNeedItems.Add(i, new Dictionary<int, UInt32>());
                    }

                    Dictionary<int, UInt32> itemDict = reformNeedItems[i];

                    if (itemDict.ContainsKey(item.ItemId))
                        itemDict[item.ItemId] += item.Num;
                    else
                        itemDict.Add(item.ItemId, item.Num);
                }

                foreach (KongfuReformCostKongfuList kongfu in costInfo.KongfuList)
                {
                    if (!reformNeedKongfus.ContainsKey(i)) {
                        reformNeedKongfus.Add(i, new Dictionary<int, UInt32>());
                    }

                    Dictionary<int, UInt32> kongfuDict = reformNeedKongfus[i];

                    if (kongfuDict.ContainsKey(kongfu.KongfuId))
                        kongfuDict[kongfu.KongfuId] += kongfu.Num;
                    else
                        kongfuDict.Add(kongfu.KongfuId, kongfu.Num);
                }

                reformNeedMoney.Add(i, (UInt32)costInfo.GameMoney);
            }
        }

        /// <summary>
        /// Returns the string-table text for the four known subtypes and null for any other
        /// subtype.
        /// </summary>
        public string GetKongfuTypeName()
        {
            switch (ConfKongfuInfo.SubType)
            {
                case KongfuSubType.KongfuSubType_WaiGong:
                    return LogicDataHelper.ConfigDataLoader.GetStringTableInfo("WaiGong", string.Empty).Value;
                case KongfuSubType.KongfuSubType_QingGong:
                    return LogicDataHelper.ConfigDataLoader.GetStringTableInfo("QingGong", string.Empty).Value;
                case KongfuSubType.KongfuSubType_NeiGong:
                    return LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NeiGong", string.Empty).Value;
                case KongfuSubType.KongfuSubType_QiTaGong:
                    return LogicDataHelper.ConfigDataLoader.GetStringTableInfo("QiTaGong", string.Empty).Value;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Step index → (item id → total count) for each reform step; filled by
        /// FillReformNeedThings.
        /// </summary>
        public Dictionary<int, Dictionary<int, UInt32>> reformNeedItems = new Dictionary<int, Dictionary<int, UInt32>>();
        /// <summary>
        /// Step index → (kongfu id → total count), built in the same way as the item table.
        /// </summary>
        public Dictionary<int, Dictionary<int, UInt32>> reformNeedKongfus = new Dictionary<int, Dictionary<int, UInt32>>();
        /// <summary>
        /// Step index → game money; GetCurrentReformNeedMoney reads it by ReformLevel.
        /// </summary>
        public Dictionary<int, UInt32> reformNeedMoney = new Dictionary<int, UInt32>();
    }

    /// <summary>
    /// One fragment slot: its index and how many pieces are held there.
    /// </summary>
    public class KongfuFragment
    {
        public KongfuFragment(Int16 index,int num)
        {
            Index = index;
            Num = num;
        }

        public Int16 Index { get; set; }
        public Int32 Num { get; set; }
    }

    public class ClientKongfuFragmentInfo
    {
        /// <summary>
        /// Looks up the config row by the message's KongfuId and copies each fragment's index and
        /// count. Index is narrowed to short, and a missing config row would fail on the SubStar
        /// read.
        /// </summary>
        public ClientKongfuFragmentInfo(ProKongfuFragmentInfo proInfo)
        {
            ConfKongfuInfo = LogicDataHelper.ConfigDataLoader.GetKongfuInfo(proInfo.KongfuId);
            this.KongfuId = proInfo.KongfuId;
            this.SubStar = ConfKongfuInfo.SubStar;
            this.CombineCount = (int)ConfKongfuInfo.CombineCount;
            Fragment = new List<KongfuFragment>();
            for (Int16 i=0;i<proInfo.Fragment.Count;i++)
            {
                Fragment.Add(new KongfuFragment((short)proInfo.Fragment[i].Index, proInfo.Fragment[i].Num));
            }
        }

        /// <summary>
        /// Built from config alone, so the fragment list starts empty and CurrCount is 0.
        /// </summary>
        public ClientKongfuFragmentInfo(ConfKongfu kongfuInfo)
        {
            ConfKongfuInfo = kongfuInfo;
            this.KongfuId = kongfuInfo.ID;
            this.SubStar = kongfuInfo.SubStar;
            this.CombineCount = (int)kongfuInfo.CombineCount;
            Fragment = new List<KongfuFragment>();
        }

        public ConfKongfu ConfKongfuInfo { get; private set; }
        public Int32 KongfuId { get; private set; }
        public Int32 SubStar { get; set; }
        
        /// <summary>
        /// Counts slots that hold at least one piece rather than summing pieces. For example,
        /// counts [2, 0, 1] give 2. Null slots are skipped.
        /// </summary>
        public Int32 CurrCount {
            get
            {
                Int32 count = 0;
                foreach(KongfuFragment kf in Fragment)
                {
                    if(kf!=null && kf.Num>0)
                    {
                        count++;
                    }
                }

                return count;
            }
        }

        /// <summary>
        /// Copied from the config row's CombineCount when the object is constructed.
        /// </summary>
        public Int32 CombineCount { get; set; }
        public List<KongfuFragment> Fragment;
    }
}
