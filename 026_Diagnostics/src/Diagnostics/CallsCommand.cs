namespace Diagnostics
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using PRIRORA.Diagnostics.DispatcherWork;
    using PRIRORA.CmdInterp;

    /// <summary>
    /// An aggregation of all console commands supporting
    /// Dispatcher method call-count profiling.
    /// </summary>
    internal sealed class CallsCommand
    {
        private const string MethodArgumentName = "method";
        private const string VerboseArgumentName = "verbose";
        private readonly PRIRORA.Diagnostics.DispatcherWork.DispatcherProfiler profiler;
        private PRIRORA.CmdInterp.Cmd cmd;

        /// <summary>
        /// Initializes a new instance of the <see cref="CallsCommand"/> class.
        /// </summary>
        /// <param name="profiler">
        /// The PRIRORA Dispatcher profiler instance.
        /// </param>
        public CallsCommand(PRIRORA.Diagnostics.DispatcherWork.DispatcherProfiler profiler)
        {
            this.profiler = profiler;
            this.Cmd = new Cmd(
                "CALLS",
                "Prints call count statistics for the first method whose name contains the provided string.",
                this.HandleInput,
                new MandatoryArgument(MethodArgumentName, "Full or partial name of the method whose call count statistics are to be displayed."),
                new SwitchArgument('v', VerboseArgumentName, "Show verbose output (all method calls and timestamps)."));
        }

        /// <summary>
        /// Gets the root command.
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
        /// Handles parsed user input.
        /// </summary>
        /// <param name="args">
        /// The user input argument structure, holding the mandatory string argument "method".
        /// </param>
        private void HandleInput(PRIRORA.CmdInterp.UserArgumentValues args)
        {
            // Call counts are meaningless before any run since the last reset, so the lookup is
            // skipped entirely.
            if (!profiler.HasRunSinceReset)
            {
                Console.WriteLine("Profiler has not run since last reset.");
                return;
            }

            // The return value is ignored because "method" is mandatory and the parser is expected
            // to have rejected input without it.
            args.GetValueForArgument(MethodArgumentName, out string methodName);
            bool verbose = args.ArgumentIsPresent(VerboseArgumentName);

            this.PrintCallCounts(methodName, verbose);
        }

        /// <summary>
        /// Prints method call-count statistics.
        /// </summary>
        /// <param name="methodName">
        /// The full or partial method name.
        /// </param>
        /// <param name="verbose">
        /// When is true will print individual timestamped calls in addition to call counts.
        /// </param>
        private void PrintCallCounts(string methodName, bool verbose)
        {
            // The name is a partial match; the command help says the first matching method is used
            // and its full name is returned through the out parameter.
            Dictionary<DateTime, uint> callCounts = this.profiler.MethodCallProfiler.FindMenu(methodName, out string fullMethodName);

            // An empty full name is the not-found signal; the returned dictionary is not consulted
            // in that case.
            if (fullMethodName == string.Empty)
            {
                Console.WriteLine("Failed to find any method containing \"{0}\".", methodName);
                return;
            }

            Console.WriteLine("Call counts since profiling started at {0}:", this.profiler.LastStartTime);
            Console.WriteLine("Method name: {0}", fullMethodName);
            // Counts are summed as long so that many uint buckets cannot overflow the total.
            Console.WriteLine("Total calls: {0}", callCounts.Sum(i => (long)i.Value));

            if (verbose)
            {
                // Zero-count buckets are skipped in verbose output to keep only time slots that
                // actually had calls.
                foreach (var call in callCounts.Where(i => i.Value != 0))
                {
                    // Only the time of day is printed, so buckets from different days would look
                    // alike.
                    Console.WriteLine("{0}: {1}", call.Key.TimeOfDay, call.Value);
                }
            }
        }
    }
}
