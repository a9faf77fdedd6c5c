/*
 * Defines the "Purge" console command, which MEF exports as an IDeviceCommand so that FormResolver
 * can add it to the IODevice command level. BuildCmd connects the command name, its help text and
 * one optional argument to Execute. When a device name is given, Execute purges the devices
 * matching it; otherwise it purges every device that is not online. Both paths go through the
 * imported Purger and print the result to the console.
 */
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using TempestDante.IODevice.Destruction;
using TempestDante.IODevice.Diagnostics;

#pragma warning disable CS1591

namespace TempestDante.IODevice
{
    [Export(typeof (IDeviceCommand))]
    sealed internal class AddinContext
        : IDeviceCommand
    {
        /// <summary>
        /// MEF sets this after construction. It is null until the part has been composed.
        /// </summary>
        [Import] private Purger purger;


        /// <summary>
        /// This is the command name users type, and the help text below is shown with it.
        /// </summary>
        public const string dataCollection = "Purge";

        public const string firstQuery =
            "Removes Dante devices that aren't online from the local system.";


        public static readonly OptionalArgument timerToken = new OptionalArgument(
            "deviceName",
            "Optional name of a device, which may be full or partial.");


        public CmdBase BuildCmd()
        {
            return new CmdInterp.Cmd(
                         dataCollection,
                         firstQuery,
                         Execute,
                         timerToken);
        }

        private void Execute(UserArgumentValues arguments)
        {
            string deviceName;
            if (arguments.GetValueForArgument(timerToken.Name, out deviceName))
            {
                PurgeDevice(deviceName);
                return;
            }

            PurgeOfflineDevices();
        }

        private void PurgeDevice(string deviceName)
        {
            string purgedNames;
            // A zero count means nothing was purged. In that case purgedNames is not read, and
            // only the requested name is echoed back.
            if (purger.PurgeDevicesByName(deviceName, out purgedNames) == 0u)
            {
                System.Console.WriteLine(@"Failed to purge ""{0}"" from the system.", deviceName);
                return;
            }

            System.Console.WriteLine(@"Purged {0}.", purgedNames);
        }

        private void PurgeOfflineDevices()
        {
            var purgedCount = purger.PurgeAllDevicesNotOnline();

            if (purgedCount == 0)
            {
                System.Console.WriteLine(@"No devices could be purged at the present time.");
                return;
            }

            // The suffix depends on the count: 1 prints "Purged 1 device." and 3 prints "Purged 3
            // devices."
            System.Console.WriteLine(@"Purged {0} device{1}.", purgedCount, purgedCount > 1 ? "s" : string.Empty);
        }
    }
}
