/*
 * Implements a console command that resets the dispatcher profiler or, with the mode switch,
 * reports whether its auto-resetter is enabled. The two are exclusive: asking for the mode never
 * resets anything.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.Diagnostics.DispatcherWork;

namespace Diagnostics
{
    /// <summary>
    /// Helper class for diagnostic commands.
    /// </summary>
    internal sealed class DispatcherResetCommand
    {
        #region Private data members ..........................................................................................
        private const string ModeArg = "mode";
        private readonly DispatcherProfiler m_profiler;
        private Cmd m_Cmd;
        #endregion // Private data members

        #region Con-/Destructors ..............................................................................................

        public DispatcherResetCommand(DispatcherProfiler profiler)
        {
            m_profiler = profiler;

            Cmd = new Cmd(
                "Reset",
                "Resets profiling.",
                ProcessCmd,
                new SwitchArgument(
                    'm',
                    ModeArg,
                    "Displays the reset mode."));
        }
        #endregion // Con-/Destructors

        #region Command ..........................................................................................................
        
        public Cmd Cmd
        {
            get => m_Cmd;
            private set => m_Cmd = value;
        }
        

        private void 
        ProcessCmd(UserArgumentValues inArgs)
        {
            // The mode maps AutoResetter.Enabled to "automatic" or "manual" and returns before any
            // reset.
            if (inArgs.ArgumentIsPresent(ModeArg))
            {
                Console.WriteLine(
                    "Reset mode is {0}.",
                    m_profiler.AutoResetter.Enabled ? "automatic" : "manual");

                return;
            }

            // The reset runs whether or not profiling is currently running, since IsRunning is not
            // checked here.
            m_profiler.Reset();

            Console.WriteLine("Reset Dispatcher profiling.");
        }
        #endregion // Command
    }
}
