/*
 * Implements a console command that prints the names held in the method call profiler's
 * ModuleNames, one per line and sorted. An optional filter keeps only names that contain the given
 * text. The filter and the sort are deferred LINQ steps, so they run only when the printing loop
 * enumerates them.
 */
using System;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.Diagnostics.DispatcherWork;

namespace Diagnostics
{
    /// <summary>
    /// Helper class for diagnostic commands.
    /// </summary>
    internal sealed class DispatcherMethodsCommand
    {
        #region Private data members ..........................................................................................
        private const string FilterArg = "filter";
        private readonly DispatcherProfiler m_profiler;
        private Cmd m_Cmd;
        #endregion // Private data members

        #region Con-/Destructors ..............................................................................................

        public DispatcherMethodsCommand(DispatcherProfiler profiler)
        {
            m_profiler = profiler;

            Cmd = new Cmd(
                "METHods",
                "Prints unique methods that have been called by dispatcher operations.",
                ProcessCmd,
                new OptionalArgument(
                    FilterArg,
                    "Only methods containing the provided string will be displayed."));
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
            var methodCallProfiler =
                this.m_profiler.MethodCallProfiler;

            // AsEnumerable lets the optional Where be chained onto the same variable before
            // sorting.
            var methodNames = methodCallProfiler.ModuleNames.AsEnumerable();

            string filter;
            if (inArgs.GetValueForArgument(
                    FilterArg,
                    out filter))
            {
                // Matching is an ordinal, case-sensitive substring test.
                methodNames = methodNames.Where(name => name.Contains(filter));
            }

            // Sorting uses the default string comparer, and an empty result prints nothing, not
            // even a heading.
            foreach (string methodName in methodNames.OrderBy(name => name))
            {
                Console.WriteLine(methodName);
            }
        }
        #endregion // Command
    }
}
