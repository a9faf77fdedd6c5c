using System.Diagnostics;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    /// Converts between <see cref="Stopwatch"/> timestamp ticks (<see cref="Stopwatch.GetTimestamp"/>) and milliseconds.
    /// </summary>
    public static class StopwatchHelperFunctions
    {
        /// <summary>Milliseconds spanned by <paramref name="timestampTicks"/> Stopwatch ticks.</summary>
        public static long TimestampTicksToMilliseconds(this long timestampTicks)
        {
            return timestampTicks * 1000 / Stopwatch.Frequency;
        }

        /// <summary>Stopwatch ticks spanned by <paramref name="milliseconds"/>.</summary>
        public static long MillisecondsToTimestampTicks(this long milliseconds)
        {
            return milliseconds * Stopwatch.Frequency / 1000;
        }
    }
}
