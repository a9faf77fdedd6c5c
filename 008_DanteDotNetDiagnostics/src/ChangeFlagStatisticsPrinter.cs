/*
 * Prints one table per routing device listing every DeviceChangeFlag value with the count the
 * device reports for it, and can reset those counts afterwards. Print binds a FlagCountSelector to
 * each device, maps every enum value to a FlagCount row and hands the rows to the shared
 * two-column Tabulator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DanteFacade.Routing;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;

namespace DanteDotNet.Diagnostics
{
    internal static class ChangeFlagStatisticsPrinter
    {
        /// <summary>
        /// Tabulates the change flags and their counts.
        /// </summary>
        private static readonly Tabulator<FlagCount> Tabulator =
            new Tabulator<FlagCount>(new ColumnDefinition<FlagCount>[]
                {
                    new ColumnDefinition<FlagCount>("flag", token => token.FlagName),
                    new ColumnDefinition<FlagCount>("count", token => token.Count)
                });

        private class FlagCount
        {
            private readonly string _flagName;

            private uint _count;

            public FlagCount(string flagName)
            {
                _flagName = flagName;
            }

            public string FlagName
            {
                get { return _flagName; }
            }

            public uint Count
            {
                get { return _count; }
                set { _count = value; }
            }
        }

        /// <summary>
        /// The reset runs only after the table has been printed, so the printed counts are the ones
        /// from before the reset.
        /// </summary>
        public static void Print(IEnumerable<RoutingDevice> allDevices, bool verbose, bool reset)
        {
            foreach (RoutingDevice device in allDevices)
            {
                var selector = new FlagCountSelector();
                selector.device = device;
                // Select is lazy, so each count is read when Tabulate enumerates the rows, which
                // happens before any reset.
                var activeFlags = Enum.GetValues(typeof(DeviceChangeFlag))
                .Cast<object>().Select(selector.CreateFlagCount);
                Console.WriteLine("Statistics for device : " + device.DebugName);
                Console.WriteLine(Tabulator.Tabulate(activeFlags, false));
                if (reset) device.ResetChangeFlagDiagnosticCounts();
            }
        }

        /// <summary>
        /// Holds the current device so that CreateFlagCount can be passed to Select as a method
        /// group.
        /// </summary>
        private sealed class FlagCountSelector
        {
            public RoutingDevice device;

            public FlagCount CreateFlagCount(object flag)
            {
                // The row label is the enum member's ToString text, and its count comes from the
                // device.
                return new FlagCount(flag.ToString())
                {
                    Count = device.ChangeFlagCount((DeviceChangeFlag) flag)
                };
            }
        }
    }
}
