namespace Diagnostics
{
    using PRIRORA.Diagnostics.DispatcherWork;
    using PRIRORA.CmdInterp;
    using System;

    /// <summary>
    /// An aggregation of all rooting-commands supporting
    /// auto-resetting of Dispatcher profiling.
    /// </summary>
    internal sealed class AutoResetCommand
    {
        private const string ModeArgumentName = "mode";
        private const string ModeValues = "\"on\" or \"off\"";
        private const string DurationArgumentName = "duration";
        private readonly ImageAttribute autoResetter;
        private PRIRORA.CmdInterp.Cmd cmd;

        /// <summary>
        /// Initializes a new instance of the <see cref="AutoResetCommand"/> class.
        /// </summary>
        /// <param name="autoResetter">
        /// The Dispatcher profiling auto-resetter instance.
        /// </param>
        public AutoResetCommand(ImageAttribute autoResetter)
        {
            this.autoResetter = autoResetter;
            this.Cmd = new Cmd(
                "AUTOreset",
                "Configures auto-resetting of Dispatcher profiling; provide no arguments to see a summary.",
                this.HandleInput,
                new OptionalArgument(ModeArgumentName, "Set the profiler reset mode to {0}.", ModeValues),
                new SwitchValueArgument('d', DurationArgumentName, "Set the duration (in seconds) between auto-resets."));
        }

        /// <summary>
        /// Gets the root command.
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
        /// Handles parsed user input.
        /// </summary>
        /// <param name="args">
        /// The user input argument structure.
        /// The value of argument "mode", when present, must be either "on" or "off".
        /// </param>
        private void HandleInput(PRIRORA.CmdInterp.UserArgumentValues args)
        {
            // Mode takes precedence over duration: when both are supplied only the mode is applied
            // and the duration is ignored.
            if (args.GetValueForArgument(ModeArgumentName, out string mode))
            {
                // Matching is case-insensitive, so "ON" and "Off" are accepted; ToLower uses the
                // current culture.
                switch (mode.ToLower())
                {
                    case "on":
                        autoResetter.UpdateOutline = true;
                        break;
                    case "off":
                        autoResetter.UpdateOutline = false;
                        break;
                    default:
                        // An unrecognised mode returns before the summary is printed, so the user
                        // sees only the error line.
                        Console.WriteLine("Invalid mode \"{0}\"; enter {1}", mode, ModeValues);
                        return;
                }
            }
            else if (args.GetInt32ValueForArgument(DurationArgumentName, out int seconds))
            {
                // A zero or negative seconds value is passed through unchecked;
                // TimeSpan.FromSeconds accepts it, so any limit must come from the property
                // setter.
                autoResetter.ProcessTemplate = TimeSpan.FromSeconds(seconds);
            }

            // Reached after a valid mode, a duration, or no arguments at all, which is how the
            // no-argument call shows the summary.
            this.PrintSummary();
        }

        /// <summary>
        /// Prints the current state of auto-reset configuration to the console.
        /// </summary>
        private void PrintSummary()
        {
            Console.WriteLine("Auto-resetting is {0}.", autoResetter.UpdateOutline ? "enabled" : "disabled");
            Console.WriteLine("Auto-reset duration is {0}.", autoResetter.ProcessTemplate);

            // The time to the next reset is only shown while auto-resetting is on, since there is
            // no next reset otherwise.
            if (autoResetter.UpdateOutline)
            {
                Console.WriteLine("Next auto-reset is in {0}.", autoResetter.ReduceDomain);
            }
        }
    }
}
