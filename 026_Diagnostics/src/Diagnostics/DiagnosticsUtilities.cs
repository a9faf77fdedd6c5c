/*
 * Exposes dispatcher profiling control as four console commands: status, reset, start and stop.
 * Each wrapper class takes a DispatcherProfiler in its constructor, wraps its own DoCommand in a
 * Cmd with a name and description, and publishes that Cmd through a property so it can be
 * registered with a command interpreter. The commands act only through the profiler they were
 * given, so their output reflects that profiler's state at the moment a command runs. START and
 * STOP change that state, RESET clears it, and STATUS only reads it.
 */
namespace Diagnostics
{
    using System;
    using PRIRORA.CmdInterp;
    using PRIRORA.Diagnostics.DispatcherWork;

    /// <summary>
    /// Wrapper for STATUS command.
    /// </summary>
    internal sealed class StatusCommand
    {
        #region Fields

        /// <summary>
        /// Stored without a null check, so a null profiler only fails when the command runs and
        /// dereferences it.
        /// </summary>
        private readonly DispatcherProfiler dispatcherProfiler;

        #endregion

        #region Constructors

        public StatusCommand(DispatcherProfiler dispatcherProfiler)
        {
            this.dispatcherProfiler = dispatcherProfiler;
            // The Cmd is created once here and bound to this instance's DoCommand; the private
            // setter keeps it from being replaced later.
            this.Cmd = new Cmd(
                "STatus",
                "Reports profiling status",
                this.DoCommand);
        }

        #endregion

        #region Properties

        public Cmd Cmd { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// The state checks run in a fixed order and the first match returns. The running branch
        /// therefore only sees profilers that have run at least once, and the final branch covers a
        /// profiler that ran before but not since its last reset.
        /// </summary>
        private void DoCommand()
        {
            if (!this.dispatcherProfiler.HasEverRun)
            {
                Console.WriteLine("Dispatcher profiling has never run.");
                return;
            }

            // A running profiler has no stop time yet, so this branch prints the reset duration in
            // its place.
            if (this.dispatcherProfiler.IsRunning)
            {
                Console.WriteLine("Dispatcher profiling is running.");

                this.WriteLastResetTime();
                this.WriteLastStartTime();
                this.WriteRunDuration();
                this.WriteResetDuration();

                return;
            }

            // Stopped after running: the stop time is printed and the reset duration is left out.
            if (this.dispatcherProfiler.HasRunSinceReset)
            {
                Console.WriteLine("Dispatcher profiling is NOT running (has run since last reset).");

                this.WriteLastResetTime();
                this.WriteLastStartTime();
                this.WriteLastStopTime();
                this.WriteRunDuration();

                return;
            }

            Console.WriteLine("Dispatcher profiling is NOT running (has NOT run since last reset).");

            this.WriteLastResetTime();
        }

        /// <summary>
        /// Only the time of day is printed, so a start at 09:15:30 shows as "Start time: 09:15:30."
        /// whatever its date.
        /// </summary>
        private void WriteLastStartTime()
        {
            var lastStartTime = this.dispatcherProfiler.LastStartTime;
            if (lastStartTime == null)
            {
                Console.WriteLine("No start time.");
                return;
            }

            Console.WriteLine("Start time: {0}.", lastStartTime.Value.TimeOfDay);
        }

        private void WriteLastStopTime()
        {
            var lastStopTime = this.dispatcherProfiler.LastStopTime;
            if (lastStopTime == null)
            {
                Console.WriteLine("No stop time.");
                return;
            }

            Console.WriteLine("Stop time: {0}.", lastStopTime.Value.TimeOfDay);
        }

        /// <summary>
        /// Unlike the start and stop times, the reset time is read with no null branch.
        /// </summary>
        private void WriteLastResetTime()
        {
            Console.WriteLine(
                "Reset time: {0}.",
                this.dispatcherProfiler.LastResetTime.TimeOfDay);
        }

        /// <summary>
        /// The ongoing/completed label re-reads IsRunning when it prints instead of relying on the
        /// caller's branch.
        /// </summary>
        private void WriteRunDuration()
        {
            var runDuration = this.dispatcherProfiler.RunDuration;
            if (runDuration == null)
            {
                Console.WriteLine("No duration.");
                return;
            }

            Console.WriteLine(
                "Run duration: {0} ({1}).",
                runDuration.Value,
                this.dispatcherProfiler.IsRunning ? "ongoing" : "completed");
        }

        private void WriteResetDuration()
        {
            var resetDuration = this.dispatcherProfiler.ResetDuration;
            if (resetDuration == null)
            {
                Console.WriteLine("No duration.");
                return;
            }

            Console.WriteLine("Reset duration: {0}.", resetDuration.Value);
        }

        #endregion
    }

