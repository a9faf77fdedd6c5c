using System.Diagnostics;
using System.Threading;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.TalbeVik.Platform
{
    /// <summary>
    /// performs test on implementation of WinTimer classes
    /// </summary>
    public class WinTimerTest
    {
        /// <summary>
        /// does the real work
        /// <para>calculates the ratio between PerformanceCounter's Duration and TickCount's</para>
        /// </summary>
        /// <param name="tickCount"></param>
        /// <param name="performanceCount"></param>
        /// <returns></returns>
        private double CalculateRatio(out double tickCount, 
                                         out double performanceCount)
        {
            // Both durations are taken after Stop, so they are the frozen values from RunTest.
            tickCount = _tickCounter.Duration;
            performanceCount = _performanceCounter.Duration;
            // Guards against dividing by zero when the tick counter saw no elapsed time. A ratio
            // of 0 always fails the tolerance check.
            if (tickCount.Equals(0d))
                return 0d;
            // Example: 3.01 s / 3.00 s gives about 1.003, which passes with the default tolerance
            // of 0.2.
            return performanceCount / tickCount;
        }

        // per default, if ratio between GetTickCountAs HiResTimer result is more than this value apart, the test fails
        private readonly double _tolerance;
        private readonly PerformanceCounter _performanceCounter;
        private readonly TickCounter _tickCounter;
        protected static SeverityTraceSource s_trace =
            new SeverityTraceSource(nameof(WinTimerTest), SourceLevels.Information);

        /// <summary>
        /// With the default of 0.2, ratios strictly between 0.8 and 1.2 pass.
        /// </summary>
        public WinTimerTest(double tolerance = 0.2)
        {
            _tolerance = tolerance;
            _performanceCounter = new PerformanceCounter(s_trace);
            _tickCounter = new TickCounter();
        }

        /// <summary>
        /// checks whether the ratio lies within the tolerance
        /// </summary>
        /// <param name="ratio"></param>
        /// <returns></returns>
        private bool IsWithinTolerance(double ratio)
        {
            // Exclusive bounds, so a ratio of exactly 1 ± tolerance fails.
            if (ratio > (1.0 - _tolerance) && ratio < (1.0 + _tolerance))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks that the implementation is behaving as expected.
        /// 
        /// The performance counter is not 100 % reliable (see MSDN : Visual C++ Developer-Center - Game Developer Resources)
        /// The performance counter doesn't pause or change frequency with speed changes.
        /// It is very sensitive to speed changes and is not reliable when using hyper-threaded CPU's.
        /// <see href="http://msdn.microsoft.com/en-us/library/aa363890%28VS.85%29.aspx" />
        /// </summary>
        /// <returns><see langword="true" /> if both counters agree within <see cref="_tolerance" /></returns>
        /// <remarks>
        /// <para>lenghty sleep (greater than 1s), better for comparison</para>
        /// <para>By spanning GetTickCount with timGetTime on Windows NT, you can detect processor speed changes. Perf
        /// ormanceCounter is useless for detecting speed changes because it will adjust the
        /// rate proportional to the speed. If a high precision timer is present, use both
        /// GetTickCount and the high precision timer. If the high precision timer skews wildly
        /// from GetTickCount, then you know that there was a speed change (assuming that there is
        /// a constant high-resolution timer resolution which isn't always correct but usually is,
        /// and GetTickCount always runs at 18.2 intervals). So you are better off using GetTickCount.
        /// <para>just spot check by using different values for durationMs sleep</para>
        /// <para>The  timer resolution is typically 1.1 ms</para>
        /// </para>
        /// </remarks>
        /// <param name="durationMs">sleep duration in milliseconds</param>
        public bool RunTest(int durationMs)
        {
            // The two counters are started one after the other and stopped in the same order, so
            // the call overhead roughly cancels out. Short sleeps give a noisy ratio.
            _performanceCounter.Start();
            _tickCounter.Start();

            // GetTickCount moves in steps of about 10 to 16 ms, so durations well over a second
            // keep that step small against the total.
            Thread.Sleep(durationMs);

            _performanceCounter.Stop();
            _tickCounter.Stop();

            double freq = _performanceCounter.Frequency;
            double ratio, tickCount, performanceCount;
            ratio = CalculateRatio(out tickCount,
                                         out performanceCount);
            bool passed = IsWithinTolerance(ratio);

            TraceEventType eventType;
            if (!passed)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "Ratio outside of test limits. QueryPerformanceCounter does not match GetTickCount!");
                eventType = TraceEventType.Error;
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Information, 0, "Ratio inside of test limits. QueryPerformanceCounter matches GetTickCount");
                // On success the detail lines drop to Verbose and are hidden at the default
                // Information level. On failure they are logged as errors.
                eventType = TraceEventType.Verbose;
            }
            // Sanity check
            s_trace.TraceEvent(eventType, 0, "QueryPerformanceFrequency: {0}", freq);
            s_trace.TraceEvent(eventType, 0, "QueryPerformanceCounter: {0}", performanceCount);
            s_trace.TraceEvent(eventType, 0, "GetTickCount: {0}", tickCount);
            s_trace.TraceEvent(eventType, 0, "Ratio: {0}", ratio);

            return passed;
        }

        /// <summary>
        /// called in a separate Task
        /// </summary>
        private void RunTestTask()
        {
            ThreadManager.Add();
            // A 3 s sleep keeps the tick counter's coarse resolution under 1% of the measurement.
            _ = RunTest(3000);
        }

        /// <summary>
        /// fires off an asynchroneous Task
        /// <para><see cref="RunTestAsync"/> called</para>
        /// </summary>
        /// <returns></returns>
        public void RunTestAsync()
        {
            // A background thread, so a running test never keeps the process alive at shutdown.
            var t = new Thread(RunTestTask)
            {
                IsBackground = true,
                Name = nameof(WinTimerTest),
            };
            ThreadManager.Add(t);
            t.Start();
        }
    }
}
