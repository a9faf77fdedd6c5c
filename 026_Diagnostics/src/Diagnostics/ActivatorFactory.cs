/*
 * Builds the METHods console command, which prints the method names held by the profiler. The list
 * can be narrowed to names that contain a filter string, and it is always sorted before printing.
 * The constructor registers AttachNode as the handler, so the list is read fresh each time the
 * command runs.
 */
using System;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.Diagnostics.DispatcherWork;

namespace Diagnostics
{
    /// <summary>
    /// Reports the unique methods that have been called by dispatcher ops.
    /// </summary>
    internal sealed class ActivatorFactory
    {
        /// <summary>
        /// The method substring argument. An optional argument.
        /// </summary>
        private const string MethodSubstringArg = "filter";

        public ActivatorFactory(DispatcherProfiler profiler)
        {
            _profiler = profiler;

            this.Cmd = new Cmd(
                "METHods",
                "Prints unique methods that have been called by dispatcher operations.",
                AttachNode,
                new OptionalArgument(MethodSubstringArg, "Only methods containing the provided string will be displayed.")
            );
        }

        public Cmd Cmd
        {
            get;
            private set;
        }

        private void AttachNode(UserArgumentValues userArgVals)
        {
            // AsEnumerable types the sequence as IEnumerable, so the Where result below can be
            // assigned back to the same variable.
            var methods = _profiler.ChangeFile.ChangeFile.AsEnumerable();

            string methodNameFiltering;
            if (userArgVals.GetValueForArgument(MethodSubstringArg, out methodNameFiltering))
            {
                methods = methods.Where(m => m.Contains(methodNameFiltering));
            }

            // Filtering and sorting are deferred until this loop runs; e.g. with filter "Load",
            // only names containing "Load" are sorted and printed.
            foreach (var method in from m in methods orderby m select m)
            {
                Console.WriteLine(method);
            }
        }

    	private readonly DispatcherProfiler _profiler;
    }
}
