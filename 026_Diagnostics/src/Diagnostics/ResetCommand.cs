namespace Diagnostics
{
    using System;
    using PRIRORA.Diagnostics.DispatcherWork;
    using PRIRORA.CmdInterp;

    /// <summary>
    /// Console command object supporting resetting of Dispatcher profiling and querying of the reset mode.
    /// </summary>
    internal sealed class ResetCommand
    {
        private const string ModeArgumentName = "mode";
        private readonly PRIRORA.Diagnostics.DispatcherWork.DispatcherProfiler profiler;
        private PRIRORA.CmdInterp.Cmd cmd;

        /// <summary>
        /// Initializes a new instance of the <see cref="ResetCommand"/> class.
        /// </summary>
        /// <param name="profiler">
        /// The PRIRORA Dispatcher profiler instance.
        /// </param>
        public ResetCommand(PRIRORA.Diagnostics.DispatcherWork.DispatcherProfiler profiler)
        {
            this.profiler = profiler;
            this.Cmd = new Cmd(
                "Reset",
                "Resets profiling.",
                this.HandleInput,
                new SwitchArgument('m', ModeArgumentName, "Displays the reset mode."));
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
        /// Executes the command represented by this <see cref="ResetCommand"/> instance.
        /// </summary>
        /// <param name="args">
        /// Input user-specified arguments and switches.
        /// </param>
        private void HandleInput(PRIRORA.CmdInterp.UserArgumentValues args)
        {
            // Asking for the mode only reports it and returns, so a mode query never resets the
            // profiler.
            if (args.ArgumentIsPresent(ModeArgumentName))
            {
                // Automatic and manual map directly to the auto-resetter being on or off.
                Console.WriteLine("Reset mode is {0}.", profiler.AutoResetter.UpdateOutline ? "automatic" : "manual");
                return;
            }

            profiler.Reset();

            Console.WriteLine("Reset Dispatcher profiling.");
        }
    }
}
