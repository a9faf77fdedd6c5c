namespace Diagnostics
{
    using System;
    using PRIRORA.Diagnostics.DispatcherWork;
    using PRIRORA.CmdInterp;

    /// <summary>
    /// Console command object supporting starting Dispatcher method call profiling.
    /// </summary>
    internal sealed class StartCommand
    {
        private readonly PRIRORA.Diagnostics.DispatcherWork.DispatcherProfiler profiler;
        private PRIRORA.CmdInterp.Cmd cmd;

        /// <summary>
        /// Initializes a new instance of the <see cref="StartCommand"/> class.
        /// </summary>
        /// <param name="profiler">
        /// The PRIRORA Dispatcher profiler instance.
        /// </param>
        public StartCommand(PRIRORA.Diagnostics.DispatcherWork.DispatcherProfiler profiler)
        {
            this.profiler = profiler;
            this.Cmd = new Cmd(
                "START",
                "Starts profiling.",
                this.Execute);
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
        /// Executes the command represented by this <see cref="StartCommand"/> instance.
        /// </summary>
        private void Execute()
        {
            // Starting an already running profiler prints nothing, so a repeated START is silent.
            if (this.profiler.IsRunning)
            {
                return;
            }

            // Start reports success as a bool; a failure is printed, not thrown.
            Console.WriteLine(
                this.profiler.Start() ?
                "Dispatcher profiling started." :
                "Failed to start dispatcher profiling.");
        }
    }
}
