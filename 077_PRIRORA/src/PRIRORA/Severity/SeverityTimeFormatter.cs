using System;
using System.Globalization;

namespace PRIRORA.Severity
{
    /// <summary>The time stamp of a trace line.</summary>
    public static class SeverityTimeFormatter
    {
        public static string FormatTime(DateTime time)
        {
            return time.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
        }
    }
}
