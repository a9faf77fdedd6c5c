/*
 * Builds the START console command, which starts the profiler unless it is already running and
 * prints whether Start reported success.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.Diagnostics.DispatcherWork;

namespace Diagnostics
{
    /// <summary>
    /// Starts profiling.
    /// </summary>
    internal sealed class FormInvoker
    {
        public FormInvoker(DispatcherProfiler profiler)
        {
            _profiler = profiler;

            this.Cmd = new Cmd(
                "START",
                "Starts profiling.",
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
            // An already running profiler is a silent no-op, so repeated START commands print
            // nothing and do not call Start again.
            if (_profiler.IsRunning)
            {
                return;
            }

            Console.WriteLine(
                _profiler.Start()
                ? "Dispatcher profiling started."
                : "Failed to start dispatcher profiling."
            );
        }

    	private readonly DispatcherProfiler _profiler;
    }
}
