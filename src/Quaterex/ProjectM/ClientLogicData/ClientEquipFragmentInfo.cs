/*
 * Holds the client view of equipment fragments: either a protocol record supplies the equip id and
 * collected count, or an equip config entry supplies the id with a count of zero. The required
 * count and stars are read from the equip config entry each time they are accessed, and
 * IsCombineable reports whether enough fragments are held.
 */
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Protocol;

namespace Quaterex.ProjectM.ClientLogicData
{
    /// <summary>
    /// 装备碎片信息
    /// </summary>
    public class ClientEquipFragmentInfo
    {
        public ClientEquipFragmentInfo(ProEquipFragmentInfo proInfo)
        {
            this.ConfEquipInfo = LogicDataHelper.ConfigDataLoader.GetEquipInfo(proInfo.EquipId);
            this.EquipId = proInfo.EquipId;
            this.CurrCount = proInfo.CollectCount;
        }

        public ClientEquipFragmentInfo(ConfEquip equipInfo)
        {
            this.ConfEquipInfo = equipInfo;
            this.EquipId = equipInfo.ID;
            this.CurrCount = 0;
        }

        public ConfEquip ConfEquipInfo { get; private set; }
        /// <summary>
        /// 装备ID
        /// </summary>
        public int EquipId { get; private set; }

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
                return (int)ConfEquipInfo.CombineCount;
            }
        }
        public int Star
        {
            get
            {
                return ConfEquipInfo.Star;
            }
        }
        public int SubStar
        {
            get
            {
                return ConfEquipInfo.SubStar;
            }
        }

        internal bool IsCombineable()
        {
            // Compares the uint collected count with the int CombineCount as long values, so 10
            // held against a CombineCount of 10 returns true.
            return CurrCount >= CombineCount;
        }
    }
}
