/*
 * Implements a console command that reports the profiler's state and timing. ProcessCmd places the
 * profiler in one of four cases, checked in order: never run, running, stopped after a run since
 * the last reset, and not run since the last reset. Each case prints a headline and its own set of
 * times through small helpers that read nullable values from the profiler.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.Diagnostics.DispatcherWork;

namespace Diagnostics
{
    /// <summary>
    /// Helper class for diagnostic commands.
    /// </summary>
    internal sealed class DispatcherStatusCommand
    {
        private readonly DispatcherProfiler m_profiler;

        public DispatcherStatusCommand(DispatcherProfiler profiler)
        {
            m_profiler = profiler;

            Cmd = new Cmd(
                "STatus",
                "Reports profiling status",
                ProcessCmd);
        }

        public Cmd Cmd { get; private set; }


        private void
        ProcessCmd()
        {
            // Checked first so the later branches can assume at least one run; in this case
            // nothing else prints, not even the reset time.
            if (!m_profiler.HasEverRun)
            {
                Console.WriteLine("Dispatcher profiling has never run.");
                return;
            }

            // A running profiler shows the reset duration in place of a stop time.
            if (m_profiler.IsRunning)
            {
                Console.WriteLine("Dispatcher profiling is running.");
                PrintResetTime();
                PrintStartTime();
                PrintRunDuration();
                PrintResetDuration();
                return;
            }

            // Stopped after a run: the stop time is shown, and the run duration is labelled
            // completed.
            if (m_profiler.HasRunSinceReset)
            {
                Console.WriteLine("Dispatcher profiling is NOT running (has run since last reset).");
                PrintResetTime();
                PrintStartTime();
                PrintStopTime();
                PrintRunDuration();
                return;
            }

            Console.WriteLine("Dispatcher profiling is NOT running (has NOT run since last reset).");
            PrintResetTime();
        }

        private void 
        PrintStartTime()
        {
            DateTime? startTime = m_profiler.LastStartTime;

            // A missing value prints a placeholder instead of throwing on .Value; the other
            // helpers guard the same way.
            if (startTime.HasValue == false)
            {
                Console.WriteLine("No start time.");

                return;
            }

            // Only TimeOfDay prints, for example 14:03:07.1234567, so the date is dropped.
            Console.WriteLine("Start time: {0}.", startTime.Value.TimeOfDay);
        }

        private void 
        PrintStopTime()
        {
            DateTime? stopTime = m_profiler.LastStopTime;

            if (stopTime.HasValue == false)
            {
                Console.WriteLine("No stop time.");

                return;
            }

            Console.WriteLine("Stop time: {0}.", stopTime.Value.TimeOfDay);
        }

        private void 
        PrintResetTime()
        {
            Console.WriteLine(
                "Reset time: {0}.",
                m_profiler.LastResetTime.TimeOfDay);
        }

        private void 
        PrintRunDuration()
        {
            TimeSpan? duration = m_profiler.RunDuration;

            if (duration.HasValue == false)
            {
                Console.WriteLine("No duration.");

                return;
            }

            // The label depends on IsRunning at print time, for example "Run duration: 00:02:30
            // (ongoing)."
            Console.WriteLine(
                "Run duration: {0} ({1}).",
                duration.Value,
                m_profiler.IsRunning ? "ongoing" : "completed");
        }

        private void 
        PrintResetDuration()
        {
            TimeSpan? duration = m_profiler.ResetDuration;

            if (duration.HasValue == false)
            {
                Console.WriteLine("No duration.");

                return;
            }

            Console.WriteLine("Reset duration: {0}.", duration.Value);
        }
    }
}
