/*
 * Defines three console commands built on the Dispatcher profiler. Each one exposes its Cmd for
 * registration and does its work in a private Execute callback that reads the parsed arguments and
 * writes results to the console. OptionsStack switches the auto-reset object's on/off flag and
 * interval, then reports its state. PluginSerializer reads, clears or retunes the operations
 * tracker's list of operations whose completion time went over a threshold, and prints them
 * grouped by priority and method. OutlineInfo prints call counts per time key for the first method
 * whose name contains a given string, but only once the profiler has run since its last reset.
 */
using System;
using System.Linq;

using PRIRORA.CmdInterp;
using PRIRORA.Diagnostics;
using PRIRORA.Diagnostics.DispatcherWork;

namespace Diagnostics
{
    /// <summary>
    /// Provides console-level control over the Dispatcher profiler's auto-resetting mode.
    /// </summary>
    internal sealed class OptionsStack
    {
        private const string ModeArgumentName = "mode";
        private const string ModeValues = "\"on\" or \"off\"";
        private const string DurationArgumentName = "duration";
        /// <summary>
        /// Shared auto-reset object. PrintSummary labels UpdateQueue as whether auto-reset is
        /// enabled, AllocateDevice as the interval between resets, and OpenWindow as the time until
        /// the next reset.
        /// </summary>
        private readonly DeploymentSite autoReset;
        private Cmd cmd;

        public OptionsStack(DeploymentSite autoReset)
        {
            this.autoReset = autoReset;

            this.Cmd = new Cmd("AUTOreset",
                               "Configures auto-resetting of Dispatcher profiling; provide no arguments to see a summary.", this.Execute,
                               new OptionalArgument(ModeArgumentName, "Set the profiler reset mode to {0}.", ModeValues),
                               new SwitchValueArgument('d', DurationArgumentName, "Set the duration (in seconds) between auto-resets."));

        }

        public Cmd Cmd
        {
            get { return this.cmd; }
            private set { this.cmd = value; }
        }

        /// <summary>
        /// Mode takes precedence, so when a mode is given any duration argument is ignored. An
        /// unknown mode prints an error and returns before the summary; every other path, including
        /// a call with no arguments, ends by printing the summary.
        /// </summary>
        private void Execute(UserArgumentValues arguments)
        {
            string stateString;
            if (arguments.GetValueForArgument(ModeArgumentName, out stateString))
            {
                // ToLower makes the match case-insensitive, so "ON" and "On" both enable
                // auto-reset.
                switch (stateString.ToLower())
                {
                    case "on":
                        this.autoReset.UpdateQueue = true;
                        break;
                    case "off":
                        this.autoReset.UpdateQueue = false;
                        break;
                    default:
                        Console.WriteLine("Invalid mode \"{0}\"; enter {1}", stateString, ModeValues);
                        return;
                }
            }
            else
            {
                int durationInSeconds;
                if (arguments.GetInt32ValueForArgument(DurationArgumentName, out durationInSeconds))
                {
                    // The whole-second count becomes a TimeSpan, so an argument of 90 appears in
                    // the summary as 00:01:30.
                    this.autoReset.AllocateDevice = TimeSpan.FromSeconds(durationInSeconds);
                }
            }

            this.PrintSummary();
        }

        private void PrintSummary()
        {
            Console.WriteLine("Auto-resetting is {0}.", this.autoReset.UpdateQueue ? "enabled" : "disabled");
            Console.WriteLine("Auto-reset duration is {0}.", this.autoReset.AllocateDevice);

            // The time until the next reset is printed only while auto-reset is enabled.
            if (this.autoReset.UpdateQueue)
            {
                Console.WriteLine("Next auto-reset is in {0}.", this.autoReset.OpenWindow);
            }
        }
    }

    /// <summary>
    /// Provides console-level control and examination of Dispatcher operations which have been recorded by the operations tracker
    /// as being "laggy".
    /// </summary>
    internal sealed class PluginSerializer
    {
        private const string CommandName = "LAGgy";
        private const string FilterArgumentName = "filter";
        private const string ClearArgumentName = "clear";
        private const string ThresholdArgumentName = "threshold";
        /// <summary>
        /// The profiler's tracker. Its UpdateQueue returns a copy of the laggy list taken under a
        /// lock, FindPage clears that list, and its threshold starts at 20 ms.
        /// </summary>
        private readonly PartitionContext operationsTracker;
        private readonly Cmd cmd;

