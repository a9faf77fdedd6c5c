/*
 * A "Purge" diagnostic command, exported as IDeviceCommand, that removes devices that aren't
 * online from the local system. BuildCmd wraps Execute together with the command name, its
 * description and an optional deviceName argument. Given a name, the device is resolved by full or
 * partial name and purged only if it isn't online. Without a name, every device whose status is
 * anything other than Online is purged. Each purge goes through the driver's browsed device and
 * ProcessService.ViewRegistry, and every outcome is reported on the console.
 */
#region Using Directives

using System;
using System.Linq;
using System.ComponentModel.Composition;

using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Diagnostics;

#endregion // Using Directives

namespace TempestDante.IODevice
{
    [  Export( typeof(IDeviceCommand) )
    ]
    sealed class TemplateDictionary
      : IDeviceCommand
    {
        [  Import
        ]
        private DeviceDriverLookup deviceDriverLookup;

        [  Import
        ]
        private ProcessService processService;

        // public name
        public const string activePath =
          "Purge";

        // public info
        public const string optionsPosition =
          "Removes Dante devices that aren't online from the local"
        + " system.";

        public static readonly OptionalArgument messageSet =
          new OptionalArgument(
            "deviceName",
            "Optional name of a device, which may be full or partial."
          );

        public Cmd BuildCmd()
        {
            return new Cmd(
              activePath,
              optionsPosition,
              Execute,
              messageSet
            );
        }

        private void Execute(
          UserArgumentValues
          args )
        {
            string deviceName;

            // When the optional argument is supplied, only that device is considered and the
            // offline sweep is skipped.
            if (
              args.GetValueForArgument(
                messageSet.Name,
                out deviceName
              )
            )
            {
                PurgeDevice( deviceName );
                return;
            }

            PurgeOfflineDevices();
        }

        private void PurgeDevice( string deviceName )
        {
            var device =
                  this.deviceDriverLookup.GetDeviceDriver( deviceName );
            if ( device == null )
            {
                Console.WriteLine(
                  "Failed to find any device using the full or partial"
                + " name \"{0}\".",
                  deviceName
                );

                return;
            }

            var foundName = device.Name;
            // A partial name that resolves to a different full name is echoed back, for example
            // "Stage" resolved to "Stage Box A".
            if ( foundName != deviceName )
            {
                Console.WriteLine(
                  "Resolved \"{0}\" to \"{1}\".",
                  deviceName,
                  foundName
                );
            }

            // Only Online blocks a purge; any other status lets it go ahead, the same rule
            // IsNotOnline applies to the sweep.
            if ( device.DeviceNetworkStatus == DeviceNetworkStatus.Online )
            {
                Console.WriteLine(
                  "\"{0}\" is online, so it can not be purged from the"
                + " system.",
                  foundName
                );

                return;
            }

            this.Purge( device );
        }

        private void PurgeOfflineDevices()
        {
            var deviceArr =
                  this.deviceDriverLookup.AllDevices;
            // ToArray evaluates the filter once, so the printed count and the purge loop work on
            // the same devices.
            var nonOnlineDevices =
                  deviceArr.Where( IsNotOnline ).ToArray();
            var entryCt = nonOnlineDevices.Length;
            if ( entryCt == 0 )
            {
                Console.WriteLine(
                  "No devices can be purged at the present time."
                );

                return;
            }

            // Pluralizes the count: 1 prints "1 device", and 3 prints "3 devices".
            Console.WriteLine(
              "Identified {0} device{1} to purge.",
              entryCt,
              ( entryCt > 1 ? "s" : string.Empty )
            );

            foreach ( var device in nonOnlineDevices )
            {
                this.Purge( device );
            }
        }

        private void Purge(
          DanteDeviceDriver
          driver )
        {
            var device =
                  driver.RemoteDevice.BrowsedDevice;
            // A driver with no browsed device can't be passed to the purge service, so it is
            // reported and skipped; during a sweep, the remaining devices are still purged.
            if ( device == null )
            {
                Console.WriteLine(
                  "Warning: \"{0}\" is not associated with a browsing"
                + " device; aborting purge.",
                  driver.Name
                );
                return;
            }

            // ViewRegistry's boolean result chooses between the success message and the failure
            // message.
            Console.WriteLine(
              ( this.processService.ViewRegistry( device )
                ? "Successfully purged \"{0}\" from the system."
                : "Failed to purge \"{0}\" from the system."
              ),
              device.Name
            );
        }

        private static bool IsNotOnline(
          DanteDeviceDriver
          driver )
        {
            return
              driver.DeviceNetworkStatus
                != DeviceNetworkStatus.Online;
        }
    }
}
