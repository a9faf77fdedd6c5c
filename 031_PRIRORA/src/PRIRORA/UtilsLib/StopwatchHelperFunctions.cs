using System.Diagnostics;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    /// Conversions between Stopwatch timestamp ticks (Stopwatch.GetTimestamp) and milliseconds.
    /// </summary>
    public static class StopwatchHelperFunctions
    {
        /// <summary>
        /// Converts a difference of Stopwatch timestamps to milliseconds.
        /// </summary>
        public static float TimestampTicksToMilliseconds(this long timestampTicks)
        {
            return (float)(timestampTicks * 1000.0 / Stopwatch.Frequency);
        }

        /// <summary>
        /// Converts milliseconds to a difference of Stopwatch timestamps.
        /// </summary>
        public static long MillisecondsToTimestampTicks(int milliseconds)
        {
            return milliseconds * Stopwatch.Frequency / 1000;
        }
    }
}
