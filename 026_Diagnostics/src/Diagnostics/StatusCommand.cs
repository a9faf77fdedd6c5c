/*
 * Prints the Dispatcher profiler's status to the console when the STatus command fires.
 * PrintStatus checks HasEverRun, IsRunning and HasRunSinceReset in that order, so exactly one
 * branch runs. Each branch then calls its own set of helpers, and each helper reads one profiler
 * property. The nullable values get a fallback line in place of a time or duration.
 */
namespace Diagnostics
{
    using System;
    using PRIRORA.Diagnostics.DispatcherWork;
    using PRIRORA.CmdInterp;

    /// <summary>
    /// Console command object supporting querying for Dispatcher profiling status.
    /// </summary>
    internal sealed class StatusCommand
    {
        private readonly PRIRORA.Diagnostics.DispatcherWork.DispatcherProfiler profiler;
        private PRIRORA.CmdInterp.Cmd cmd;

        /// <summary>
        /// Initializes a new instance of the <see cref="StatusCommand"/> class.
        /// </summary>
        /// <param name="profiler">
        /// The PRIRORA Dispatcher profiler instance.
        /// </param>
        public StatusCommand(PRIRORA.Diagnostics.DispatcherWork.DispatcherProfiler profiler)
        {
            this.profiler = profiler;
            // The command takes no arguments; PrintStatus is passed as its handler and reads the
            // shared profiler on every call.
            this.Cmd = new Cmd(
                "STatus",
                "Reports profiling status",
                this.PrintStatus);
        }

        /// <summary>
        /// Gets the trigger command.
        /// </summary>
        public PRIRORA.CmdInterp.Cmd Cmd
        {
            get
            {
                return cmd;
            }
            private set
            {
                cmd = value;
            }
        }

        /// <summary>
        /// Prints profiling status.
        /// </summary>
        private void PrintStatus()
        {
            // The order of the checks matters: a profiler that never ran prints one line and stops
            // here. IsRunning is tested before HasRunSinceReset so that a running profiler reports
            // its reset duration rather than a stop time.
            if (!this.profiler.HasEverRun)
            {
                Console.WriteLine("Dispatcher profiling has never run.");
            }
            else if (this.profiler.IsRunning)
            {
                Console.WriteLine("Dispatcher profiling is running.");
                this.PrintResetTime();
                this.PrintStartTime();
                this.PrintRunDuration();
                this.PrintResetDuration();
            }
            else if (this.profiler.HasRunSinceReset)
            {
                Console.WriteLine("Dispatcher profiling is NOT running (has run since last reset).");
                this.PrintResetTime();
                this.PrintStartTime();
                // Only the stopped-after-running branch prints a stop time; the running branch
                // prints the reset duration in its place.
                this.PrintStopTime();
                this.PrintRunDuration();
            }
            else
            {
                Console.WriteLine("Dispatcher profiling is NOT running (has NOT run since last reset).");
                // Without a run since the last reset, only the reset time is printed.
                this.PrintResetTime();
            }
        }

        /// <summary>
        /// Prints start time of last profiling run.
        /// </summary>
        private void PrintStartTime()
        {
            DateTime? startTime = this.profiler.LastStartTime;

            // The start time is nullable; returning early here means Value is never read on an
            // empty value, which would throw.
            if (!startTime.HasValue)
            {
                Console.WriteLine($"No start time.");
                return;
            }

            // TimeOfDay drops the date, so a start at 14:05:30 on any day prints "Start time:
            // 14:05:30.".
            Console.WriteLine("Start time: {0}.", startTime.Value.TimeOfDay);
        }

        /// <summary>
        /// Prints stop time of last profiling run.
        /// </summary>
        private void PrintStopTime()
        {
            DateTime? stopTime = this.profiler.LastStopTime;

            if (!stopTime.HasValue)
            {
                Console.WriteLine($"No stop time.");
                return;
            }

            Console.WriteLine("Stop time: {0}.", stopTime.Value.TimeOfDay);
        }

        /// <summary>
        /// Prints reset time.
        /// </summary>
        private void PrintResetTime()
        {
            // LastResetTime is used directly, with no null check, so this line is printed in every
            // branch that calls it.
            Console.WriteLine("Reset time: {0}.", this.profiler.LastResetTime.TimeOfDay);
        }

        /// <summary>
        /// Prints profiling duration.
        /// </summary>
        private void PrintRunDuration()
        {
            TimeSpan? runDuration = this.profiler.RunDuration;

            if (!runDuration.HasValue)
            {
                Console.WriteLine("No duration.");
                return;
            }

            // IsRunning decides the suffix: while running, the duration is still growing and is
            // marked "ongoing".
            Console.WriteLine(
                "Run duration: {0} ({1}).",
                runDuration.Value,
                this.profiler.IsRunning ? "ongoing" : "completed");
        }

        /// <summary>
        /// Prints auto-reset duration.
        /// </summary>
        private void PrintResetDuration()
        {
            TimeSpan? resetDuration = this.profiler.ResetDuration;

            // The fallback text is the same as in PrintRunDuration.
            if (!resetDuration.HasValue)
            {
                Console.WriteLine("No duration.");
                return;
            }

            Console.WriteLine("Reset duration: {0}.", resetDuration.Value);
        }
    }
}
