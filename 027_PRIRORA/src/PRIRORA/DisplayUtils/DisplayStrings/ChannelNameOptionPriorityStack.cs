/*
 * Picks a display name for a channel by trying name options in priority order. A registered static
 * delegate reports which options are switched on, and SelectSolution gathers those. The private
 * constructor stacks them so the highest-priority one is on top. GetChannelNameOptionDerivedString
 * then pops options until the event args' GetName returns a non-empty name.
 * RegisterOptionsSwitchedOnDelegate must be called before any name lookup, since SelectSolution
 * invokes the delegate directly.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using System.Collections.Generic;

namespace PRIRORA.DisplayUtils.DisplayStrings
{
    public class ChannelNameOptionPriorityStack
    {
        #region Types
        public delegate bool GetOptionSwitchedOnDelegate(ChannelNameOption option);
        #endregion

        #region Member vars
        readonly Stack<ChannelNameOption> stack = new Stack<ChannelNameOption>();
        #endregion

        #region Static vars
        /// <summary>
        /// Shared by every lookup in the process; a later registration replaces the earlier one.
        /// </summary>
        static GetOptionSwitchedOnDelegate getOptionSwtichedOnDelegate;
        #endregion

        ChannelNameOptionPriorityStack(ICollection<ChannelNameOption> options)
        {
            PriroraAssert.Assert(options != null);
            PriroraAssert.Assert(options.Contains(ChannelNameOption.None));

            // Pushing from the end of PriorityOrder leaves its first entry on top: with order A,
            // B, C and options {A, C}, C is pushed and then A, so A pops first.
            for (int i = ChannelNameOptionHelper.PriorityOrder.Length - 1; i >= 0; i--)
            {
                if (options.Contains(ChannelNameOptionHelper.PriorityOrder[i]))
                {
                    stack.Push(ChannelNameOptionHelper.PriorityOrder[i]);
                }
            }
        }

        public static void RegisterOptionsSwitchedOnDelegate(GetOptionSwitchedOnDelegate getOptionSwitchedOnDelegate)
        {
            getOptionSwtichedOnDelegate = getOptionSwitchedOnDelegate;
        }

        private ChannelNameOption? GetOption()
        {
            ChannelNameOption? channelNameOption = null;

            if (stack.Count > 0)
            {
                channelNameOption = stack.Pop();
            }

            return channelNameOption;
        }

        public static string GetChannelNameOptionDerivedString(ChannelNameOptionDisplayValueEventArgs channelNameArgs)
        {
            string value = string.Empty;
            var options = SelectSolution();

            if (options != null)
            {
                var channelNameOptionPriortyStack = new ChannelNameOptionPriorityStack(options);
                ChannelNameOption? option = channelNameOptionPriortyStack.GetOption();

                // After every option fails, value keeps the last GetName result, which may be
                // empty or null.
                while (option.HasValue)
                {
                    value = channelNameArgs.GetName(option.Value);
                    if (!string.IsNullOrEmpty(value))
                    {
                        // Found the name we are looking for, break search.
                        break;
                    }

                    // Good, move on to the next, no luck yet on the channel name.
                    option = channelNameOptionPriortyStack.GetOption();
                }
            }

            return value;
        }

        private static ICollection<ChannelNameOption> SelectSolution()
        {
            HashSet<ChannelNameOption> collection = new HashSet<ChannelNameOption>();
            foreach (var opt in ChannelNameOptionHelper.PriorityOrder)
            {
                if (getOptionSwtichedOnDelegate(opt))
                {
                    collection.Add(opt);
                }
            }

            // An empty set yields null, so the caller skips building a stack; the set's order does
            // not matter because the constructor reorders by PriorityOrder.
            if (collection.Count <= 0)
            {
                return null;
            }

            return collection;
        }
    }
}
