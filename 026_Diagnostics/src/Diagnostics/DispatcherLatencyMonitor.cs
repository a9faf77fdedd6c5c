/*
 * Measures how promptly a WPF dispatcher serves each priority. It runs one 10 ms DispatcherTimer
 * per usable priority and records the Stopwatch gap between that timer's consecutive ticks in an
 * ActivityInfo. The constructor registers "Show" and "Clear" commands on the given command level,
 * which print or reset every priority's stats. A gap close to 10 ms means the priority is served
 * promptly; a longer gap is the extra wait the dispatcher added.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Threading;
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;
using Cmd = PRIRORA.CmdInterp.Cmd;

namespace Diagnostics
{
    /// <summary>
    /// Provides hooks with which to monitor how long a dispatcher actually takes to respond to calls.
    /// </summary>
    internal class DispatcherLatencyMonitor
    {
        /// <summary>
        /// Holds latency stats for a particular dispatcher call priority.
        /// </summary>
        private class ActivityInfo
        {
            #region Constants

            /// <summary>
            /// Only the newest 100 gaps feed the rolling average. The 101st gap pushes out the
            /// oldest one.
            /// </summary>
            private const int RollingWindowSize = 100;

            #endregion

            #region Variables

            /// <summary>
            /// Zero means no tick has been seen yet, so the first tick gives no gap.
            /// </summary>
            private long lastTimestamp;

            private long totalLatency;

            private int sampleCount;

            private long minLatency = long.MaxValue;

            private long maxLatency = long.MinValue;

            private Queue<long> recentLatencies = new Queue<long>();

            #endregion

            #region Constructors

            #endregion

            #region Properties

            public long Max => maxLatency;

            #endregion

            #region Methods/Functions

            public void AddTick(long timestamp)
            {
                // The first tick only stores its timestamp. For example, ticks at 1000 and then
                // 1250 record one gap of 250 Stopwatch ticks.
                if (this.lastTimestamp != 0)
                {
                    long diff = timestamp - this.lastTimestamp;
                    if (diff < minLatency)
                    {
                        minLatency = diff;
                    }
                    if (diff > maxLatency)
                    {
                        maxLatency = diff;
                    }
                    totalLatency += diff;
                    sampleCount++;
                    recentLatencies.Enqueue(diff);
                    if (recentLatencies.Count > RollingWindowSize)
                    {
                        recentLatencies.Dequeue();
                    }
                }
                this.lastTimestamp = timestamp;
            }

            /// <summary>
            /// Min, Max, total and count go back to their start values. The rolling queue and last
            /// timestamp are kept, so the next tick after a reset still yields a gap.
            /// </summary>
            public void Reset()
            {
                minLatency = long.MaxValue;
                maxLatency = long.MinValue;
                totalLatency = 0L;
                sampleCount = 0;
            }

            #endregion

            #region object Members

            public override string ToString()
            {
                // Integer division truncates. For example, a total of 105 over 10 samples gives
                // 10.
                long lifetimeAverage = sampleCount == 0 ? 0L : totalLatency / sampleCount;
                // The rolling sum is divided by the number of gaps held, up to 100. For example,
                // 10 gaps of 20 ms each give 20 ms. Before the first gap, Min and Max show
                // long.MaxValue and long.MinValue.
                return
                    $"Min:{minLatency.TimestampTicksToMilliseconds()}  Max:{maxLatency.TimestampTicksToMilliseconds()}  Lifetime average:{lifetimeAverage.TimestampTicksToMilliseconds()}  Rolling average:{(recentLatencies.Count == 0 ? 0 : recentLatencies.Sum() / recentLatencies.Count).TimestampTicksToMilliseconds()}";
            }
            #endregion
        }

        private readonly Dispatcher dispatcher;

        private readonly Dictionary<DispatcherPriority, ActivityInfo> activityInfos = new Dictionary<DispatcherPriority, ActivityInfo>();

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="commandLevel">The command level to add the latency commands to.</param>
        /// <param name="dispatcher">The dispatcher to monitor.</param>
        /// <param name="updatePeriod">Not used.</param>
        public DispatcherLatencyMonitor(CmdLevel commandLevel, Dispatcher dispatcher, int updatePeriod = 0)
        {
            this.dispatcher = dispatcher;
            // The Show and Clear commands walk activityInfos. They print or reset nothing when no
            // timers were created.
            commandLevel.AddCmd(new Cmd("Show", "Show useful stats from Dispatcher latency test", ShowStats));
            commandLevel.AddCmd(new Cmd("Clear", "Clear (reset) Dispatcher latency test stats", ClearStats));

            StartTimers();
        }

        #endregion

        #region Methods/Functions

        private void StartTimers()
        {
            // With a null dispatcher no timers or stats exist.
            if (dispatcher != null)
            {
                // (Important not to use "Invalid" or "Inactive")
                foreach (DispatcherPriority priority in Enum.GetValues(typeof(DispatcherPriority)))
                {
                    if (priority != DispatcherPriority.Invalid && priority != DispatcherPriority.Inactive)
                    {
                        ActivityInfo activityInfo = new ActivityInfo();
                        // The timer's Tag carries its ActivityInfo, so Timer_Tick finds the stats
                        // from the sender alone, with no dictionary lookup.
                        DispatcherTimer timer = new DispatcherTimer(priority, dispatcher)
                        {
                            Interval = TimeSpan.FromMilliseconds(10),
                            IsEnabled = true,
                            Tag = activityInfo
                        };
                        timer.Tick += Timer_Tick;
                        activityInfos.Add(priority, activityInfo);
                    }
                }
            }
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            try
            {
                // The finally block clears the debug name even if recording the tick throws.
                ThreadManager.AddAndSetDebugName("DispatcherTest.MyTick");
                // Ticks from any other sender, or from a timer without an ActivityInfo tag, are
                // ignored.
                if (sender is DispatcherTimer timer)
                {
                    if (timer.Tag is ActivityInfo info)
                    {
                        info.AddTick(Stopwatch.GetTimestamp());
                    }
                }

            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        private void ShowStats()
        {
            foreach (KeyValuePair<DispatcherPriority, ActivityInfo> kvp in this.activityInfos)
            {
                // Each line shows the priority name followed by that priority's Min, Max, lifetime
                // and rolling averages.
                Console.WriteLine($"{kvp.Key} {kvp.Value}");
            }
        }

        private void ClearStats()
        {
            foreach (KeyValuePair<DispatcherPriority, ActivityInfo> kvp in this.activityInfos)
            {
                kvp.Value.Reset();
            }
        }

        #endregion
    }
}
