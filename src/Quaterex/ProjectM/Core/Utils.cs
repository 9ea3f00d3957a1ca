using System;

namespace Quaterex.ProjectM.Core
{
    public static class Utils
    {
        /// <summary>A countdown as hh:mm:ss; a span already past reads 00:00:00.</summary>
        public static string TimeSpanToString(TimeSpan span)
        {
            if (span < TimeSpan.Zero)
                span = TimeSpan.Zero;
            return string.Format("{0:D2}:{1:D2}:{2:D2}", (int)span.TotalHours, span.Minutes, span.Seconds);
        }
    }
}
