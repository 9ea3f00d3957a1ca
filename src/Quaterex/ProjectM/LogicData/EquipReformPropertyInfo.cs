/*
 * Holds the flat reform bonuses that EquipInfo adds onto its own totals.
 */
namespace Quaterex.ProjectM.LogicData
{
    public class EquipReformPropertyInfo
    {
        public int HP { get; set; }
        public int Attack { get; set; }
        public int DamageRecvAdd { get; set; }
        public int DamageAdd { get; set; }
    }
}
