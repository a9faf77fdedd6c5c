/*
 * Measures dispatcher latency per priority. The constructor registers Show and Clear commands and
 * starts one 10 ms DispatcherTimer for each DispatcherPriority except Invalid and Inactive. Each
 * timer and the dictionary entry for its priority share the same TimerStats instance through the
 * timer's Tag, so ticks recorded in OnTimerTick are what ShowStats prints and ClearStats resets.
 * Intervals far above 10 ms show that the dispatcher was busy at or above that priority.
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
	/// <summary>
	/// Utility functions for identifying latency problems in applications
	/// that depend on <see cref="System.Windows.Threading.Dispatcher" />.
	/// </summary>
	/// <remarks>
	/// 	A timer runs at every valid <see cref="DispatcherPriority" /> and the time between
	/// 	its ticks is recorded. The "Show" and "Clear" commands display and reset these stats.
	/// </remarks>
	internal class IconSet
    {
        private readonly Dispatcher _dispatcher;
        private readonly Dictionary<DispatcherPriority, TimerStats> _timerStats = new Dictionary<DispatcherPriority, TimerStats>();
        private class TimerStats
	        {
	            /// <summary>
	            /// The rolling average covers only the latest 100 intervals, while the other
	            /// figures cover everything since the last Reset.
	            /// </summary>
	            private const int RollingWindowSize = 100;
            private long _lastTimestamp;
            private long _totalTicks;
            private int _sampleCount;
            private long _minTicks = Int64.MaxValue;
            private long _maxTicks = Int64.MinValue;

            private Queue<long> _recentTicks = new Queue<long>();

            public TimerStats() {}

            public long MaxTicks
                {
                    get { return _maxTicks; }
	            }

            public void RecordTick(long timestamp)
            {
                // A zero _lastTimestamp marks the first tick, which only sets the baseline. For
                // ticks at 1,000, 1,500 and 2,100 the intervals are 500 and 600, giving min 500,
                // max 600, total 1,100 and count 2.
                if (_lastTimestamp != 0)
                {
                    long diff = timestamp - _lastTimestamp;
                    if (diff < _minTicks) { _minTicks = diff; }
                    if (diff > _maxTicks) { _maxTicks = diff; }
                    _totalTicks += diff;
                    _sampleCount++;
                    _recentTicks.Enqueue(diff);
                    // Keeps the queue at 100 entries; the 101st interval pushes out the oldest
                    // one.
                    if (_recentTicks.Count > RollingWindowSize)
                    {
                        _recentTicks.Dequeue();
                    }
                }
                _lastTimestamp = timestamp;
            }

            public void Reset()
            {
                // Only the lifetime figures restart. The rolling window and the last timestamp
                // carry over, so the next tick still produces an interval.
                _minTicks = Int64.MaxValue;
                _maxTicks = Int64.MinValue;
                _totalTicks = 0;
                _sampleCount = 0;
            }

            public override string ToString()
            {
                // The averages use integer division and are guarded against zero samples; min and
                // max keep their starting values until the first interval is recorded.
                return $"Min:{StopwatchHelperFunctions.TimestampTicksToMilliseconds(_minTicks)}  Max:{StopwatchHelperFunctions.TimestampTicksToMilliseconds(_maxTicks)}  Lifetime average:{StopwatchHelperFunctions.TimestampTicksToMilliseconds(_sampleCount == 0 ? 0 : _totalTicks / _sampleCount)}  Rolling average:{StopwatchHelperFunctions.TimestampTicksToMilliseconds(_recentTicks.Count == 0 ? 0 : _recentTicks.Sum() / _recentTicks.Count)}";
            }
        }

        /// <summary>
        /// Extension insertion method constructor.
        /// </summary>
        /// <param name="cmds">Base command level to add methods to. This must not be null.</param>
        /// <param name="dispatcher">Dispatcher to monitor for performance results.</param>
        /// <param name="messageFlags">Not used.</param>
        public IconSet(CmdLevel cmds, Dispatcher dispatcher, int messageFlags = 0)
        {
            this._dispatcher = dispatcher;
            cmds.AddCmd(new Cmd("Show", "Show useful stats from Dispatcher latency test", ShowStats));
            cmds.AddCmd(new Cmd("Clear", "Clear (reset) Dispatcher latency test stats", ClearStats));
            StartTimers();
        }

        private void StartTimers()
        {
            // With a null dispatcher no timers start, and Show prints nothing.
            if (_dispatcher != null)
            {
                foreach (DispatcherPriority priority in Enum.GetValues(typeof(DispatcherPriority)))
                {
                    // These two priorities are skipped because a timer at them would not tick.
                    if ((priority == DispatcherPriority.Invalid) || (priority == DispatcherPriority.Inactive)) { continue; }
                    TimerStats timerState = new TimerStats();
                    // Setting IsEnabled in the initializer starts the timer immediately; Tag
                    // carries the stats object the tick handler updates.
                    DispatcherTimer activityTimer = new DispatcherTimer(priority, _dispatcher) { Interval = TimeSpan.FromMilliseconds(10), IsEnabled = true, Tag = timerState };
                    activityTimer.Tick += OnTimerTick;
                    _timerStats.Add(priority, timerState);
                }
            }
        }

        private void OnTimerTick(object sender, EventArgs e)
        {
            try
            {
                // The debug name is set for the length of the tick, and the finally block clears
                // it even if recording throws.
                ThreadManager.AddAndSetDebugName("DispatcherTest.MyTick");
                DispatcherTimer timer = sender as DispatcherTimer;
                if (timer != null)
                {
                    TimerStats timerState = timer.Tag as TimerStats;
                    // Both casts are checked, so a tick from a timer without a TimerStats tag is
                    // ignored.
                    timerState?.RecordTick(Stopwatch.GetTimestamp());
                }
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        private void ShowStats()
        {
            foreach (KeyValuePair<DispatcherPriority, TimerStats> kvp in _timerStats)
            {
                // Prints one line per priority, for example "Normal Min:... Max:...".
                Console.WriteLine("{0} {1}", kvp.Key, kvp.Value);
            }
        }

        private void ClearStats()
        {
            foreach (KeyValuePair<DispatcherPriority, TimerStats> kvp in _timerStats)
            {
                kvp.Value.Reset();
            }
        }
    }
}