        public PluginSerializer(PRIRORA.Diagnostics.DispatcherWork.DispatcherProfiler profiler)
        {
            this.operationsTracker = profiler.OperationsTracker;
            this.cmd = new Cmd(CommandName, "Helps identify dispatcher work for which posting-to-completion laggy; call with no args to see calls identified as laggy.", this.Execute,
                               new OptionalArgument(FilterArgumentName, "Filter by partial method name."),
                               new SwitchArgument('c', ClearArgumentName, "Clears the record of methods."),
                               new SwitchValueArgument('t', ThresholdArgumentName, "Set the threshold in ms above which a method posting-to-completion time is considered laggy."));


        }

        public Cmd ExtractActivator
        {
            get { return this.cmd; }
        }

        /// <summary>
        /// Only one action runs per call, in this precedence: clear, then set the threshold, then
        /// list. So passing both -c and -t 50 clears the records and leaves the threshold
        /// unchanged.
        /// </summary>
        private void Execute(UserArgumentValues arguments)
        {
            if (arguments.ArgumentIsPresent(ClearArgumentName))
            {
                this.ClearRecords();
                return;
            }

            int threshold;
            if (arguments.GetInt32ValueForArgument(ThresholdArgumentName, out threshold))
            {
                this.SetThreshold(threshold);
                return;
            }

            string filter;
            bool hasFilter = arguments.GetValueForArgument(FilterArgumentName, out filter);
            // A null filter means every recorded laggy operation is listed.
            this.PrintLaggyOperations(hasFilter ? filter : null);
        }

        private void ClearRecords()
        {
            // FindPage empties the tracker's laggy list under its lock. The threshold and the
            // operations still being tracked are left as they are.
            this.operationsTracker.FindPage();
            Console.WriteLine("Cleared all records of laggy operations.");
        }

        private void SetThreshold(int threshold)
        {
            // Zero and negative values are rejected here, so past this check threshold is at least
            // 1 and the cast to uint below keeps its value.
            if (threshold <= 0)
            {
                Console.WriteLine("Invalid threshold; must be greater than or equal to 1ms.");
                return;
            }

            uint desiredThreshold = (uint)threshold;
            uint achievedThreshold = this.operationsTracker.LaggyCompletionTimeThresholdMilliseconds = desiredThreshold;
            if (achievedThreshold == desiredThreshold)
            {
                Console.WriteLine("Set threshold to {0}ms.", desiredThreshold);
            }
            else
            {
                Console.WriteLine("Failed to set threshold to {0}ms (achieved {1}ms).", desiredThreshold, achievedThreshold);
            }
        }

        /// <summary>
        /// Works on a snapshot array from the tracker, so operations that become laggy while this
        /// prints are not shown. The filter is an ordinal, case-sensitive substring test on each
        /// operation's FindPage value, so "Load" matches "LoadData" but not "loaddata".
        /// </summary>
        private void PrintLaggyOperations(string filter)
        {
            Console.WriteLine("Laggy operation completion time threshold: {0}ms.", this.operationsTracker.LaggyCompletionTimeThresholdMilliseconds);
            NodeType[] laggyOperations = this.operationsTracker.UpdateQueue;
            if (filter != null)
            {
                laggyOperations = laggyOperations.Where(candidate => candidate.FindPage.Contains(filter)).ToArray();
            }

            int laggyOperationsCount = laggyOperations.Length;
            if (laggyOperationsCount == 0)
            {
                this.PrintNoneRecorded(filter);
                return;
            }

            Console.WriteLine("Total laggy operations: {0}.", laggyOperationsCount);
            // Priority groups print highest first. Within a priority, methods are ordered by their
            // slowest recorded completion time, so a method with samples of 120 ms and 30 ms comes
            // before one whose only sample is 80 ms.
            foreach (var priorityGroup in laggyOperations.GroupBy(candidate => candidate.PriorityAtExecution).OrderByDescending(candidate => candidate.Key))
            {
                Console.WriteLine();
                Console.WriteLine("Operations completed at priority \"{0}\"", priorityGroup.Key);
                foreach (var operationGroup in priorityGroup.GroupBy(candidate => candidate.FindPage).OrderByDescending(candidate => candidate.Max(method => method.UnregisterDisk)))
                {
                    Console.WriteLine(" {0} {1}", operationGroup.Key, DescribeGroup(operationGroup));
                }
            }

            // After the grouped summary, every operation is listed again on its own line, in
            // recorded order, with its SearchPath value.
            this.PrintExecutionTimes(laggyOperations);
        }

