/*
 * Copies the free-draw counters from a MallInfoAck into plain fields and turns its three next-time
 * numbers into DateTime values. PlayerContext's EventOnMallInfoAck carries this class.
 */
using System;
using Quaterex.ProjectM.Protocol;

namespace Quaterex.ProjectM.Core
{
    /// <summary>
    /// The mall's free draws: for each draw kind, how many are left and when the next one comes.
    /// </summary>
    public class MallInfo
    {
        public DateTime GachaCountAddNextTime;
        public int GachaCountLeft;
        public DateTime RareGachaCountAddNextTime;
        public int RareGachaCountLeft;
        public DateTime SuperRareGachaCountAddNextTime;
        public int SuperRareGachaCountLeft;
        public int SuperRareGachaOutBurstCount;

        public MallInfo(MallInfoAck msg)
        {
            // new DateTime(long) reads the number as ticks of 100 ns since 1 January of year 1,
            // with Kind Unspecified. A value of 0 gives DateTime.MinValue, and a negative count or
            // one past DateTime.MaxValue throws ArgumentOutOfRangeException.
            GachaCountAddNextTime = new DateTime(msg.GachaCountAddNextTime);
            GachaCountLeft = msg.GachaCountLeft;
            RareGachaCountAddNextTime = new DateTime(msg.RareGachaCountAddNextTime);
            RareGachaCountLeft = msg.RareGachaCountLeft;
            SuperRareGachaCountAddNextTime = new DateTime(msg.SuperRareGachaCountAddNextTime);
            SuperRareGachaCountLeft = msg.SuperRareGachaCountLeft;
            SuperRareGachaOutBurstCount = msg.SuperRareGachaOutBurstCount;
        }
    }
}
