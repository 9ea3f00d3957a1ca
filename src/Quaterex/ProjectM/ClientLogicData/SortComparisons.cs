/*
 * Provides comparison delegates that sort card, equipment and kongfu lists by one chosen field.
 * When that field ties, each falls back to a shared chain ending in the id, so equal keys still
 * sort deterministically.
 */
using System;

namespace Quaterex.ProjectM.ClientLogicData
{
    /// <summary>
    /// The orders the card, equipment and martial-art lists can be shown in: the named value first, largest
    /// first, then by id so that equal entries keep a stable order.
    /// </summary>
    public static class SortComparisons
    {
        /// <summary>
        /// Reverses the natural order so that larger values come first; for example, Desc(5, 3) is
        /// -1.
        /// </summary>
        private static int Desc(int a, int b) { return b.CompareTo(a); }

        /// <summary>
        /// Ties go by star descending, then level descending, then card id ascending. With stars 5
        /// and 5 and levels 30 and 20, the level-30 card comes first. Unique ids make the order
        /// total, which matters because List.Sort is not stable.
        /// </summary>
        private static int CardTie(ClientCardInfo a, ClientCardInfo b)
        {
            int c = Desc(a.Star, b.Star);
            if (c == 0) c = Desc(a.Level, b.Level);
            return c != 0 ? c : a.CardId.CompareTo(b.CardId);
        }

        public static readonly Comparison<ClientCardInfo> CardSortByDefalut = CardTie;
        /// <summary>
        /// Profession sorts ascending by its enum value, unlike the value keys, which sort
        /// descending.
        /// </summary>
        public static readonly Comparison<ClientCardInfo> CardSortByProfession = (a, b) => { int c = a.ConfCardInfo.ProfessionType.CompareTo(b.ConfCardInfo.ProfessionType); return c != 0 ? c : CardTie(a, b); };
        public static readonly Comparison<ClientCardInfo> CardSortByHP = (a, b) => { int c = Desc(a.HPMax, b.HPMax); return c != 0 ? c : CardTie(a, b); };
        public static readonly Comparison<ClientCardInfo> CardSortByAttack = (a, b) => { int c = Desc(a.Attack, b.Attack); return c != 0 ? c : CardTie(a, b); };
        public static readonly Comparison<ClientCardInfo> CardSortByLevel = (a, b) => { int c = Desc(a.Level, b.Level); return c != 0 ? c : CardTie(a, b); };
        /// <summary>
        /// SubStar ascends here; CardSortBySubStarDec is the descending form.
        /// </summary>
        public static readonly Comparison<ClientCardInfo> CardSortBySubStar = (a, b) => { int c = a.SubStar.CompareTo(b.SubStar); return c != 0 ? c : CardTie(a, b); };
        public static readonly Comparison<ClientCardInfo> CardSortBySubStarDec = (a, b) => { int c = Desc(a.SubStar, b.SubStar); return c != 0 ? c : CardTie(a, b); };

        /// <summary>
        /// Follows the same chain as CardTie, with enhance level in place of level and the equip id
        /// as the last key.
        /// </summary>
        private static int EquipTie(ClientEquipInfo a, ClientEquipInfo b)
        {
            int c = Desc(a.Star, b.Star);
            if (c == 0) c = Desc((int)a.EnhanceLevel, (int)b.EnhanceLevel);
            return c != 0 ? c : a.EquipId.CompareTo(b.EquipId);
        }

        public static readonly Comparison<ClientEquipInfo> EquipSortByDefault = EquipTie;
        public static readonly Comparison<ClientEquipInfo> EquipSortByType = (a, b) => { int c = a.EquipType.CompareTo(b.EquipType); return c != 0 ? c : EquipTie(a, b); };
        public static readonly Comparison<ClientEquipInfo> EquipSortByHP = (a, b) => { int c = Desc(a.HPAdd, b.HPAdd); return c != 0 ? c : EquipTie(a, b); };
        public static readonly Comparison<ClientEquipInfo> EquipSortByAttack = (a, b) => { int c = Desc(a.AttackAdd, b.AttackAdd); return c != 0 ? c : EquipTie(a, b); };
        /// <summary>
        /// Enhance level leads here, then star; the enhance-level step inside EquipTie is then
        /// always a tie.
        /// </summary>
        public static readonly Comparison<ClientEquipInfo> EquipSortLevel = (a, b) => { int c = Desc((int)a.EnhanceLevel, (int)b.EnhanceLevel); return c != 0 ? c : EquipTie(a, b); };
        public static readonly Comparison<ClientEquipInfo> EquipSortBySubStar = (a, b) => { int c = a.SubStar.CompareTo(b.SubStar); return c != 0 ? c : EquipTie(a, b); };
        public static readonly Comparison<ClientEquipInfo> EquipSortBySubStarDec = (a, b) => { int c = Desc(a.SubStar, b.SubStar); return c != 0 ? c : EquipTie(a, b); };

        public static readonly Comparison<ClientKongfuInfo> KongfuSortByDefault = (a, b) =>
        {
            // Star is read from the ConfKongfuInfo row rather than from the client object.
            int c = Desc(a.ConfKongfuInfo.Star, b.ConfKongfuInfo.Star);
            if (c == 0) c = Desc((int)a.EnhanceLevel, (int)b.EnhanceLevel);
            return c != 0 ? c : a.KongfuId.CompareTo(b.KongfuId);
        };
        /// <summary>
        /// Sorts by sub star descending, then falls back to the whole default chain, ending on the
        /// kongfu id.
        /// </summary>
        public static readonly Comparison<ClientKongfuInfo> KongfuSortBySunstartDec = (a, b) => { int c = Desc(a.ConfKongfuInfo.SubStar, b.ConfKongfuInfo.SubStar); return c != 0 ? c : KongfuSortByDefault(a, b); };
    }
}
