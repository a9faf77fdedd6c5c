/*
 * Builds the STOP console command, which stops the profiler only if it is running and prints
 * whether Stop reported success.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.Diagnostics.DispatcherWork;

namespace Diagnostics
{
    /// <summary>
    /// Stops profiling.
    /// </summary>
    internal sealed class SelectionConverter
    {
        public SelectionConverter(DispatcherProfiler profiler)
        {
            _profiler = profiler;

            this.Cmd = new Cmd(
                "STOP",
                "Stops profiling.",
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
            // Stopping an idle profiler is a silent no-op, so Stop is only ever called on a
            // running profiler.
            if (!_profiler.IsRunning)
            {
                return;
            }

            Console.WriteLine(
                _profiler.Stop()
                ? "Dispatcher profiling stopped."
                : "Failed to stop dispatcher profiling."
            );
        }

    	private readonly DispatcherProfiler _profiler;
    }
}
