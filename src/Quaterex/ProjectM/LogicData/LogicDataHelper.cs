/*
 * Holds one static config loader, shared process-wide, which EquipInfo and KongfuInfo constructors
 * read.
 */
using Quaterex.ProjectM.Config;

namespace Quaterex.ProjectM.LogicData
{
    public static class LogicDataHelper
    {
        public delegate void UserGuideUIFinishCallback();

        public static IConfigDataLoader ConfigDataLoader { get; set; }
    }
}
