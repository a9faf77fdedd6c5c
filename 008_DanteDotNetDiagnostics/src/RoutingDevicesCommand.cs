/*
 * Implements the "Devices" diagnostic command, which lists the routing devices that currently have
 * open connections and prints one or more reports about them. PrintDevices gets the device set
 * from GetFilteredDevices, which applies the optional partial-name filter. It then runs a printer
 * for every report switch the user gave, in the fixed order of the if-blocks, and falls back to
 * the general device table when no report switch is present. The verbose switch goes to every
 * printer, while the zero switch reaches only the stale and change-flag printers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics.Routing;
using PRIRORA.DanteDotNet.Routing;

namespace DanteDotNet.Diagnostics
{
    internal sealed class RoutingDevicesCommand : Command
    {
        public RoutingDevicesCommand()
        {
        }

        /// <summary>
        /// The argument definitions are static and shared by every instance. PrintDevices and
        /// GetFilteredDevices look them up by Name in the parsed values, so the checks below follow
        /// any change to a name made here.
        /// </summary>
        private static readonly Argument nameArgument =
            new OptionalArgument("name", "Partial name filter.");

        private static readonly Argument txArgument =
            new SwitchArgument('t', "TX", "Print information about the device's TX channels.");

        private static readonly Argument rxArgument =
            new SwitchArgument('r', "RX", "Print information about the device's RX channels.");

        private static readonly Argument connectionsArgument =
            new SwitchArgument('c', "connections",
                "Print information about the device's network connections to the local host and its adapters.");

        private static readonly Argument sampleRateArgument =
            new SwitchArgument('s', "samplerate", "Print information about each device's sample rate status.");

        private static readonly Argument manufacturerArgument =
            new SwitchArgument('m', "manf", "Print information about each device's manufacturer versions status.");

        private static readonly Argument vlanArgument =
            new SwitchArgument('l', "vlan", "Print information about each device's switch VLAN configuration.");

        private static readonly Argument verboseArgument =
            new SwitchArgument('v', "verbose", "Print verbose information instead of summaries.");

        private static readonly Argument queryArgument =
            new SwitchArgument('q', "query", "Print Query-Status information for each device.");

        private static readonly Argument staleArgument =
            new SwitchArgument('a', "stale", "Print mark stale information for each device.");

        private static readonly Argument changeArgument =
            new SwitchArgument('h', "change", "Print change flag information for each device.");

        private static readonly Argument preferredMasterArgument =
            new SwitchArgument('p', "preferred", "Preferred Master setting for each device.");

        private static readonly Argument syncToExternalArgument =
            new SwitchArgument('e', "syncext", "Sync To External setting for each device.");

        /// <summary>
        /// Zero only modifies the stale and change-flag reports. Given without either of those
        /// switches it selects no report, and the default table is printed.
        /// </summary>
        private static readonly Argument zeroArgument =
            new SwitchArgument('z', "zero", "Zero (reset) specified information for each device.");

        /// <summary>
        /// A new Cmd is built on every access. It binds PrintDevices as the handler and registers
        /// all fourteen arguments declared above.
        /// </summary>
        public override Cmd Cmd =>
            new Cmd(
                "Devices",
                "Print information about all devices to which connections have been opened.",
                PrintDevices,
                new[]
                {
                    nameArgument,
                    txArgument,
                    rxArgument,
                    connectionsArgument,
                    sampleRateArgument,
                    manufacturerArgument,
                    vlanArgument,
                    verboseArgument,
                    queryArgument,
                    staleArgument,
                    changeArgument,
                    preferredMasterArgument,
                    syncToExternalArgument,
                    zeroArgument
                });

        private void PrintDevices
        (
            UserArgumentValues userArguments
        )
        {
            // An empty result ends the command after a single message, whether no device is open
            // or the name filter matched none.
            var allDevices =
                GetFilteredDevices(userArguments);

            if (allDevices.Length == 0)
            {
                Console.WriteLine("No devices.");

                return;
            }

            Console.WriteLine("Number of devices: " + allDevices.Length);
            Console.WriteLine();

            // Records whether any report switch was handled. Verbose and zero are read separately
            // and never set it, so "-v" alone still produces the default table, passed the verbose
            // flag.
            var argumentMatched = false;

            var useVerboseOption =
                userArguments.ArgumentIsPresent(verboseArgument.Name);

            var resetAllOption =
                userArguments.ArgumentIsPresent(zeroArgument.Name);

            // The checks are independent rather than else-if, so several switches print several
            // reports one after another. For example, "-t -s" prints the TX channel report and
            // then the sample-rate report, and the default table is skipped.
            if (userArguments.ArgumentIsPresent(txArgument.Name))
            {
                TxChannelsPrinter.Print(allDevices, useVerboseOption);
                argumentMatched = true;
            }

            if (userArguments.ArgumentIsPresent(rxArgument.Name))
            {
                RxChannelsPrinter.Print(allDevices, useVerboseOption);
                argumentMatched = true;
            }

            if (userArguments.ArgumentIsPresent(connectionsArgument.Name))
            {
                DeviceConnectionsPrinter.Print(allDevices, useVerboseOption);
                argumentMatched = true;
            }

            if (userArguments.ArgumentIsPresent(sampleRateArgument.Name))
            {
                SampleRatePrinter.Print(allDevices, useVerboseOption);
                argumentMatched = true;
            }

            if (userArguments.ArgumentIsPresent(manufacturerArgument.Name))
            {
                ManufacturerVersionsPrinter.Print(allDevices, useVerboseOption);
                argumentMatched = true;
            }

            if (userArguments.ArgumentIsPresent(vlanArgument.Name))
            {
                SwitchVlanConfigPrinter.Print(allDevices, useVerboseOption);
                argumentMatched = true;
            }

            if (userArguments.ArgumentIsPresent(queryArgument.Name))
            {
                QueryStatusPrinter.Print(allDevices, useVerboseOption);
                argumentMatched = true;
            }

            if (userArguments.ArgumentIsPresent(staleArgument.Name))
            {
                // The stale and change-flag printers also receive the zero flag, which asks them
                // to reset the figures they report.
                MarkStaleStatisticsPrinter.Print(allDevices, useVerboseOption, resetAllOption);
                argumentMatched = true;
            }

            if (userArguments.ArgumentIsPresent(changeArgument.Name))
            {
                ChangeFlagsPrinter.Print(allDevices, useVerboseOption, resetAllOption);
                argumentMatched = true;
            }

            if (userArguments.ArgumentIsPresent(preferredMasterArgument.Name))
            {
                PreferredMasterPrinter.Print(allDevices, useVerboseOption);
                argumentMatched = true;
            }

            if (userArguments.ArgumentIsPresent(syncToExternalArgument.Name))
            {
                SyncToExternalPrinter.Print(allDevices, useVerboseOption);
                argumentMatched = true;
            }

            // None specified: use the table printer.
            if (!argumentMatched)
            {
                // Reached only when none of the eleven report switches was present.
                RoutingDevicesPrinter.Print(allDevices, useVerboseOption);
            }
        }

        /// <summary>
        /// Returns an array of the currently open devices, narrowed by the name argument when the
        /// user supplied one, or every open device otherwise.
        /// </summary>
        public static RoutingDevice[] GetFilteredDevices
        (
            UserArgumentValues userArguments
        )
        {
            string nameFilter;

            IEnumerable<RoutingDevice> allDevices =
                RoutingDevice.GetAllOpenRoutingDevices();

            // A device is kept when either its Name or its ActualName contains the text as a
            // substring. string.Contains is ordinal and case-sensitive, so "amp" matches
            // "preamp-1" but not "Amp-1".
            if (userArguments.GetValueForArgument(nameArgument.Name,
                out nameFilter))
            {
                allDevices =
                    allDevices.Where(device =>
                        device.Names.Name.Contains(nameFilter)
                        || device.Names.ActualName.Contains(nameFilter));
            }

            // ToArray runs the deferred Where once, giving callers a fixed array whose Length
            // PrintDevices reports and which every printer iterates.
            return allDevices.ToArray();
        }
    }
}
