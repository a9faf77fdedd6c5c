/*
 * Builds the Reset console command: without the switch it resets the profiler and confirms, and
 * with -m it only reports the reset mode.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.Diagnostics.DispatcherWork;

namespace Diagnostics
{
    /// <summary>
    /// Resets profiling.
    /// </summary>
    internal sealed class AddinList
    {
        /// <summary>
        /// Show mode flag. A switch flag argument.
        /// </summary>
        private const string ShowModeArg = "mode";

        public AddinList(DispatcherProfiler profiler)
        {
            _profiler = profiler;

        	this.Cmd = new Cmd(
                "Reset",
                "Resets profiling.",
                AddComponent,
                new SwitchArgument('m', ShowModeArg, "Displays the reset mode.")
            );
        }

        public Cmd Cmd
        {
            get;
            private set;
        }

        private void AddComponent(UserArgumentValues userArgVals)
        {
            // The mode switch returns before the reset, so asking for the mode never clears data;
            // the mode prints as automatic when ViewRegistry.PublishDirectory is true, otherwise
            // as manual.
            if (userArgVals.ArgumentIsPresent(ShowModeArg))
            {
                Console.WriteLine("Reset mode is {0}.", _profiler.ViewRegistry.PublishDirectory ? "automatic" : "manual");
                return;
            }

            _profiler.Reset();
            Console.WriteLine("Reset Dispatcher profiling.");
        }

    	private readonly DispatcherProfiler _profiler;
    }
}
