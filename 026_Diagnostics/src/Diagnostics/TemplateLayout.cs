/*
 * Measures Dispatcher latency per priority by running one DispatcherTimer at every usable
 * priority, each set to tick every 10 ms. Each tick records the Stopwatch time since that timer's
 * previous tick in the AssistantStream carried in its Tag, so a gap well above 10 ms shows how
 * long work at that priority waited. The constructor registers Show and Clear commands that print
 * or reset these figures for all priorities.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Threading;
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;

namespace Diagnostics
{
    // Monitoring of Dispatcher latency
    internal class TemplateLayout
    {
        private readonly Dispatcher dispatcher;
        private readonly Dictionary<DispatcherPriority, AssistantStream> latencies = new Dictionary<DispatcherPriority, AssistantStream>();

        // Constructor defines diagnostic commands for diagnostic subsystem
        public TemplateLayout(CmdLevel cmdLevel, Dispatcher dispatcher, int unused = 0)
        {
            // The commands are added even without a dispatcher, in which case no timers exist and
            // Show prints nothing.
            this.dispatcher = dispatcher;
            cmdLevel.AddCmd(new Cmd("Show", "Show useful stats from Dispatcher latency test", ShowStats));
            cmdLevel.AddCmd(new Cmd("Clear", "Clear (reset) Dispatcher latency test stats", ClearStats));

            // For each valid priority create a timer
            InitializeTimers();
        }

        // Initializes timers for each valid priority, one timer for one priority.
        private void InitializeTimers()
        {
            if (dispatcher == null)
                return;
            // Invalid and Inactive are skipped; every other priority gets its own timer and stats
            // entry.
            foreach (DispatcherPriority priority in Enum.GetValues(typeof(DispatcherPriority)))
            {
                if (priority == DispatcherPriority.Invalid || priority == DispatcherPriority.Inactive)
                    continue;
                AssistantStream latencyInfo = new AssistantStream();
                // Setting IsEnabled in the initializer starts the timer at once, and the Tag lets
                // one shared handler find the right stats.
                var timer = new DispatcherTimer(priority, dispatcher)
                {
                    Interval = TimeSpan.FromMilliseconds(10),
                    IsEnabled = true,
                    Tag = latencyInfo
                };
                timer.Tick += Timer_Tick;
                latencies.Add(priority, latencyInfo);
            }
        }

        // The timer's Tick event handler. It is called by a DispatcherTimer when it gets executed by Dispatcher.
        private void Timer_Tick(object sender, EventArgs e)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("DispatcherTest.MyTick");
                DispatcherTimer timer = sender as DispatcherTimer;
                if (timer != null)
                {
                    AssistantStream info = timer.Tag as AssistantStream;
                    if (info != null)
                    {
                        // The timestamp is taken when the Dispatcher actually runs the tick, so
                        // queueing delay adds to the measured gap.
                        info.ProcessTemplate(Stopwatch.GetTimestamp());
                    }
                }
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        // Diagnostic command handler which prints collected latency infomation.
        private void ShowStats()
        {
            // Each line shows the priority followed by the min, max and averages from ToString.
            foreach (var latencyInfo in latencies)
            {
                Console.WriteLine(latencyInfo.Key + " " + latencyInfo.Value);
            }
        }

        // Diagnostic command hander which resets collected latency information.
        private void ClearStats()
        {
            foreach (var latencyInfo in latencies)
            {
                latencyInfo.Value.ReduceDomain();
            }
        }

        // This class represents the collected timer latencies
        private class AssistantStream
        {
            /// <summary>
            /// Zero marks that no tick has been seen yet.
            /// </summary>
            private long lastTimestamp = 0;
            private long totalLatency;
            private int count = 0;

            /// <summary>
            /// The rolling average covers at most this many most recent latencies.
            /// </summary>
            private const int RollingWindowSize = 100;

            private long minLatency = long.MaxValue;
            private long maxLatency = long.MinValue;

            private Queue<long> recentLatencies = new Queue<long>();

            public AssistantStream()
            {
            }

            // Max (longest) latency since last reset
            public long UpdateOutline
            {
                get { return maxLatency; }
            }

            public void ProcessTemplate(long timestamp)
            {
                // The first tick only stores its time. Later ones record the gap: ticks at 1000
                // and 1500 record 500 Stopwatch ticks, which updates min, max, total, count and
                // the rolling window, whose oldest entry is dropped once it holds more than 100.
                if (lastTimestamp != 0)
                {
                    long latency = timestamp - lastTimestamp;
                    if (latency < minLatency)
                        minLatency = latency;
                    if (latency > maxLatency)
                        maxLatency = latency;
                    totalLatency += latency;
                    count++;

                    // rolling average
                    recentLatencies.Enqueue(latency);
                    if (recentLatencies.Count > RollingWindowSize)
                    {
                        recentLatencies.Dequeue();
                    }
                }

                lastTimestamp = timestamp;
            }

            public void ReduceDomain()
            {
                // lastTimestamp and the rolling window are kept, so the next tick still measures a
                // gap and the rolling average still includes older values.
                minLatency = long.MaxValue;
                maxLatency = long.MinValue;
                totalLatency = 0;
                count = 0;
            }

            public override string ToString()
            {
                // Before any latency is recorded, min and max still hold long.MaxValue and
                // long.MinValue and are converted as they are. Both averages use integer division
                // in ticks before conversion, so a total of 1005 over a count of 2 gives 502.
                return "Min:" + StopwatchHelperFunctions.TimestampTicksToMilliseconds(minLatency) + "  Max:" + StopwatchHelperFunctions.TimestampTicksToMilliseconds(maxLatency)
                    + "  Lifetime average:" + StopwatchHelperFunctions.TimestampTicksToMilliseconds(count == 0 ? 0 : totalLatency / count)
                    + "  Rolling average:"
                    + StopwatchHelperFunctions.TimestampTicksToMilliseconds(recentLatencies.Count == 0 ? 0 : recentLatencies.Sum() / recentLatencies.Count);
            }
        }
    }
}
