using System;
using System.Diagnostics;

namespace WelveZo.Device
{
    /// <summary>
    /// Lets a repeated action (a log line, a request) through, then refuses it for a quiet period
    /// that doubles each time it is let through, up to a maximum; a long quiet spell resets it.
    /// </summary>
    internal sealed class ExpBackoffThrottler
    {
        private static readonly long initialPeriodTicks = Stopwatch.Frequency / 10;
        private static readonly long maximumPeriodTicks = Stopwatch.Frequency * 60;

        private readonly object sync = new object();
        private long periodTicks = initialPeriodTicks;
        private long nextAllowedTicks = long.MinValue;

        /// <summary>
        /// Returns true when the current call should be refused.
        /// </summary>
        public bool ShouldThrottle()
        {
            lock (sync)
            {
                long now = Stopwatch.GetTimestamp();
                if (nextAllowedTicks != long.MinValue && now < nextAllowedTicks)
                {
                    return true;
                }

                if (nextAllowedTicks != long.MinValue && now - nextAllowedTicks > maximumPeriodTicks)
                {
                    periodTicks = initialPeriodTicks;
                }

                nextAllowedTicks = now + periodTicks;
                periodTicks = Math.Min(periodTicks * 2, maximumPeriodTicks);
                return false;
            }
        }
    }
}
