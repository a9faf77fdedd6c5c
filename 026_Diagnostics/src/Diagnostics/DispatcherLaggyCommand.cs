/*
 * Implements a console command for inspecting dispatcher operations whose time from posting to
 * completion went over a threshold. ProcessCmd picks one action per call: clear the records, set
 * the threshold, or list. The listing reads the tracker's laggy operations and optionally keeps
 * those whose name contains a filter. It groups them by execution priority and then by name, and
 * ends with each operation's own execution time. The tracker is taken from the profiler once, in
 * the constructor, and every action works on it.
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
    /// Helper class for diagnostic commands.
    /// </summary>
    internal sealed class DispatcherLaggyCommand
    {
        #region Private data members ..........................................................................................
        /// <summary>
        /// Taken once from the profiler; clearing, the threshold and the listing all act on this
        /// same tracker.
        /// </summary>
        private readonly OperationsTracker m_profilerData;
        private readonly Cmd m_Cmd;
        #endregion // Private data members

        #region Con-/Destructors ..............................................................................................
        public DispatcherLaggyCommand(DispatcherProfiler profiler)
        {
            m_profilerData = profiler.OperationsTracker;

            m_Cmd = new Cmd(
                "LAGgy",
                "Helps identify dispatcher work for which posting-to-completion laggy; "
                + "call with no args to see calls identified as laggy.",
                ProcessCmd,
                new OptionalArgument(
                    "filter",
                    "Filter by partial method name."),
                new SwitchArgument(
                    'c',
                    "clear",
                    "Clears the record of methods."),
                new SwitchValueArgument(
                    't',
                    "threshold",
                    "Set the threshold in ms above which a method posting-to-completion time "
                    + "is considered laggy."));
        }


        #endregion // Con-/Destructors

        #region Command ..........................................................................................................

        public Cmd Cmd =>
            m_Cmd;


        private void
        ProcessCmd(UserArgumentValues inArgs)
        {
            // Clear wins over everything else: given both -c and -t, only the clear runs.
            if (inArgs.ArgumentIsPresent("clear"))
            {
                ClearRecords();

                return;
            }

            // The threshold branch runs only when an integer value comes back, and the listing is
            // then skipped.
            if (inArgs.GetInt32ValueForArgument(
                "threshold",
                out int thresholdMS))
            {
                SetThreshold(thresholdMS);

                return;
            }

            // A missing filter becomes null, which PrintLaggyOperations reads as no filtering.
            string filter =
                inArgs.GetValueForArgument(
                    "filter",
                    out string filterText)
                    ? filterText
                    : null;

            PrintLaggyOperations(filter);
        }


        private void
        ClearRecords()
        {
            this.m_profilerData.ClearLaggyOperations();
            Console.WriteLine("Cleared all records of laggy operations.");
        }


        private void
        SetThreshold(int thresholdMS)
        {
            // Zero and negative values are rejected before the cast to uint, where for example -1
            // would wrap to 4294967295.
            if (thresholdMS <= 0)
            {
                Console.WriteLine("Invalid threshold; must be greater than or equal to 1ms.");

                return;
            }

            uint threshold = (uint)thresholdMS;
            // The chained assignment stores the threshold on the tracker, and its result then
            // picks the success or failure message.
            uint achievedThreshold =
                this.m_profilerData.LaggyCompletionTimeThresholdMilliseconds =
                    threshold;

            if (achievedThreshold == threshold)
            {
                Console.WriteLine("Set threshold to {0}ms.", threshold);
                return;
            }

            Console.WriteLine(
                "Failed to set threshold to {0}ms (achieved {1}ms).",
                threshold,
                achievedThreshold);
        }


        private void
        PrintLaggyOperations(string filter)
        {
            // The current threshold prints first so the list can be read against it.
            Console.WriteLine(
                "Laggy operation completion time threshold: {0}ms.",
                this.m_profilerData.LaggyCompletionTimeThresholdMilliseconds);

            DispatcherOperationInfo[] filteredProfiles =
                this.m_profilerData.LaggyOperations;

            // string.Contains is ordinal and case-sensitive; for example, filter "Load" keeps
            // "OnLoaded" but not "onload".
            if (filter is object)
            {
                filteredProfiles = filteredProfiles
                    .Where(profile => profile.Name.Contains(filter))
                    .ToArray();
            }

            int operationCount = filteredProfiles.Length;
            // When nothing is left after filtering, one message prints and neither the grouped
            // list nor the execution times appear.
            if (operationCount == 0)
            {
                PrintNoOperations(filter);

                return;
            }

            Console.WriteLine("Total laggy operations: {0}.", operationCount);

            // Groups by the priority each operation ran at, highest DispatcherPriority value
            // first.
            foreach (IGrouping<DispatcherPriority, DispatcherOperationInfo> operationsAtPriority in
                    filteredProfiles.GroupBy(profile => profile.PriorityAtExecution)
                        .OrderByDescending(grouping => grouping.Key))
            {
                Console.WriteLine();
                Console.WriteLine(
                    "Operations completed at priority \"{0}\"",
                    operationsAtPriority.Key);

                // Within one priority, operations sharing a name become one line, and lines are
                // ordered by the slowest completion time in each group so the worst lead.
                foreach (IGrouping<string, DispatcherOperationInfo> profileGroup in
                        operationsAtPriority.GroupBy(profile => profile.Name)
                            .OrderByDescending(group => group.Max(profile => profile.ProcessingMilliseconds)))
                {
                    Console.WriteLine(
                        " {0} {1}",
                        profileGroup.Key,
                        DescribeProfiles(profileGroup));
                }
            }

            // Execution times follow for each filtered operation one by one, in the tracker's
            // order rather than grouped.
            PrintExecutionTimes(filteredProfiles);
        }


        private void
        PrintExecutionTimes(DispatcherOperationInfo[] filteredProfiles)
        {
            if (filteredProfiles.Length == 0)
            {
                return;
            }

            // ExecutionMilliseconds is a separate figure from the ProcessingMilliseconds used in
            // the grouped lines above.
            foreach (DispatcherOperationInfo profile in filteredProfiles)
            {
                Console.WriteLine(
                    $"{profile.Name}: executed in: {profile.ExecutionMilliseconds} ms");
            }
        }


        private void
        PrintNoOperations(string filter)
        {
            string message =
                "No laggy operations";

            // A filter widens the message; for example, filter "Save" prints: No laggy operations
            // targeting method containing "Save" recorded.
            if (!(filter is null))
            {
                message +=
                    string.Format(
                        " targeting method containing \"{0}\"",
                        filter);
            }

            Console.WriteLine("{0} recorded.", message);
        }


        /// <summary>
        /// Builds the suffix for one name group: a single entry shows its own completion time, and
        /// several show the range from minimum to maximum.
        /// </summary>
        private static string
        DescribeProfiles(IEnumerable<DispatcherOperationInfo> profiles)
        {
            DispatcherOperationInfo[] all = profiles.ToArray();
            int count = all.Length;
            string completionTime;
            if (count == 1)
            {
                completionTime = string.Format("{0}ms", all[0].ProcessingMilliseconds);
            }
            else
            {
                // For example, times 5, 9 and 20 give "[count: 3][completion time: 5 to 20ms]",
                // while a single 12 gives "[count: 1][completion time: 12ms]".
                float min = all.Min(profile => profile.ProcessingMilliseconds);
                float max = all.Max(profile => profile.ProcessingMilliseconds);
                completionTime = string.Format("{0} to {1}ms", min, max);
            }

            return string.Format("[count: {0}][completion time: {1}]", count, completionTime);
        }
        #endregion // Command
    }
}
