/*
 * Builds one equipment item's stat bonuses from two config rows, which the constructor looks up
 * once through the static LogicDataHelper.ConfigDataLoader. That loader must be set before any
 * EquipInfo is created. EnhanceLevel and ReformInfo stay settable, and every bonus property reads
 * them again on each call, so a change shows in the next read.
 */
using Quaterex.ProjectM.Config;

namespace Quaterex.ProjectM.LogicData
{
    /// <summary>
    /// One piece of equipment: its table row and the bonuses it gives the card wearing it.
    /// </summary>
    public class EquipInfo
    {
        public ulong InstanceId { get; set; }
        public int EquipId { get; private set; }
        public uint EnhanceLevel { get; set; }
        public EquipReformPropertyInfo ReformInfo { get; set; }
        public EquipInfo ServerEquip { get; set; }
        public ConfEquip ConfEquipInfo { get; private set; }
        public ConfPropertiesGrowsTemplate GrowsTemplateConf { get; private set; }

        public EquipInfo(ulong instanceId, int equipId, uint enhanceLevel, EquipReformPropertyInfo reformInfo)
        {
            InstanceId = instanceId;
            EquipId = equipId;
            EnhanceLevel = enhanceLevel;
            ReformInfo = reformInfo;
            ConfEquipInfo = LogicDataHelper.ConfigDataLoader.GetEquipInfo(equipId);
            // This lookup must follow the equipment lookup, because the template id is read from
            // the row just loaded.
            GrowsTemplateConf = LogicDataHelper.ConfigDataLoader.GetPropertiesGrowsTemplate(ConfEquipInfo.PropertiesGrowsTemplateId);
        }

        // Initial value plus the growth per enhance level, plus what reforming added.
        public int HPAdd { get { return ConfEquipInfo.InitPropertiesHP + GrowsTemplateConf.PropertiesHPGrows * (int)EnhanceLevel + (ReformInfo == null ? 0 : ReformInfo.HP); } }
        /// <summary>
        /// Example: InitPropertiesAttack 50, PropertiesAttackGrows 8, EnhanceLevel 3 and a reform
        /// Attack of 10 give 50 + 8 * 3 + 10 = 84; with ReformInfo null the same item gives 74.
        /// </summary>
        public int AttackAdd { get { return ConfEquipInfo.InitPropertiesAttack + GrowsTemplateConf.PropertiesAttackGrows * (int)EnhanceLevel + (ReformInfo == null ? 0 : ReformInfo.Attack); } }
        /// <summary>
        /// Both damage bonuses come only from reforming, so an unreformed item gives 0 for each.
        /// </summary>
        public int DamageAdd { get { return ReformInfo == null ? 0 : ReformInfo.DamageAdd; } }
        public int DamageRecvAdd { get { return ReformInfo == null ? 0 : ReformInfo.DamageRecvAdd; } }
    }
}
