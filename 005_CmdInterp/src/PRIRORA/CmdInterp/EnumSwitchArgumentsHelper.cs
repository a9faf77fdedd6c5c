using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.CmdInterp
{
    /// <summary>
    /// One switch per enum entry, e.g. {'c', ChannelType.Control} gives "-c": builds the switches
    /// a command declares and reads back which entries the user gave.
    /// </summary>
    public class EnumSwitchArgumentsHelper<TEnum>
        where TEnum : struct
    {
        private readonly Dictionary<char, TEnum> entries;

        public EnumSwitchArgumentsHelper(Dictionary<char, TEnum> entries)
        {
            this.entries = entries;
        }

        /// <summary>A switch per entry, named after it, described by <paramref name="describe"/>.</summary>
        public IEnumerable<Argument> BuildArguments(Func<TEnum, string> describe)
        {
            return entries.Select(entry => (Argument)new SwitchArgument(entry.Key, entry.Value.ToString(), describe(entry.Value)));
        }

        /// <summary>The entries whose switches were given, in the order of the dictionary.</summary>
        public TEnum[] GetPresentEnumEntries(UserArgumentValues args)
        {
            return entries.Where(entry => args.ArgumentIsPresent(entry.Value.ToString())).Select(entry => entry.Value).ToArray();
        }
    }
}