    /// <summary>
    /// Wrapper for RESET command.
    /// </summary>
    internal sealed class ResetCommand
    {
        #region Private Constants

        /// <summary>
        /// Used both to declare the -m switch and to look it up, which keeps the two in step.
        /// </summary>
        private const string modeArgumentName = "mode";

        #endregion

        #region Fields

        private readonly DispatcherProfiler dispatcherProfiler;

        #endregion

        #region Constructors

        public ResetCommand(DispatcherProfiler dispatcherProfiler)
        {
            this.dispatcherProfiler = dispatcherProfiler;
            this.Cmd = new Cmd(
                "Reset",
                "Resets profiling.",
                this.DoCommand,
                new SwitchArgument('m', modeArgumentName, "Displays the reset mode."));
        }

        #endregion

        #region Properties

        public Cmd Cmd { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// With the mode switch, the command only reports the mode and leaves profiling untouched;
        /// without it, the command resets. UpdateQueue true reads as automatic and false as manual.
        /// </summary>
        private void DoCommand(UserArgumentValues args)
        {
            if (args.ArgumentIsPresent(modeArgumentName))
            {
                Console.WriteLine(
                    "Reset mode is {0}.",
                    this.dispatcherProfiler.AutoResetter.UpdateQueue ? "automatic" : "manual");
            }
            else
            {
                this.dispatcherProfiler.Reset();
                Console.WriteLine("Reset Dispatcher profiling.");
            }
        }

        #endregion
    }

    /// <summary>
    /// Wrapper for START command.
    /// </summary>
    internal sealed class StartCommand
    {
        #region Fields

        private readonly DispatcherProfiler dispatcherProfiler;

        #endregion

        #region Constructors

        public StartCommand(DispatcherProfiler dispatcherProfiler)
        {
            this.dispatcherProfiler = dispatcherProfiler;
            this.Cmd = new Cmd(
                "START",
                "Starts profiling.",
                this.DoCommand);
        }

        #endregion

        #region Properties

        public Cmd Cmd { get; private set; }

        #endregion

        #region Methods

        private void DoCommand()
        {
            // Starting a profiler that is already running prints nothing; otherwise the bool
            // returned by Start picks the message.
            if (this.dispatcherProfiler.IsRunning)
            {
                return;
            }

            Console.WriteLine(
                this.dispatcherProfiler.Start()
                    ? "Dispatcher profiling started."
                    : "Failed to start dispatcher profiling.");
        }

        #endregion
    }

    /// <summary>
    /// Wrapper for STOP command.
    /// </summary>
    internal sealed class StopCommand
    {
        #region Fields

        private readonly DispatcherProfiler dispatcherProfiler;

        #endregion

        #region Constructors

        public StopCommand(DispatcherProfiler dispatcherProfiler)
        {
            this.dispatcherProfiler = dispatcherProfiler;
            this.Cmd = new Cmd(
                "STOP",
                "Stops profiling.",
                this.DoCommand);
        }

        #endregion

        #region Properties

        public Cmd Cmd { get; private set; }

        #endregion

        #region Methods

        private void DoCommand()
        {
            // Stopping an idle profiler prints nothing, mirroring START.
            if (!this.dispatcherProfiler.IsRunning)
            {
                return;
            }

            Console.WriteLine(
                this.dispatcherProfiler.Stop()
                    ? "Dispatcher profiling stopped."
                    : "Failed to stop dispatcher profiling.");
        }

        #endregion
    }
}
