using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Threading;
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;

namespace Diagnostics
{
    internal class DispatcherTest
    {
        private readonly Dictionary<DispatcherPriority, TimerStats> statsByPriority =
            new Dictionary<DispatcherPriority, TimerStats>();

        private readonly Dispatcher dispatcher;

        /// <summary>
        ///     Adds the Show and Clear commands to root. If dispatcher is null, no timers are started.
        /// </summary>
        public DispatcherTest(CmdLevel root, Dispatcher dispatcher, int tickIntervalInMs = 0)
        {
            this.dispatcher = dispatcher;
            root.AddCmd(
                new Cmd("Show", "Show useful stats from Dispatcher latency test",
                    ShowStats));
            root.AddCmd(new Cmd("Clear", "Clear (reset) Dispatcher latency test stats",
                                             ClearStats));
            StartTimers();
        }

        private void StartTimers()
        {
            // With no dispatcher, Show and Clear still exist but print nothing, because no stats
            // are registered.
            if (dispatcher == null) return; // a Dispatcher still to be determined
            var tickIntervalInMs = TimeSpan.FromMilliseconds(10);
            foreach (DispatcherPriority priority in Enum.GetValues(typeof (DispatcherPriority)))
            {
                // these are invalid priorities for a DispatcherTimer instance
                if (priority == DispatcherPriority.Invalid) continue;
                if (priority == DispatcherPriority.Inactive) continue;

                var data = new TimerStats();
                // One timer per valid priority, all on the same dispatcher. The measured gap minus
                // 10 ms shows how long each priority waits.
                var timer = new DispatcherTimer(priority, dispatcher) {Interval = tickIntervalInMs, IsEnabled = true, Tag = data};
                timer.Tick += Timer_Tick;
                // Each enum value appears once here, so Add cannot hit a duplicate key.
                statsByPriority.Add(priority, data);
            }
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("DispatcherTest.MyTick");
                var myTimer = sender as DispatcherTimer;
                if (myTimer != null)
                {
                    var stats = myTimer.Tag as TimerStats;
                    if (stats != null)
                        stats.AddTick(Stopwatch.GetTimestamp());
                }
            }
            finally
            {
                // Get rid of the name for debugging
                ThreadManager.ClearDebugName();
            }
        }

        private void ShowStats()
        {
            foreach (var cumulativeData in statsByPriority)
            {
                Console.WriteLine("{0} {1}", cumulativeData.Key, cumulativeData.Value);
            }
        }

        private void ClearStats()
        {
            foreach (var cumulativeData in statsByPriority)
            {
                cumulativeData.Value.Clear();
            }
        }

        #region Nested type: TimerStats

        private class TimerStats
        {
            private long lastTimestamp; // last timestamp
            private long totalTicks; // time spent between all timer ticks
            private int tickCount; // total number of timer ticks that fired
            private const int RollingWindowSize = 100; // the last this many values will get special treatment
            private long minTicks = long.MaxValue;
            private long maxTicks = long.MinValue;
            private Queue<long> recentIntervals = new Queue<long>();

            public long MaxTicks
            {
                get { return maxTicks; }
            }

            public void AddTick(long timestamp)
            {
                // We need last time stamp to measure the timer interval
                // Take care that we DONT sum/min/max initial (0) data bits
                if (lastTimestamp != 0)
                {
                    var diff = timestamp - lastTimestamp;
                    if (diff < minTicks)
                        minTicks = diff;
                    if (diff > maxTicks)
                        maxTicks = diff;
                    totalTicks += diff;
                    tickCount++;
                    recentIntervals.Enqueue(diff);
                    // Keeps only the last 100 intervals for the rolling average.
                    if (recentIntervals.Count > RollingWindowSize)
                        recentIntervals.Dequeue();
                }
                lastTimestamp = timestamp;
            }

            /// <summary>
            /// The rolling queue and lastTimestamp are kept, so the rolling average still shows
            /// intervals from before the Clear.
            /// </summary>
            public void Clear()
            {
                minTicks = long.MaxValue;
                maxTicks = long.MinValue;
                totalTicks = 0;
                tickCount = 0;
            }

            public override string ToString()
            {
                // The rolling sum is divided by the number of intervals stored, up to 100.
                // Example: 10 intervals of 10 ms show a rolling average of 10 ms. Before any tick,
                // Min and Max print their extreme sentinel values.
                return "Min:" + minTicks.TimestampTicksToMilliseconds() + "  " +
                       "Max:" + maxTicks.TimestampTicksToMilliseconds() + "  " +
                       "Lifetime average:" + (tickCount == 0 ? 0 : totalTicks/tickCount).TimestampTicksToMilliseconds() + "  " +
                       "Rolling average:" + (recentIntervals.Count == 0 ? 0 : recentIntervals.Sum()/recentIntervals.Count).TimestampTicksToMilliseconds();
            }
        }

        #endregion
    }
}
