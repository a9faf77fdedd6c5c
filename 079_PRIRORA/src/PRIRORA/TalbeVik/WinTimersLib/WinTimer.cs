/*
 * Measures elapsed time with two Windows counters and checks that they agree. WinTimer stores the
 * start count and converts a count difference into seconds by dividing by Frequency.
 * PerformanceCounter reads QueryPerformanceCounter and its reported frequency, while TickCounter
 * reads GetTickCount at a fixed 1000 counts per second. WinTimerTest starts both, sleeps, stops
 * both, and passes when their durations agree within a tolerance.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.TalbeVik.WinTimersLib
{
    public abstract class WinTimer
    {
        private bool running;

        private long startCount;

        private double duration;

        private long frequency;

        protected abstract long ReadCount();

        protected abstract void InitialiseFrequency();

        /// <summary>
        /// The base constructor calls InitialiseFrequency, so Frequency is already set once a
        /// subclass instance exists.
        /// </summary>
        protected WinTimer()
        {
            Initialise();
        }

        /// <summary>
        /// Gives seconds since Start. For example, a difference of 3,000,000 counts at Frequency
        /// 1,000,000 gives 3.0, and TickCounter's 3000 ms at 1000 counts per second also gives 3.0.
        /// </summary>
        private void UpdateDuration()
        {
            duration = (ReadCount() - startCount) / (double) Frequency;
        }

        public void Initialise()
        {
            InitialiseFrequency();
        }

        /// <summary>
        /// Resets the duration and captures the starting count; calling it again restarts the
        /// measurement.
        /// </summary>
        public void Start()
        {
            duration = 0.0;
            startCount = ReadCount();
            running = true;
        }

        public void Stop()
        {
            UpdateDuration();
            running = false;
        }

        public long Frequency
        {
            get => frequency;
            set => frequency = value;
        }

        /// <summary>
        /// While running, each read recomputes from the current count. After Stop it returns the
        /// value frozen at Stop, and before any Start it is 0.
        /// </summary>
        public double Duration
        {
            get
            {
                if (running)
                {
                    UpdateDuration();
                }
                return duration;
            }
        }
    }
    public class PerformanceCounter:WinTimer
    {
        [DllImport("KERNEL32", EntryPoint = "QueryPerformanceCounter")]
        private static extern bool QueryPerformanceCounter(out long count);
        [DllImport("Kernel32.dll", EntryPoint = "QueryPerformanceFrequency")]
        private static extern bool QueryPerformanceFrequency(out long frequency);
        protected override long ReadCount()
        {
            QueryPerformanceCounter(out long count);
            return count;
        }

        protected override void InitialiseFrequency()
        {
            QueryPerformanceFrequency(out long frequency);
            Frequency = frequency;
        }
    }
    public class TickCounter : WinTimer
    {
        [DllImport("KERNEL32", EntryPoint = "GetTickCount")]
        private static extern uint GetTickCount();

        protected override long ReadCount()
        {
            return GetTickCount();
        }

        protected override void InitialiseFrequency()
        {
            Frequency = 1000L;
        }
    }
    public class WinTimerTest
    {
        private readonly PerformanceCounter performanceCounter;

        private readonly TickCounter tickCounter;

        private readonly double tolerance;

        public WinTimerTest(double tolerance = 0.2)
        {
            this.tolerance = tolerance;
            performanceCounter = new PerformanceCounter();
            tickCounter = new TickCounter();
        }

        protected static SeverityTraceSource s_trace = new SeverityTraceSource("WinTimerTest", SourceLevels.Information);

        /// <summary>
        /// Returns the performance duration divided by the tick duration, e.g. 3.03 / 3.0 = 1.01. A
        /// zero tick duration returns 0, which falls outside the band whenever tolerance is at most
        /// 1, so the test fails.
        /// </summary>
        private double CalculateRatio(out double tickDuration, out double performanceDuration)
        {
            tickDuration = tickCounter.Duration;
            performanceDuration = performanceCounter.Duration;
            if (tickDuration.Equals(0.0))
            {
                return 0.0;
            }
            return performanceDuration / tickDuration;
        }

        /// <summary>
        /// Both bounds are exclusive: with the default 0.2, the ratio must lie strictly between 0.8
        /// and 1.2.
        /// </summary>
        private bool IsWithinTolerance(double ratio)
        {
            if (ratio > 1.0 - tolerance && ratio < 1.0 + tolerance)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Both timers are started and stopped in the same order around one Sleep, so each measures
        /// about durationMs. On failure the detail lines are traced at Error; on success they are
        /// traced at Verbose, a lower level than the Information summary.
        /// </summary>
        public bool RunTest(int durationMs)
        {
            performanceCounter.Start();
            tickCounter.Start();
            System.Threading.Thread.Sleep(durationMs);
            performanceCounter.Stop();
            tickCounter.Stop();
            var qpcFrequency = performanceCounter.Frequency;
            var ratio = CalculateRatio(out double tickFactor, out var num);
            TraceEventType traceEventType;
            var flag = IsWithinTolerance(ratio);
            if (!flag)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "Ratio outside of test limits. QueryPerformanceCounter does not match GetTickCount!");
                traceEventType = TraceEventType.Error;
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Information, 0, "Ratio inside of test limits. QueryPerformanceCounter matches GetTickCount");
                traceEventType = TraceEventType.Verbose;
            }
            s_trace.TraceEvent(traceEventType, 0, "QueryPerformanceFrequency: {0}", qpcFrequency);
            s_trace.TraceEvent(traceEventType, 0, "QueryPerformanceCounter: {0}", num);
            s_trace.TraceEvent(traceEventType, 0, "GetTickCount: {0}", tickFactor);
            s_trace.TraceEvent(traceEventType, 0, "Ratio: {0}", ratio);
            return flag;
        }

        private void RunTestThread()
        {
            ThreadManager.Add();
            RunTest(3000);
        }

        /// <summary>
        /// Runs a 3000 ms test on a background thread registered with ThreadManager. The call
        /// returns at once, and the result is visible only in the trace output.
        /// </summary>
        public void RunTestAsync()
        {
            var thread = new System.Threading.Thread(RunTestThread){IsBackground = true, Name = nameof(WinTimerTest)};
            ThreadManager.Add(thread);
            thread.Start();
        }
    }
}