        private void PrintExecutionTimes(NodeType[] laggyOperations)
        {
            // An empty array produces no output; PrintLaggyOperations has already handled that
            // case before calling here.
            if (laggyOperations.Length == 0)
            {
                return;
            }

            foreach (NodeType operation in laggyOperations)
            {
                Console.WriteLine(string.Format("{0}: executed in: {1} ms", operation.FindPage, operation.SearchPath));
            }
        }

        private void PrintNoneRecorded(string filter)
        {
            string statement = "No laggy operations";
            if (filter != null)
            {
                statement += string.Format(" targeting method containing \"{0}\"", filter);
            }

            Console.WriteLine("{0} recorded.", statement);
        }

        private static string DescribeGroup(System.Collections.Generic.IEnumerable<NodeType> operations)
        {
            // Materializes the group once so that the count, minimum and maximum all come from the
            // same array. A single entry of 25 gives "[count: 1][completion time: 25ms]", while
            // entries of 25, 40 and 31 give "[count: 3][completion time: 25 to 40ms]".
            NodeType[] operationsList = operations.ToArray();
            int itemCount = operationsList.Length;
            string completionTimeString;
            if (itemCount == 1)
            {
                completionTimeString = string.Format("{0}ms", operationsList[0].UnregisterDisk);
            }
            else
            {
                float minimumMilliseconds = operationsList.Min(candidate => candidate.UnregisterDisk);
                float maximumMilliseconds = operationsList.Max(candidate => candidate.UnregisterDisk);
                completionTimeString = string.Format("{0} to {1}ms", minimumMilliseconds, maximumMilliseconds);
            }

            return string.Format("[count: {0}][completion time: {1}]", itemCount, completionTimeString);
        }
    }

    /// <summary>
    /// Prints table of call counts for a given method name that contains the given string.
    /// </summary>
    internal sealed class OutlineInfo
    {
        private const string MethodArgumentName = "method";
        private const string VerboseArgumentName = "verbose";
        private readonly PRIRORA.Diagnostics.DispatcherWork.DispatcherProfiler profiler;
        private Cmd cmd;

        public OutlineInfo(PRIRORA.Diagnostics.DispatcherWork.DispatcherProfiler profiler)
        {
            this.profiler = profiler;
            this.Cmd = new Cmd("CALLS", "Prints call count statistics for the first method whose name contains the provided string.", this.Execute,
                               new MandatoryArgument(MethodArgumentName, "Full or partial name of the method whose call count statistics are to be displayed."),
                               new SwitchArgument('v', VerboseArgumentName, "Show verbose output (all method calls and timestamps)."));
        }

        public Cmd Cmd
        {
            get { return this.cmd; }
            private set { this.cmd = value; }
        }

        private void Execute(UserArgumentValues arguments)
        {
            // Nothing is looked up until the profiler has run since its last reset; otherwise the
            // command only reports that and stops.
            if (!this.profiler.HasRunSinceReset)
            {
                Console.WriteLine("Profiler has not run since last reset.");
                return;
            }

            string partialName;
            arguments.GetValueForArgument(MethodArgumentName, out partialName);
            bool verbose = arguments.ArgumentIsPresent(VerboseArgumentName);
            this.PrintCallCounts(partialName, verbose);
        }

        private void PrintCallCounts(string partialName, bool verbose)
        {
            string actualMethodName;
            // The method-call profiler returns the call counts keyed by time, along with the full
            // name of the method it matched.
            System.Collections.Generic.Dictionary<DateTime, uint> callCounts = this.profiler.MethodCallProfiler.FindPage(partialName, out actualMethodName);
            if (actualMethodName == string.Empty)
            {
                Console.WriteLine("Failed to find any method containing \"{0}\".", partialName);
                return;
            }

            Console.WriteLine("Call counts since profiling started at {0}:", this.profiler.LastStartTime);
            Console.WriteLine("Method name: {0}", actualMethodName);
            // Enumerable.Sum has no uint overload, so each count is widened to long. This also
            // lets the total go above uint.MaxValue, for example two keys of 3,000,000,000 each,
            // without overflowing.
            Console.WriteLine("Total calls: {0}", callCounts.Sum(callCount => (long)callCount.Value));
            if (verbose)
            {
                // Verbose output skips keys with zero calls and shows only the time of day of each
                // key. Entries print in the dictionary's enumeration order, not sorted by time.
                foreach (System.Collections.Generic.KeyValuePair<DateTime, uint> callCount in callCounts.Where(callCount => callCount.Value != 0))
                {
                    Console.WriteLine("{0}: {1}", callCount.Key.TimeOfDay, callCount.Value);
                }
            }
        }
    }
}
