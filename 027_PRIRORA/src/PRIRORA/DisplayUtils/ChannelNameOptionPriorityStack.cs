/*
 * Chooses which channel name string to display by trying name options in a fixed priority order.
 * GetChannelNameOptionDerivedString builds a stack from the available options and pops them
 * highest priority first. It returns the first non-empty name the event args give for an option,
 * or an empty string when none does or no options are available.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.DisplayUtils
{
    public class ChannelNameOptionPriorityStack
    {
        /// <summary>
        /// Earlier entries have higher priority, so a short name is preferred over a long name,
        /// both, or none.
        /// </summary>
        public static readonly ChannelNameOption[] PriorityOrder = {ChannelNameOption.ShowShortName, ChannelNameOption.ShowLongName, ChannelNameOption.ShowBoth, ChannelNameOption.ShowNone};
        private readonly Stack<ChannelNameOption> optionStack = new Stack<ChannelNameOption>();
        
        /// <summary>
        /// Options missing from PriorityOrder are ignored, and ShowNone is asserted to be present.
        /// </summary>
        private ChannelNameOptionPriorityStack(ICollection<ChannelNameOption> availableOptions)
        {
            PriroraAssert.Assert(availableOptions != null);
            PriroraAssert.Assert(availableOptions.Contains(ChannelNameOption.ShowNone));

            // Pushed in reverse so that the option with the highest priority in PriorityOrder is popped first.
            for (int j = ChannelNameOptionPriorityStack.PriorityOrder.Length - 1; j >= 0; --j)
            {
                if (availableOptions.Contains(ChannelNameOptionPriorityStack.PriorityOrder[j]))
                    this.optionStack.Push(ChannelNameOptionPriorityStack.PriorityOrder[j]);
            }
        }

        /// <summary>
        /// Returns null once the stack is empty, which ends the loop in
        /// GetChannelNameOptionDerivedString.
        /// </summary>
        private ChannelNameOption? PopNext()
        {
            ChannelNameOption? option = null;
            if (this.optionStack.Count > 0)
                option = this.optionStack.Pop();
            return option;
        }

        public static string GetChannelNameOptionDerivedString(ChannelNameOptionDisplayValueEventArgs channelNameArgs)
        {
            var nameSetValue = string.Empty;

            var availableOptions = ChannelNameOptionPriorityStack.GetAvailableOptions();

            if (availableOptions != null)
            {
                var priorityStack = new ChannelNameOptionPriorityStack(availableOptions);
                ChannelNameOption? option;
                option = priorityStack.PopNext();
                while (option != null)
                {
                    // A null or empty name makes the loop fall back to the next lower-priority
                    // option.
                    nameSetValue = channelNameArgs.GetName(option.Value);
                    if (!string.IsNullOrEmpty(nameSetValue))
                        break;
                    option = priorityStack.PopNext();
                }
            }

            return nameSetValue;
        }

        private static ICollection<ChannelNameOption> GetAvailableOptions()
        {
            var options = new HashSet<ChannelNameOption>();
            foreach (var option in ChannelNameOptionPriorityStack.PriorityOrder)
            {
            }
            // An empty set is reported as null, which the caller treats as having no options.
            return options.Count <= 0 ? null : options;
        }
    }

}
