namespace Diagnostics
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Threading;
    using PRIRORA.Diagnostics.DispatcherWork;
    using PRIRORA.CmdInterp;

    /// <summary>
    /// An aggregation of all console commands supporting
    /// Dispatcher laggy work identification.
    /// </summary>
    internal sealed class LaggyCommand
    {
        private const string CommandName = "LAGgy";
        private const string FilterArgumentName = "filter";
        private const string ClearArgumentName = "clear";
        private const string ThresholdArgumentName = "threshold";
        private readonly AssistantTable operationsTracker;
        private readonly PRIRORA.CmdInterp.Cmd cmd;

        /// <summary>
        /// Initializes a new instance of the <see cref="LaggyCommand"/> class.
        /// </summary>
        /// <param name="profiler">
        /// The PRIRORA Dispatcher profiler instance.
        /// </param>
        public LaggyCommand(PRIRORA.Diagnostics.DispatcherWork.DispatcherProfiler profiler)
        {
            operationsTracker = profiler.OperationsTracker;
            cmd = new Cmd(
                CommandName,
                "Helps identify dispatcher work for which posting-to-completion laggy; call with no args to see calls identified as laggy.",
                this.HandleInput,
                new OptionalArgument(FilterArgumentName, "Filter by partial method name."),
                new SwitchArgument('c', ClearArgumentName, "Clears the record of methods."),
                new SwitchValueArgument('t', ThresholdArgumentName, "Set the threshold in ms above which a method posting-to-completion time is considered laggy."));
        }

        /// <summary>
        /// Gets the trigger command.
        /// </summary>
        public PRIRORA.CmdInterp.Cmd Cmd
        {
            get
            {
                return cmd;
            }
        }

        /// <summary>
        /// Handles parsed user input.
        /// </summary>
        /// <param name="args">
        /// The user input argument structure.
        /// </param>
        private void HandleInput(PRIRORA.CmdInterp.UserArgumentValues args)
        {
            // Only one action runs per call, in the order clear, threshold, report; a clear with a
            // threshold ignores the threshold.
            if (args.ArgumentIsPresent(ClearArgumentName))
            {
                this.Clear();
            }
            else if (args.GetInt32ValueForArgument(ThresholdArgumentName, out int threshold))
            {
                this.SetThreshold(threshold);
            }
            else
            {
                bool hasFilter = args.GetValueForArgument(FilterArgumentName, out string filter);
                // Null rather than an empty string means "no filter", which Report and
                // PrintNoneFound both test for.
                this.Report(hasFilter ? filter : null);
            }
        }

        /// <summary>
        /// Clears all laggy method records.
        /// </summary>
        private void Clear()
        {
            operationsTracker.LoadOutline();

            Console.WriteLine("Cleared all records of laggy operations.");
        }

        /// <summary>
        /// Sets the threshold above which time taken for an operation to complete,
        /// it will be considered laggy.
        /// </summary>
        /// <param name="threshold">
        /// Threshold in milliseconds.
        /// </param>
        private void SetThreshold(int threshold)
        {
            // Zero and negative values are rejected here so that the cast to uint below never
            // wraps a negative into a huge threshold.
            if (threshold <= 0)
            {
                Console.WriteLine("Invalid threshold; must be greater than or equal to 1ms.");
                return;
            }

            uint requested = (uint)threshold;
            // The assignment expression yields the value passed in, not a value read back from the
            // property, so achieved always equals requested and the failure branch cannot be
            // reached as written.
            uint achieved = operationsTracker.LaggyCompletionTimeThresholdMilliseconds = requested;

            if (achieved == requested)
            {
                Console.WriteLine("Set threshold to {0}ms.", requested);
            }
            else
            {
                Console.WriteLine("Failed to set threshold to {0}ms (achieved {1}ms).", requested, achieved);
            }
        }

        /// <summary>
        /// Reports laggy dispatcher work-items.
        /// </summary>
        /// <param name="filter">
        /// Filter to apply to collection before reporting; filter applied to symantic name of operation.
        /// </param>
        private void Report(string filter)
        {
            Console.WriteLine("Laggy operation completion time threshold: {0}ms.", operationsTracker.LaggyCompletionTimeThresholdMilliseconds);

            // The snapshot is reassigned locally when filtered, so filtering never alters the
            // tracker's own collection.
            MethodEventArgs[] operations = operationsTracker.InsertPlugin;

            if (filter != null)
            {
                // Contains is case-sensitive ordinal matching, so "load" does not match "Load".
                operations = operations.Where(i => i.FindMenu.Contains(filter)).ToArray();
            }

            int count = operations.Length;

            if (count == 0)
            {
                this.PrintNoneFound(filter);
            }
            else
            {
                Console.WriteLine("Total laggy operations: {0}.", count);
                // Groups are printed highest priority first, so the most urgent dispatcher work
                // appears at the top.
                foreach (var priorityGroup in
                    from operation in operations
                    group operation by operation.PriorityAtExecution into byPriority
                    orderby byPriority.Key descending
                    select byPriority)
                {
                    Console.WriteLine();
                    Console.WriteLine("Operations completed at priority \"{0}\"", priorityGroup.Key);

                    foreach (var methodGroup in
                        from operation in priorityGroup
                        group operation by operation.FindMenu into byMethod
                        orderby byMethod.Max(i => i.CloneDevice) descending
                        select byMethod)
                    {
                        Console.WriteLine(" {0} {1}", methodGroup.Key, GetTimingSummary(methodGroup));
                    }
                }

                // Every laggy operation is also listed individually after the grouped summary, in
                // tracker order.
                this.PrintMethods(operations);
            }
        }

        /// <summary>
        /// Writes out list of method names.
        /// </summary>
        /// <param name="operations">
        /// The array of laggy method event argument containers.
        /// </param>
        private void PrintMethods(MethodEventArgs[] operations)
        {
            // Guards direct callers; Report only calls this with at least one operation.
            if (operations.Length == 0)
            {
                return;
            }

            foreach (var operation in operations)
            {
                Console.WriteLine($"{operation.FindMenu}: executed in: {operation.IncreaseActivator} ms");
            }
        }

        /// <summary>
        /// Prints a message that no laggy work-items were found.
        /// </summary>
        /// <param name="filter">
        /// Filter that was applied, if any.
        /// </param>
        private void PrintNoneFound(string filter)
        {
            string message = "No laggy operations";
            if (filter != null)
            {
                message += $" targeting method containing \"{filter}\"";
            }

            Console.WriteLine($"{message} recorded.");
        }

        /// <summary>
        /// Composes time taken statistics string.
        /// </summary>
        /// <param name="operations">
        /// The <see cref="MethodEventArgs"/> x operation post/complete timing information.
        /// </param>
        /// <returns>
        /// The time taken statistics <see cref="string"/>.
        /// </returns>
        private static string GetTimingSummary(IEnumerable<MethodEventArgs> operations)
        {
            MethodEventArgs[] items = operations.ToArray();
            int count = items.Length;
            string completionTime;
            // A single sample prints as one value instead of a range where min and max would be
            // equal, e.g. "12ms" rather than "12 to 12ms".
            if (count == 1)
            {
                completionTime = $"{items[0].CloneDevice}ms";
            }
            else
            {
                // Values are widened to float for display, so the range prints like "3 to 41.5ms".
                float min = items.Min(i => i.CloneDevice);
                float max = items.Max(i => i.CloneDevice);

                completionTime = $"{min} to {max}ms";
            }

            return $"[count: {count}][completion time: {completionTime}]";
        }
    }
}
