/*
 * Defines the Devices diagnostics command, which selects routing devices, optionally narrowed by a
 * name filter, and prints one or more reports about them. The Cmd property binds the static
 * argument definitions to PrintDevices. PrintDevices calls FindConnection for the sorted device
 * array and then runs the printer for each report switch present. The verbose flag goes to every
 * printer, while zero goes only to the stale and change printers. When no report switch is given,
 * CommandCollection prints a default report instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.UtilsLib;

namespace DanteDotNet.Diagnostics
{
    internal sealed class FileDictionary : global::PRIRORA.DanteDotNet.Diagnostics.Routing.Command
    {
        /// <summary>
        /// Optional filter; when it is absent, FindConnection returns every device.
        /// </summary>
        private static readonly Argument nameArgument = new OptionalArgument("name", "Partial name filter.");
        private static readonly Argument txArgument = new SwitchArgument('t', "TX", "Print information about the device's TX channels.");
        private static readonly Argument rxArgument = new SwitchArgument('r', "RX", "Print information about the device's RX channels.");
        private static readonly Argument connectionsArgument = new SwitchArgument('c', "connections", "Print information about the device's network connections to the local host and its adapters.");
        private static readonly Argument sampleRateArgument = new SwitchArgument('s', "samplerate", "Print information about each device's sample rate status.");
        private static readonly Argument manufacturerArgument = new SwitchArgument('m', "manf", "Print information about each device's manufacturer versions status.");
        private static readonly Argument vlanArgument = new SwitchArgument('l', "vlan", "Print information about each device's switch VLAN configuration.");
        private static readonly Argument verboseArgument = new SwitchArgument('v', "verbose", "Print verbose information instead of summaries.");
        private static readonly Argument queryArgument = new SwitchArgument('q', "query", "Print Query-Status information for each device.");
        private static readonly Argument staleArgument = new SwitchArgument('a', "stale", "Print mark stale information for each device.");
        private static readonly Argument changeArgument = new SwitchArgument('h', "change", "Print change flag information for each device.");
        private static readonly Argument preferredArgument = new SwitchArgument('p', "preferred", "Preferred Master setting for each device.");
        private static readonly Argument syncExternalArgument = new SwitchArgument('e', "syncext", "Sync To External setting for each device.");
        /// <summary>
        /// Zero is passed only to the stale and change reports and has no effect on the others.
        /// </summary>
        private static readonly Argument zeroArgument = new SwitchArgument('z', "zero", "Zero (reset) specified information for each device.");

        /// <summary>
        /// Lists all fourteen arguments declared above and binds PrintDevices as the handler.
        /// </summary>
        public override Cmd Cmd => new Cmd("Devices", "Print information about all devices to which connections have been opened.",
                                           PrintDevices,
                                           nameArgument, txArgument, rxArgument, connectionsArgument, sampleRateArgument, manufacturerArgument, vlanArgument, verboseArgument,
                                           queryArgument, staleArgument, changeArgument, preferredArgument, syncExternalArgument, zeroArgument);

        private void PrintDevices(UserArgumentValues args)
        {
            RoutingDevice[] devices = FindConnection(args);

            // An empty selection, whether from no open devices or a filter that matches none,
            // stops here before any report.
            if (devices.Length == 0)
            {
                Console.WriteLine("No devices.");
                return;
            }
            // The count is printed before any report, so it reflects the filtered set.
            Console.WriteLine("Number of devices: " + devices.Length);
            Console.WriteLine();

            // Tracks whether any report switch was given. Several switches can combine, and the
            // reports print in the order of these checks, not in command-line order.
            var printed = false;

            // Verbose and zero are modifiers, not reports, so reading them does not set printed.
            var verbose = args.ArgumentIsPresent(verboseArgument.Name);
            var zero = args.ArgumentIsPresent(zeroArgument.Name);
            if (args.ArgumentIsPresent(txArgument.Name))
            {
                global::PRIRORA.DanteDotNet.Diagnostics.Routing.TxChannelsPrinter.Print(devices, verbose);
                printed = true;
            }
            if (args.ArgumentIsPresent(rxArgument.Name))
            {
                global::PRIRORA.DanteDotNet.Diagnostics.Routing.RxChannelsPrinter.Print(devices, verbose);
                printed = true;
            }
            if (args.ArgumentIsPresent(connectionsArgument.Name))
            {
                global::PRIRORA.DanteDotNet.Diagnostics.Routing.DeviceConnectionsPrinter.Print(devices, verbose);
                printed = true;
            }
            if (args.ArgumentIsPresent(sampleRateArgument.Name))
            {
                DeviceSamplingRateSetPrinter.Print(devices, verbose);
                printed = true;
            }
            if (args.ArgumentIsPresent(manufacturerArgument.Name))
            {
                DeviceSet.Print(devices, verbose);
                printed = true;
            }
            if (args.ArgumentIsPresent(vlanArgument.Name))
            {
                DockingPaneSite.Print(devices, verbose);
                printed = true;
            }
            if (args.ArgumentIsPresent(queryArgument.Name))
            {
                QueueDictionary.Print(devices, verbose);
                printed = true;
            }
            if (args.ArgumentIsPresent(staleArgument.Name))
            {
                DomainTable.Print(devices, verbose, zero);
                printed = true;
            }
            if (args.ArgumentIsPresent(changeArgument.Name))
            {
                SelectionList.Print(devices, verbose, zero);
                printed = true;
            }
            if (args.ArgumentIsPresent(preferredArgument.Name))
            {
                ConnectionSite.Print(devices, verbose);
                printed = true;
            }
            if (args.ArgumentIsPresent(syncExternalArgument.Name))
            {
                MethodSet.Print(devices, verbose);
                printed = true;
            }

            // Once at least one report has printed, the default summary is skipped. Passing only
            // the verbose or zero switch leaves printed false, so the default report runs.
            if (printed)
                return;

            CommandCollection.Print(devices, verbose);
        }

        /// <summary>
        /// Public and static, so it can be called without an instance. The name match is a
        /// case-insensitive substring test against both Names.Name and Names.ActualName, so a
        /// device matches if either one contains the filter.
        /// </summary>
        public static RoutingDevice[] FindConnection(UserArgumentValues args)
        {
            string nameFilter;
            // Starts from every routing device; the Where below is deferred until ToArray runs.
            IEnumerable<RoutingDevice> collection = RoutingDevice.GetAllRoutingDevices();
            if (args.GetValueForArgument(nameArgument.Name, out nameFilter))
            {
                collection = collection.Where
                (
                    d =>
                        d.Names.Name.IndexOf(nameFilter, StringComparison.OrdinalIgnoreCase) >= 0
                        || d.Names.ActualName.IndexOf(nameFilter, StringComparison.OrdinalIgnoreCase) >= 0
                );
            }

            // Ordering uses Names.ToString() with NaturalSortComparer.Ascending. ToArray runs the
            // deferred filter once, so callers get a fixed array.
            return collection.OrderBy(d => d.Names.ToString(), NaturalSortComparer.Ascending).ToArray();
        }

    }
}
