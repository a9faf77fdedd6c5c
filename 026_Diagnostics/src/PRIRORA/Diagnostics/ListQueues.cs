// File ListQueues.cs begins.

#region using

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;

#endregion

namespace PRIRORA.Diagnostics
{
    /// <summary>
    ///   List all registered queues.
    /// </summary>
    public static class ListQueues
    {
        /// <summary>
        ///   Add commands to list queues.
        /// </summary>
        public static void AddCommands()
        {
            // Gets the "QueueList" level, reusing it if it already exists, and adds one "List"
            // command to it. The '-d' switch is registered under the long name "depthOrder", which
            // is the name ListAllQueues checks for it.
            Singleton<Interp>.Instance.FindOrAddLevel("QueueList", "The Queue Lister.")
                             .AddCmd(new Cmd("List", "List all the Queues showing their depth info...", ListAllQueues,
                                             new OptionalArgument("limit",
                                                                  "Limit for name length (useful if names are long)"),
                                             new SwitchArgument('d', "depthOrder", "List the Queues in depth order.")));
        }

        /// <summary>
        ///   List the queues.
        /// </summary>
        /// <param name="args"> limit (opt) </param>
        private static void ListAllQueues(UserArgumentValues args)
        {
            // limit stays null when "limit" is absent or GetInt32ValueForArgument returns false,
            // so PrintQueues then sizes the name column by the longest thread name alone.
            int? limit = null;
            if(args.GetInt32ValueForArgument("limit", out var limitVal))
                limit = limitVal;

            // The switch carries no value, so its presence alone turns on depth ordering.
            var depthOrder = args.ArgumentIsPresent("depthOrder");
            PrintQueues(QueueManager.GetQueues(), limit, depthOrder);
        }

        /// <summary>
        ///   List the queues.
        /// </summary>
        private static void PrintQueues(List<QueueManager.QueueInfo> queues, int? limit = null, bool depthOrder = false)
        {
            // Finds the longest thread name to size the name column; an empty queue list gives
            // zero, and a null Queue in the compared item throws.
            var longest = queues.Count == 0 ? 0 : queues.Aggregate((x, y) => x.Queue?.ThreadName.Length > y.Queue.ThreadName.Length ? x : y).Queue.ThreadName.Length;

            // The limit can only narrow the column, never widen it. For example, with a longest
            // name of 30 and limit 12 the width becomes 12, while limit 50 keeps it at 30.
            if(limit != null)
                longest = longest > limit ? (int)limit : longest;

            // The sort is ascending by DeepestDepth, so the deepest queues print last. OrderBy
            // builds a new list, so the list passed in keeps its order.
            if(depthOrder)
                queues = queues.OrderBy(p => p.Queue.DeepestDepth).ToList();

            // The header and each row pad and then truncate to the same width so the name column
            // lines up. With a width of 3, "Name:" prints as "Nam".
            Console.WriteLine("Idx: " +
                              "Name:".PadRight(longest).Truncate(longest) +
                              " Depth: Deepest:  Max: Running:");
            // Each row shows the index right-aligned in 4 characters, the name column, current
            // depth in 6 and deepest in 8. Next comes MaxDepth in 5 using invariant culture, or
            // "Inf." when it is null, then Running padded to 8.
            foreach(var qInfo in queues)
                Console.WriteLine(string.Format("{0,4} ", qInfo.QueueIndex) +
                                  qInfo.Queue.ThreadName.PadRight(longest).Truncate(longest) +
                                  string.Format(" {0,6} {1,8} ", qInfo.Queue.CurrentDepth, qInfo.Queue.DeepestDepth) +
                                  string.Format("{0,5} {1}",
                                                qInfo.Queue.MaxDepth != null
                                                    ? ((int)qInfo.Queue.MaxDepth).ToString(CultureInfo.
                                                        InvariantCulture)
                                                    : "Inf.",
                                                qInfo.Queue.Running.ToString().PadRight(8)));
        }
    }
}
// File ListQueues.cs ends.
