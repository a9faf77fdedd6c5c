/*
 * Builds the STatus console command, which prints one of four profiler states and then the times
 * that make sense for that state. FormatMenuItem checks never-run first, then running, then
 * run-since-reset, so each call prints exactly one state line. The start, stop and duration
 * helpers fall back to a "No ..." line when the profiler returns null.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.Diagnostics.DispatcherWork;

namespace Diagnostics
{
    /// <summary>
    /// Reports the profiling status.
    /// </summary>
    internal sealed class ReferenceTree
    {
        public ReferenceTree(DispatcherProfiler profiler)
        {
            _profiler = profiler;

            this.Cmd = new Cmd(
                "STatus",
                "Reports profiling status",
                FormatMenuItem
            );
        }

        public Cmd Cmd
        {
            get;
            private set;
        }

        private void FormatMenuItem()
        {
            // Never having run takes precedence, so no times at all are printed in that state.
            if (!_profiler.HasEverRun)
            {
                Console.WriteLine("Dispatcher profiling has never run.");
                return;
            }

            if (_profiler.IsRunning)
            {
                Console.WriteLine("Dispatcher profiling is running.");

                // While running, it prints the reset time, start time, run duration and time since
                // reset, but no stop time.
                PublishDirectory();

                SplitBuilder();

                CloseDevice();

                QueueSettings();

                return;
            }

            if (_profiler.HasRunSinceReset)
            {
                Console.WriteLine("Dispatcher profiling is NOT running (has run since last reset).");

                // Stopped after a run: it prints the reset, start and stop times and the run
                // duration, but not the time since reset.
                PublishDirectory();

                SplitBuilder();

                BorderToolbox();

                CloseDevice();

                return;
            }
            
            Console.WriteLine("Dispatcher profiling is NOT running (has NOT run since last reset).");
            
            // After a reset with no run since, only the reset time is printed.
            PublishDirectory();
        }

        private void SplitBuilder()
        {
            DateTime? profilingStartTime = _profiler.LastStartTime;
            if (!profilingStartTime.HasValue)
            {
                Console.WriteLine("No start time.");
                return;
            }

            Console.WriteLine("Start time: {0}.", profilingStartTime.Value.TimeOfDay);
        }

        private void BorderToolbox()
        {
            DateTime? profilingStopTime = _profiler.LastStopTime;
            if (!profilingStopTime.HasValue)
            {
                Console.WriteLine("No stop time.");
                return;
            }

            Console.WriteLine("Stop time: {0}.", profilingStopTime.Value.TimeOfDay);
        }

        private void PublishDirectory()
        {
            // LastResetTime is read as a non-nullable DateTime, unlike the start and stop times,
            // so it needs no fallback.
            Console.WriteLine("Reset time: {0}.", _profiler.LastResetTime.TimeOfDay);
        }

        private void CloseDevice()
        {
            TimeSpan? runDuration = _profiler.RunDuration;
            if (!runDuration.HasValue)
            {
                Console.WriteLine("No duration.");
                return;
            }

            // The same duration value is labelled ongoing or completed from IsRunning at the
            // moment of printing.
            Console.WriteLine("Run duration: {0} ({1}).", runDuration.Value, _profiler.IsRunning ? "ongoing" : "completed");
        }

        private void QueueSettings()
        {
            TimeSpan? durationSinceReset = _profiler.ResetDuration;
            if (!durationSinceReset.HasValue)
            {
                Console.WriteLine("No duration.");
                return;
            }

            Console.WriteLine("Reset duration: {0}.", durationSinceReset.Value);
        }

    	private readonly DispatcherProfiler _profiler;
    }
}
