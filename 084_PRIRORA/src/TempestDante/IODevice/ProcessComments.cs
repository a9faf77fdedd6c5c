using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Diagnostics;

namespace TempestDante.IODevice
{
    /// <summary>
    /// Provides a Device Command export for the devices command.
    /// </summary>
    [Export(typeof(IDeviceCommand))]
    internal sealed class DevicesDeviceCommand : IDeviceCommand
    {
        /// <summary>
        /// Constant identifying the name of the device name arg.
        /// </summary>
        private const string NameArg = "name";
        /// <summary>
        /// Constant identifying the name of the verbose arg.
        /// </summary>
        private const string VerboseArg = "verbose";
        /// <summary>
        /// Initializes a new instance of the <see cref="DevicesDeviceCommand"/> class.
        /// </summary>
        public DevicesDeviceCommand()
        {
        }

        /// <summary>
        /// When overloaded in a derived class, builds the command associated with the device implementation in question.
        /// </summary>
        /// <returns>An PRIRORA command.</returns>
        public CmdBase BuildCmd()
        {
            return new PRIRORA.CmdInterp.Cmd("Devices",
                  "Print information about Dante IO device drivers.",
                  HandleCommand,
                  new PRIRORA.CmdInterp.OptionalArgument(DevicesDeviceCommand.NameArg, "Optional device name fragment to filter results by (case insensitive)."),
                  new PRIRORA.CmdInterp.SwitchArgument('v', VerboseArg, "Display verbose information about Dante IO devices instead of a basic summary."));
        }

        /// <summary>
        /// Method used to handle arguments passed to the devices command.
        /// </summary>
        /// <param name="args">Arguments the command was invoked with.</param>
        private void HandleCommand(PRIRORA.CmdInterp.UserArgumentValues args)
        {
            IEnumerable<DanteDeviceDriver> devices = DanteDevicesHost.Instance.HostedDevices.OfType<DanteDeviceDriver>();

            if (args.GetValueForArgument(NameArg, out string nameFilter))
            {
                // ToLower uses the current culture on both sides. The match is a substring test,
                // so "mic" also matches "Mic-Pre 2".
                nameFilter = nameFilter.ToLower();
                devices = devices.Where(device => device.Name.ToLower().Contains(nameFilter));
            }

            // The query is materialized once so that the empty check and the printer both see the
            // same snapshot.
            DanteDeviceDriver[] matchingDevices = devices.ToArray();

            if (matchingDevices.Length == 0)
            {
                Console.WriteLine("No devices found.");
                return;
            }

            PRIRORA.TempestDante.IODevice.Diagnostics.DanteDeviceDriversPrinter.Print(matchingDevices, args.ArgumentIsPresent(VerboseArg));
        }
    }

    /// <summary>
    /// This class provides a Device Command export for the purge command.
    /// </summary>
    [Export(typeof(IDeviceCommand))]
    internal sealed class PurgeDeviceCommand : IDeviceCommand
    {
        /// <summary>
        /// The name of this command.
        /// </summary>
        public const string CommandName = "Purge";
        /// <summary>
        /// Description of this command.
        /// </summary>
        public const string CommandDescription = "Removes Dante devices that aren't online from the local system.";

        /// <summary>
        /// Purges the device collection.
        /// </summary>
        [Import]
        private PRIRORA.TempestDante.IODevice.Destruction.Purger purger;

        /// <summary>
        /// Optional argument for providing a device name.
        /// </summary>
        public static readonly OptionalArgument DeviceNameArgument = new OptionalArgument("deviceName", "Optional name of a device, which may be full or partial.");

        /// <summary>
        /// Initializes a new instance of the <see cref="PurgeDeviceCommand"/> class.
        /// </summary>
        public PurgeDeviceCommand()
        {
        }

        /// <summary>
        /// When overloaded in a derived class, builds the command associated with the device implementation in question.
        /// </summary>
        /// <returns>An PRIRORA command.</returns>
        public CmdBase BuildCmd()
        {
            return new Cmd(CommandName, CommandDescription, HandleCommand,
                DeviceNameArgument);
        }

        /// <summary>
        /// Method used to handle arguments passed to the purge command.
        /// </summary>
        /// <param name="args">Arguments the command was invoked with.</param>
        private void HandleCommand(UserArgumentValues args)
        {
            if (args.GetValueForArgument(DeviceNameArgument.Name, out string nameFilter))
            {
                // When a name is given, only name-based purging runs and offline-only purging is
                // skipped.
                PurgeByName(nameFilter);
                return;
            }

            PurgeAllNotOnline();
        }
        /// <summary>
        /// Method used to handle purging a device by partial name or number.
        /// </summary>
        /// <param name="nameFilter">Value to use to identify a device for removal.</param>
        private void PurgeByName(string nameFilter)
        {
            string deviceName;
            // A count of zero is treated as failure. When more than one device matches, only the
            // single name returned by the purger is printed.
            if (purger.PurgeDevicesByName(nameFilter, out deviceName) == 0)
            {
                Console.WriteLine("Failed to purge \"{0}\" from the system.", nameFilter);
                return;
            }

            Console.WriteLine("Purged {0}.", deviceName);

        }
        /// <summary>
        /// Method used to handle purging all devices that aren't online.
        /// </summary>
        private void PurgeAllNotOnline()
        {
            int count = purger.PurgeAllDevicesNotOnline();
            if (count == 0)
            {
                Console.WriteLine("No devices could be purged at the present time.");
                return;
            }

            // The plural suffix is added only for counts above one. For example, 1 prints "Purged
            // 1 device." and 3 prints "Purged 3 devices.".
            Console.WriteLine("Purged {0} device{1}.", count, count > 1 ? "s" : string.Empty);
        }
    }
}
