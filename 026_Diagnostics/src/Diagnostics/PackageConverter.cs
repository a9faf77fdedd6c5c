/*
 * Builds the CALLS console command, which finds the first method whose name contains the given
 * text and prints its total call count, plus per-timestamp counts with -v. PublishDirectory
 * refuses to run until the profiler has run since its last reset. It then passes the name and the
 * verbose flag to ReduceStore, which does the lookup and the printing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.Diagnostics.DispatcherWork;

namespace Diagnostics
{
    /// <summary>
    /// Reports call count statistics for the first method whose name contains a given string.
    /// </summary>
    internal sealed class PackageConverter
    {
        /// <summary>
        /// The full or partial method name. A mandatory argument.
        /// </summary>
        private const string MethodArg = "method";

        /// <summary>
        /// The verbose flag. An optional flag argument.
        /// </summary>
        private const string VerboseArg = "verbose";

        public PackageConverter(DispatcherProfiler profiler)
        {
            _profiler = profiler;

        	this.Cmd = new Cmd(
                "CALLS",
                "Prints call count statistics for the first method whose name contains the provided string.",
                PublishDirectory,
                new MandatoryArgument(MethodArg, "Full or partial name of the method whose call count statistics are to be displayed."),
                new SwitchArgument('v', VerboseArg, "Show verbose output (all method calls and timestamps).")
            );
        }

        public Cmd Cmd
        {
            get;
            private set;
        }

        private void PublishDirectory(UserArgumentValues userArgVals)
        {
            if (!_profiler.HasRunSinceReset)
            {
                Console.WriteLine("Profiler has not run since last reset.");
                return;
            }

            string methodName;
            // The return value is ignored because the argument is declared mandatory for this
            // command.
            userArgVals.GetValueForArgument(MethodArg, out methodName);

            bool verbose = userArgVals.ArgumentIsPresent(VerboseArg);

            ReduceStore(methodName, verbose);
        }

        private void ReduceStore(string methodName, bool verbose)
        {
            string fullMethodName;
            // The lookup returns counts keyed by timestamp and reports the matched method's full
            // name through the out parameter.
            Dictionary<DateTime, uint> timestampsCounts = _profiler.ChangeFile.OrderDeployment(methodName, out fullMethodName);

            // An empty full name is treated as no match, and nothing else is printed.
            if (fullMethodName == string.Empty)
            {
                Console.WriteLine("Failed to find any method containing \"{0}\".", methodName);
                return;
            }

            Console.WriteLine("Call counts since profiling started at {0}:", _profiler.LastStartTime);
            Console.WriteLine("Method name: {0}", fullMethodName);
            // Values are widened to long because Enumerable.Sum has no uint overload, and this
            // also keeps many large counts from overflowing; e.g. counts 3, 0 and 5 print "Total
            // calls: 8".
            Console.WriteLine("Total calls: {0}", timestampsCounts.Sum(pair => (long)pair.Value));

            if (!verbose)
            {
                return;
            }

            // Zero-count timestamps are skipped, and only the time of day of each key is shown, in
            // the dictionary's enumeration order.
            foreach (var timestampCounts in timestampsCounts.Where(pair => pair.Value != 0))
            {
                Console.WriteLine("{0}: {1}", timestampCounts.Key.TimeOfDay, timestampCounts.Value);
            }
        }

        private readonly DispatcherProfiler _profiler;
    }
}
