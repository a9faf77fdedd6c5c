using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerGroups
{
    /// <summary>
    /// Holds, per swap point, which contained group to swap into which parent function group, and
    /// makes all of those swaps at once.
    /// </summary>
    public class FunctionGroupSwapper
    {
        /// <summary>
        /// A parent function group and the group to swap into one of its swap points.
        /// </summary>
        public class SwapFunctionGroupIdPair
        {
            public SwapFunctionGroupIdPair(FunctionGroupId parentGroupId, FunctionGroupId newContainedGroupId)
            {
                ParentGroupId = parentGroupId;
                NewContainedGroupId = newContainedGroupId;
            }

            public FunctionGroupId ParentGroupId { get; }

            public FunctionGroupId NewContainedGroupId { get; }
        }

        private static readonly SeverityTraceSource trace = new SeverityTraceSource("FunctionGroupSwapper");

        private readonly List<KeyValuePair<string, SwapFunctionGroupIdPair>> swaps = new List<KeyValuePair<string, SwapFunctionGroupIdPair>>();

        /// <summary>
        /// Adds the pairs to swap at the named swap point of each parent group.
        /// </summary>
        public void AddGroups(string swapPoint, IEnumerable<SwapFunctionGroupIdPair> pairs)
        {
            lock (GroupManager.GroupContentLock)
            {
                swaps.AddRange(pairs.Select(pair => new KeyValuePair<string, SwapFunctionGroupIdPair>(swapPoint, pair)));
            }
        }

        /// <summary>
        /// Swaps every held group into its parent's swap point, in the order they were added.
        /// </summary>
        public void Swap()
        {
            lock (GroupManager.GroupContentLock)
            {
                foreach (var swap in swaps)
                {
                    var parentGroup = Singleton<GroupManager>.Instance.FindFunctionGroup(swap.Value.ParentGroupId);
                    if (parentGroup == null)
                    {
                        trace.TraceEvent(TraceEventType.Error, 0, "Swap failed to find parent FunctionGroup {0}", swap.Value.ParentGroupId);
                        continue;
                    }
                    parentGroup.Swap(swap.Key, swap.Value.NewContainedGroupId);
                }
            }
        }

        /// <summary>
        /// Prints the swaps to the console.
        /// </summary>
        public void ShowSwapInfo()
        {
            lock (GroupManager.GroupContentLock)
            {
                if (swaps.Count == 0)
                    Console.WriteLine(" None");
                foreach (var swap in swaps)
                    Console.WriteLine(" {0} into SwapPoint \"{1}\" of {2}", swap.Value.NewContainedGroupId, swap.Key, swap.Value.ParentGroupId);
            }
        }
    }
}
