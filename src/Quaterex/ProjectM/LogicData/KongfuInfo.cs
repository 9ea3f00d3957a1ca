using Quaterex.ProjectM.Config;

namespace Quaterex.ProjectM.LogicData
{
    /// <summary>
    /// One martial art: its table row and the properties its enhance and reform levels give.
    /// </summary>
    public class KongfuInfo
    {
        public ulong InstanceId { get; set; }
        public int KongfuId { get; private set; }
        public uint EnhanceLevel { get; set; }
        public uint ReformLevel { get; set; }
        public KongfuInfo ServerKongfu { get; set; }
        public ConfKongfu ConfKongfuInfo { get; private set; }

        public KongfuInfo(ulong instanceId, int kongfuId, uint enhanceLevel, uint reformLevel)
        {
            InstanceId = instanceId;
            KongfuId = kongfuId;
            EnhanceLevel = enhanceLevel;
            ReformLevel = reformLevel;
            ConfKongfuInfo = LogicDataHelper.ConfigDataLoader.GetKongfuInfo(kongfuId);
        }

        /// <summary>
        /// The enhance template names up to three properties, each with an initial value and a growth
        /// per enhance level. A property the template does not name gives 0.
        /// </summary>
        public int GetEnhancePropertiesById(PropertiesId id)
        {
            ConfKongfuEnhanceTemplate t = LogicDataHelper.ConfigDataLoader.GetKongfuEnhanceTemplate(ConfKongfuInfo.EnhanceTemplateId);
            if (t == null)
            {
                return 0;
            }
            int level = (int)EnhanceLevel;
            if (t.PropertiesId1 == id)
            {
                return t.PropertiesInit1 + t.PropertiesGrows1 * level;
            }
            if (t.PropertiesId2 == id)
            {
                return t.PropertiesInit2 + t.PropertiesGrows2 * level;
            }
            if (t.PropertiesId3 == id)
            {
                return t.PropertiesInit3 + t.PropertiesGrows3 * level;
            }
            return 0;
        }

        /// <summary>
        /// Reforming grows HP, attack and defence by the row's growth per reform level.
        /// </summary>
        public int GetReformPropertiesById(PropertiesId id)
        {
            switch (id)
            {
                case PropertiesId.HP:
                    return ConfKongfuInfo.ReformPropertiesGrowHP * (int)ReformLevel;
                case PropertiesId.Attack:
                    return ConfKongfuInfo.ReformPropertiesGrowAttack * (int)ReformLevel;
                case PropertiesId.Defence:
                    return ConfKongfuInfo.ReformPropertiesGrowDefence * (int)ReformLevel;
                default:
                    return 0;
            }
        }
    }
}
