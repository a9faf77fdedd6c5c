/*
 * Defines the "Devices" command, which prints the hosted Dante IO device drivers. PrintDevices
 * takes the DanteDeviceDriver instances from DevicesHost and filters them by an optional name
 * fragment. It then passes the matches to DanteDeviceDriversPrinter, with the verbose switch
 * deciding between a summary and full detail.
 */
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.CmdInterp;
using TempestDante.IODevice.Diagnostics;

#pragma warning disable CS1591

namespace TempestDante.IODevice
{
    [Export(typeof (IDeviceCommand))]
    sealed internal class AssemblyContext
        : IDeviceCommand
    {
        /// <summary>
        /// BuildCmd declares the arguments under these names and PrintDevices reads them back, so
        /// both must use the same strings.
        /// </summary>
        private const string
            NameArgument = "name",
            VerboseArgument = "verbose";

        public CmdBase BuildCmd()
        {
            return new CmdInterp.Cmd(
                "Devices",
                "Print information about Dante IO device drivers.",
                PrintDevices,
                new OptionalArgument(NameArgument, "Optional device name fragment to filter results by (case insensitive)."),
                new SwitchArgument('v', VerboseArgument, "Display verbose information about Dante IO devices instead of a basic summary."));
        }

        private void PrintDevices(UserArgumentValues arguments)
        {
            var devices = DevicesHost.Instance.HostedDevices.OfType<DanteDeviceDriver>();

            string nameFragment;

            if (arguments.GetValueForArgument(NameArgument, out nameFragment))
            {
                var lowerFragment = nameFragment.ToLower();
                // Both sides are lowered, so the fragment "amp" matches a device named
                // "Stage-AMP-2". The filter is deferred and only runs at ToArray.
                devices = devices.Where(device => device.Name.ToLower().Contains(lowerFragment));
            }

            // The list is materialised once, so the empty check and the printer see the same set
            // of drivers.
            var matches = devices.ToArray();

            if (matches.Length == 0)
            {
                System.Console.WriteLine("No devices found.");
                return;
            }

            // The verbose flag is set only when the switch is present, and no value is read from
            // it.
            DanteDeviceDriversPrinter.Print(matches, arguments.ArgumentIsPresent(VerboseArgument));
        }
    }
}
