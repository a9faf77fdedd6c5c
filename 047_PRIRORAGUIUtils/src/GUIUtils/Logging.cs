/*
 * Provides the shared trace source, set at error level, through which the converters report failed
 * conversions.
 */
using PRIRORA.UtilsLib.Platform;
using System.Diagnostics;

namespace GUIUtils
{
    using PRIRORA.Severity;

    internal static class Logging
    {
        public static SeverityTraceSource _severityTraceData = new SeverityTraceSource(
                "Converters",
                SourceLevels.Error,
				!ProcessUtil.IsInDesignMode);
    }
}
