/*
 * Implements a console command that starts the dispatcher profiler. The command defines no
 * arguments, and its handler takes none. It acts only when the profiler is not already running and
 * reports the outcome of the start.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.Diagnostics.DispatcherWork;

namespace Diagnostics
{
    /// <summary>
    /// Helper class for diagnostic commands.
    /// </summary>
    internal sealed class DispatcherStartCommand
    {
        #region Private data members ..........................................................................................
        private readonly DispatcherProfiler m_profiler;
        private Cmd m_Cmd;
        #endregion // Private data members

        #region Con-/Destructors ..............................................................................................

        public DispatcherStartCommand(DispatcherProfiler profiler)
        {
            m_profiler = profiler;

            Cmd = new Cmd(
                "START",
                "Starts profiling.",
                ProcessCmd);
        }
        #endregion // Con-/Destructors

        #region Command ..........................................................................................................
        
        public Cmd Cmd
        {
            get => m_Cmd;
            private set => m_Cmd = value;
        }
        

        private void 
        ProcessCmd()
        {
            // If profiling is already running, this returns silently without calling Start, so the
            // current run continues untouched.
            if (m_profiler.IsRunning)
            {
                return;
            }

            // Start's bool result chooses the success or failure message.
            Console.WriteLine(
                m_profiler.Start()
                ? "Dispatcher profiling started."
                : "Failed to start dispatcher profiling.");
        }
        #endregion // Command
    }
}
