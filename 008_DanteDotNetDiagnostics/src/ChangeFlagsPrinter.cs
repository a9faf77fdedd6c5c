/*
 * For each device, reads how many times each DeviceChangeFlag value has been counted on it, prints
 * the device's debug name followed by a flag/count table, and can then clear that device's
 * counters. A DeviceFlagCounter is bound to the current device so that its CreateFlagCount method
 * can serve as the Select delegate over the enum values. Each FlagCount carries one flag's text
 * and count into the shared static tabulator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteDotNet.Routing;
using DanteFacade.Routing;

namespace DanteDotNet.Diagnostics
{
    internal static class ChangeFlagsPrinter
    {
        /// <summary>
        /// Built once and reused for every device, with two columns: the flag's text and its count.
        /// </summary>
        private static readonly Tabulator<FlagCount> tabulator = new Tabulator<FlagCount>(new ColumnDefinition<FlagCount>("flag", new ColumnDefinition<FlagCount>.SelectValue(r => r.FlagName)), new ColumnDefinition<FlagCount>("count", new ColumnDefinition<FlagCount>.SelectValue(r => r.Count)));

        public static void Print(IEnumerable<RoutingDevice> devices, bool verbose, bool resetCounts)
        {
            using (IEnumerator<RoutingDevice> enumerator = devices.GetEnumerator())
                while (enumerator.MoveNext())
                {
                    DeviceFlagCounter counter = new DeviceFlagCounter();
                    counter.device = enumerator.Current;
                    // Enum.GetValues yields every declared flag, so flags with a zero count still
                    // get a row. Select is lazy, so counts are read from the device only when
                    // Tabulate enumerates them.
                    IEnumerable<FlagCount> counts = Enum.GetValues(typeof(DeviceChangeFlag)).Cast<object>().Select(counter.CreateFlagCount);

                    Console.WriteLine(@"Statistics for device : " + counter.device.DebugName);
                    Console.WriteLine(tabulator.Tabulate(counts, false));

                    // Runs after Tabulate has already read the counts, so the printed table shows
                    // the values from before the reset.
                    if (resetCounts)
                        counter.device.ResetChangeFlagDiagnosticCounts();
                }
        }

        private class FlagCount
        {
            private readonly string flagName;
            private uint count;

            public FlagCount(string flagName) => this.flagName = flagName;

            public string FlagName => flagName;

            public uint Count { get => count; set => count = value; }
        }

        private sealed class DeviceFlagCounter
        {
            public RoutingDevice device;

            /// <summary>
            /// The boxed value always comes from Enum.GetValues, so the cast unboxes it back to
            /// DeviceChangeFlag, and ToString gives that flag's name for the row.
            /// </summary>
            internal FlagCount CreateFlagCount(object flag) => new FlagCount(flag.ToString()) {Count = this.device.ChangeFlagCount((DeviceChangeFlag)flag)};
        }
    }
}
