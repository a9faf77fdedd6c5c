namespace Diagnostics
{
    using System;
    using PRIRORA.Diagnostics.DispatcherWork;
    using PRIRORA.CmdInterp;

    /// <summary>
    /// Console command object supporting stopping Dispatcher method call profiling.
    /// </summary>
    internal sealed class StopCommand
    {
        private readonly PRIRORA.Diagnostics.DispatcherWork.DispatcherProfiler profiler;
        private PRIRORA.CmdInterp.Cmd cmd;

        /// <summary>
        /// Initializes a new instance of the <see cref="StopCommand"/> class.
        /// </summary>
        /// <param name="profiler">
        /// The PRIRORA Dispatcher profiler instance.
        /// </param>
        public StopCommand(PRIRORA.Diagnostics.DispatcherWork.DispatcherProfiler profiler)
        {
            this.profiler = profiler;
            this.Cmd = new Cmd(
                "STOP",
                "Stops profiling.",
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
        /// Executes the command represented by this <see cref="StopCommand"/> instance.
        /// </summary>
        private void Execute()
        {
            // Stopping a profiler that is not running prints nothing, so a repeated STOP is
            // silent.
            if (!this.profiler.IsRunning)
            {
                return;
            }

            // Stop reports success as a bool; a failure is printed, not thrown.
            Console.WriteLine(
                this.profiler.Stop() ?
                "Dispatcher profiling stopped." :
                "Failed to stop dispatcher profiling.");
        }
    }
}
