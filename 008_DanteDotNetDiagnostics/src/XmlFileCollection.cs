/*
 * Defines the Devices diagnostic command. It picks the routing devices whose names contain an
 * optional filter text, reports how many there are, then prints one table per switch given. Each
 * detail switch maps to one printer, run in the fixed order of the code rather than the order
 * typed, and when none is set the general device table from DialogScope is printed instead. The
 * verbose switch is passed to every printer, while the zero switch reaches only the stale and
 * change printers.
 */
using PRIRORA.DanteDotNet.Routing;
using System;
using System.Linq;
using PRIRORA.CmdInterp;

namespace DanteDotNet.Diagnostics
{
    internal sealed class XmlFileCollection : PRIRORA.DanteDotNet.Diagnostics.Routing.Command
    {
        /// <summary>
        /// Optional value argument; when it is absent, CloseStore applies no filter and returns
        /// every device.
        /// </summary>
        private static readonly Argument nameArgument =
            new OptionalArgument("name", "Partial name filter.");

        public override Cmd Cmd
        {
            get
            {
                // The getter builds a new Cmd on every access, binding PrintDevices as the handler
                // and listing the arguments in the order shown.
                return new Cmd("Devices", "Print information about all devices to which connections have been opened.",
                    PrintDevices, nameArgument, txArgument, rxArgument, connectionsArgument, sampleRateArgument, manufacturerArgument,
                    vlanArgument, verboseArgument, queryArgument, staleArgument, changeArgument, zeroArgument);
            }
        }

        private static readonly Argument txArgument = 
            new SwitchArgument('t', "TX", "Print information about the device's TX channels.");

        private static readonly Argument rxArgument =
            new SwitchArgument('r', "RX", "Print information about the device's RX channels.");

        private static readonly Argument connectionsArgument = 
            new SwitchArgument('c', "connections", "Print information about the device's network connections to the local host and its adapters.");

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

        private static readonly Argument zeroArgument =
            new SwitchArgument('z', "zero", "Zero (reset) specified information for each device.");

        /// <summary>
        /// When the filter leaves no devices, only "No devices." is printed, so no printer is ever
        /// handed an empty array.
        /// </summary>
        private void PrintDevices(UserArgumentValues arguments)
        {
            var devices = CloseStore(arguments);

            if (devices.Length == 0)
            {
                Console.WriteLine("No devices.");
                return;
            }

            Console.WriteLine("Number of devices: " + devices.Length);
            Console.WriteLine();

            // Tracks whether any detail switch ran. Verbose and zero are modifiers only and do not
            // set it, so -v alone prints the general table in verbose form and -z alone has no
            // effect.
            var printedAny = false;
            var verbose = arguments.ArgumentIsPresent(verboseArgument.Name);
            var zero = arguments.ArgumentIsPresent(zeroArgument.Name);

            if (arguments.ArgumentIsPresent(txArgument.Name))
            {
                PRIRORA.DanteDotNet.Diagnostics.Routing.TxChannelsPrinter.Print(devices, verbose);
                printedAny = true;
            }

            if (arguments.ArgumentIsPresent(rxArgument.Name))
            {
                PRIRORA.DanteDotNet.Diagnostics.Routing.RxChannelsPrinter.Print(devices, verbose);
                printedAny = true;
            }

            if (arguments.ArgumentIsPresent(connectionsArgument.Name))
            {
                PRIRORA.DanteDotNet.Diagnostics.Routing.DeviceConnectionsPrinter.Print(devices, verbose);
                printedAny = true;
            }

            if (arguments.ArgumentIsPresent(sampleRateArgument.Name))
            {
                BitmapDictionary.AddWindow(devices, verbose);
                printedAny = true;
            }

            if (arguments.ArgumentIsPresent(manufacturerArgument.Name))
            {
                MenuConverter.QuoteSolution(devices, verbose);
                printedAny = true;
            }

            if (arguments.ArgumentIsPresent(vlanArgument.Name))
            {
                PathStack.JoinPlugin(devices, verbose);
                printedAny = true;
            }

            if (arguments.ArgumentIsPresent(queryArgument.Name))
            {
                ServerSettings.JoinPlugin(devices, verbose);
                printedAny = true;
            }

            if (arguments.ArgumentIsPresent(staleArgument.Name))
            {
                ProcessResolver.PublishXmlFile(devices, verbose, zero);
                printedAny = true;
            }

            if (arguments.ArgumentIsPresent(changeArgument.Name))
            {
                MenuItemStream.JoinPlugin(devices, verbose, zero);
                printedAny = true;
            }

            // Example: -t -s prints the TX table and then the sample-rate table and stops here.
            // With no detail switch, control falls through to the general table.
            if (printedAny)
                return;

            DialogScope.QuoteSolution(devices, verbose);
        }

        /// <summary>
        /// Returns a materialized array, so the count printed and every printer work on the same
        /// snapshot of RoutingDevice.All taken here.
        /// </summary>
        public static RoutingDevice[] CloseStore(UserArgumentValues arguments)
        {
            var filter = new NameFilter();

            var devices = RoutingDevice.All.AsEnumerable();

            // GetValueForArgument writes the filter text straight into the NameFilter's field
            // through out. The Where is applied only when it reports a value, and the filter is
            // evaluated lazily by ToArray below.
            if (arguments.GetValueForArgument(nameArgument.Name, out filter.Name))
                devices = devices.Where(filter.Matches);            

            return devices.ToArray();
        }

        private sealed class NameFilter
        {
            public string Name;

            /// <summary>
            /// Matches a device if the filter text is a case-sensitive ordinal substring of either
            /// its Name or its ActualName. For example, filter "Amp" matches a device named "Amp-2"
            /// but not "amp-2". An empty filter matches every device.
            /// </summary>
            internal bool Matches(RoutingDevice device)
            {
                return device.Names.Name.Contains(this.Name) ||
                   device.Names.ActualName.Contains(this.Name);
            }
        }
    }
}
