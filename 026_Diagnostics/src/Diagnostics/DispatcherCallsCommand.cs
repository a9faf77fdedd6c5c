/*
 * Implements a console command that finds call-count statistics for one method matched by a name
 * fragment and prints them. The constructor builds the Cmd with a mandatory method argument and a
 * verbose switch. ProcessCmd first checks that the profiler has run since its last reset, then
 * reads both arguments and passes them to PrintCallCounts. PrintCallCounts queries the profiler's
 * method call profiler and writes the total and, if asked, the counts for each timestamp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.Diagnostics.DispatcherWork;

namespace Diagnostics
{
    /// <summary>
    /// Helper class for diagnostic commands.
    /// </summary>
    internal sealed class DispatcherCallsCommand
    {
        #region Private data members ..........................................................................................
        /// <summary>
        /// Argument names shared by the Cmd definition and the lookups in ProcessCmd, so the two
        /// stay in step.
        /// </summary>
        private const string MethodArg = "method";
        private const string VerboseArg = "verbose";
        /// <summary>
        /// Every lookup goes through this profiler, so the statistics reflect its current run and
        /// reset state.
        /// </summary>
        private readonly DispatcherProfiler m_profiler;
        private Cmd m_Cmd;
        #endregion // Private data members

        #region Con-/Destructors ..............................................................................................
        public DispatcherCallsCommand(DispatcherProfiler profiler)
        {
            m_profiler = profiler;

            Cmd = new Cmd(
                "CALLS",
                "Prints call count statistics for the first method whose name contains the provided string.",
                ProcessCmd,
                new MandatoryArgument(
                    MethodArg,
                    "Full or partial name of the method whose call count statistics are to be displayed."),
                new SwitchArgument(
                    'v',
                    VerboseArg,
                    "Show verbose output (all method calls and timestamps)."));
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
            // With no run since the last reset there is nothing to report, so a notice prints and
            // the arguments are never read.
            if (!this.m_profiler.HasRunSinceReset)
            {
                Console.WriteLine("Profiler has not run since last reset.");

                return;
            }

            inArgs.GetValueForArgument(
                MethodArg,
                out string methodNameFragment);

            // The switch carries no value; only its presence matters.
            bool showVerbose = inArgs.ArgumentIsPresent(VerboseArg);

            PrintCallCounts(methodNameFragment, showVerbose);
        }


        private void
        PrintCallCounts(string methodNameFragment, bool showVerbose)
        {
            var methodCallProfiler =
                this.m_profiler.MethodCallProfiler;

            // GetCallCounts chooses the method and returns its name through methodName, together
            // with counts keyed by timestamp.
            Dictionary<DateTime, uint> timestampsToCallCounts =
                methodCallProfiler.GetCallCounts(
                    methodNameFragment,
                    out string methodName);

            // An empty returned name is treated as no match, and the fragment is echoed back so
            // the user can retry.
            if (methodName == string.Empty)
            {
                Console.WriteLine("Failed to find any method containing \"{0}\".", methodNameFragment);

                return;
            }

            Console.WriteLine(
                "Call counts since profiling started at {0}:",
                m_profiler.LastStartTime);

            Console.WriteLine("Method name: {0}", methodName);
            // The total is the sum over all timestamps; for example, counts 3, 0 and 5 give 8.
            Console.WriteLine(
                "Total calls: {0}",
                timestampsToCallCounts.Sum(kvp => kvp.Value));

            if (showVerbose)
            {
                // Timestamps with zero calls are skipped, only the time of day is printed, and
                // entries come in the dictionary's enumeration order rather than sorted.
                foreach (KeyValuePair<DateTime, uint> tickToCount in
                        timestampsToCallCounts.Where(kvp => kvp.Value != 0U))
                {
                    Console.WriteLine(
                        "{0}: {1}",
                        tickToCount.Key.TimeOfDay,
                        tickToCount.Value);
                }
            }
        }
        #endregion // Command
    }
}
