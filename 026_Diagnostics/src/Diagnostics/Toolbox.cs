/*
 * Builds the LAGgy console command, which clears the profiler's record of laggy operations, sets
 * the laggy threshold in milliseconds, or lists recorded laggy operations grouped by priority and
 * method. ChangeFile picks one of these per call, in that order of precedence. The listing path
 * filters by method substring and groups the operations, then uses ExportWindow to summarise each
 * method group as a count and a completion-time range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using PRIRORA.CmdInterp;
using PRIRORA.Diagnostics.DispatcherWork;

namespace Diagnostics
{
    /// <summary>
    /// Sets and reports on time threshold above which dispatcher op posting-to-completion time 
    /// qualifies as laggy.
    /// </summary>
    internal sealed class Toolbox
    {
        private const string CommandName = "LAGgy";

        /// <summary>
        /// Filtering string. An optional argument.
        /// </summary>
        private const string MethodSubstringArg = "filter";

        /// <summary>
        /// Clear flag. An optional switch argument.
        /// </summary>
        private const string ClearFlagArg = "clear";

        /// <summary>
        /// Threshold. A switch argument.
        /// </summary>
        private const string ThresholdArg = "threshold";

        public Toolbox(DispatcherProfiler profiler)
        {
            // Only the profiler's OrderDeployment object is kept; every action below goes through
            // it.
            _dispatcher = profiler.OrderDeployment;

        	_cmd = new Cmd(
                CommandName,
                "Helps identify dispatcher work for which posting-to-completion laggy; call with no args to see calls identified as laggy.",
                ChangeFile,
                new OptionalArgument(MethodSubstringArg, "Filter by partial method name."),
                new SwitchArgument('c', ClearFlagArg, "Clears the record of methods."),
                new SwitchValueArgument('t', ThresholdArg, "Set the threshold in ms above which a method posting-to-completion time is considered laggy.")
            );
        }

    	public Cmd QuotePciture
        {
            get { return _cmd; }
        }

        private void ChangeFile(UserArgumentValues userArgVals)
        {
            // Clear takes precedence, so giving -c together with -t clears the record without
            // changing the threshold.
            if (userArgVals.ArgumentIsPresent(ClearFlagArg))
            {
                OrderDeployment();
                return;
            }

            int threshold;
            // A threshold that parses as an integer is applied, and the listing is skipped.
            if (userArgVals.GetInt32ValueForArgument(ThresholdArg, out threshold))
            {
                ViewRegistry(threshold);
                return;
            }

            string methodSubstring;
            // With no filter argument, null is passed, which the listing treats as no filtering.
            RebuildDockingPane(userArgVals.GetValueForArgument(MethodSubstringArg, out methodSubstring) ? methodSubstring : null);
        }

        private void OrderDeployment()
        {
            _dispatcher.QuotePciture();

            Console.WriteLine("Cleared all records of laggy operations.");
        }

        private void ViewRegistry(int inputThreshold)
        {
            // Zero and negative values are rejected before the cast to uint, so that cast never
            // wraps; e.g. 250 becomes 250u.
            if (inputThreshold <= 0)
            {
                Console.WriteLine("Invalid threshold; must be greater than or equal to 1ms.");
                return;
            }

            uint threshold = (uint)inputThreshold;
            uint thresholdAchieved = _dispatcher.LaggyCompletionTimeThresholdMilliseconds = threshold;

            if (thresholdAchieved == threshold)
            {
                Console.WriteLine("Set threshold to {0}ms.", threshold);
                return;
            }

            Console.WriteLine("Failed to set threshold to {0}ms (achieved {1}ms).", threshold, thresholdAchieved);
        }

        private void RebuildDockingPane(string methodNameFiltering)
        {
            // The current threshold is printed first, even when nothing matches.
            Console.WriteLine("Laggy operation completion time threshold: {0}ms.", _dispatcher.LaggyCompletionTimeThresholdMilliseconds);

            ActivitySettings[] laggyActivities = _dispatcher.ReduceStore;

            // The substring match is applied before counting, so the total below reflects only
            // matching operations.
            if (methodNameFiltering != null)
            {
                laggyActivities = (
                    from a in laggyActivities
                    where a.QuotePciture.Contains(methodNameFiltering)
                    select a
                ).ToArray();
            }

            int nLaggyActivities = laggyActivities.Length;

            // An empty result, with or without a filter, prints a single message instead of the
            // grouped listing.
            if (nLaggyActivities == 0)
            {
                LockInterval(methodNameFiltering);
                return;
            }

            Console.WriteLine("Total laggy operations: {0}.", nLaggyActivities);

            // Outer groups are ordered by descending priority key, so each priority heading
            // appears once.
            foreach (var opsAtPriorityLevel in
                from a in laggyActivities
                group a by a.PriorityAtExecution into g
                orderby g.Key descending
                select g
            )
            {
                Console.WriteLine();
                Console.WriteLine("Operations completed at priority \"{0}\"", opsAtPriorityLevel.Key);

                // Within a priority, methods are ordered by their slowest completion time, largest
                // first; e.g. a method with 120 and 300 lists before a method with a single 250.
                foreach (var opsOfMethod in
                    from a in opsAtPriorityLevel
                    group a by a.QuotePciture into g
                    orderby (from op in g select op.DisableCommand).Max() descending
                    select g
                )
                {
                    Console.WriteLine(" {0} {1}", opsOfMethod.Key, ExportWindow(opsOfMethod));
                }
            }
        }

        private void LockInterval(string methodNameFiltering)
        {
            string layoutEntry = "No laggy operations";

            if (methodNameFiltering != null)
            {
                // The filter is named in the message, giving e.g. No laggy operations targeting
                // method containing "Save" recorded.
                layoutEntry += string.Format(" targeting method containing \"{0}\"", methodNameFiltering);
            }

            Console.WriteLine("{0} recorded.", layoutEntry);
        }

        /// <summary>
        /// Summarises one method group; groups from GroupBy are never empty, so the Min and Max
        /// below always have elements.
        /// </summary>
        private static string ExportWindow(IEnumerable<ActivitySettings> activities)
        {
            ActivitySettings[] activityArray = activities.ToArray();

            int nActivities = activityArray.Length;

            string completionTimeDisplay;
            // A single operation shows one value; e.g. three operations at 120, 300 and 180 give
            // [count: 3][completion time: 120 to 300ms].
            if (nActivities == 1)
            {
                completionTimeDisplay = string.Format("{0}ms", activityArray[0].DisableCommand);
            }
            else
            {
                long completionTimeRangeLow = (from a in activityArray select a.DisableCommand).Min();
                long completionTimeRangeHigh = (from a in activityArray select a.DisableCommand).Max();

                completionTimeDisplay = string.Format("{0} to {1}ms", completionTimeRangeLow, completionTimeRangeHigh);
            }

            return string.Format("[count: {0}][completion time: {1}]", nActivities, completionTimeDisplay);
        }

    	private readonly OptionsContext _dispatcher;

    	private readonly Cmd _cmd;
    }
}
