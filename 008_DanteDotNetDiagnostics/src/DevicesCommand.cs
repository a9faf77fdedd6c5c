/*
 * Lists devices known to the shared browser, narrowed by optional name, device ID, Dante-enabled
 * and invalidation filters, then hands the result to DevicesPrinter. ListDevices first picks the
 * valid or the invalidated set, then chains Where filters in the order name, device ID,
 * Dante-enabled; no device is tested until ToArray runs the chain. Each nested filter class holds
 * a lowercased search string, so every comparison is a case-insensitive substring match.
 */
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.DanteDotNet.Diagnostics.Browsing;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DanteDotNet.Diagnostics
{
	/// <summary>
	/// Command object which enables detailed and filtered printing of Device information
	/// </summary>
	internal class DevicesCommand : PRIRORA.DanteDotNet.Diagnostics.Browsing.Command
	{
		private const string NameArg = "name";
		private const string DeviceIdArg = "deviceId";
		private const string AllArg = "all";
		private const string VerboseArg = "verbose";
		private const string InvalidatedArg = "invalidated";

		public DevicesCommand()
		{
		}

		/// <summary>
		/// Base Cmd for this command.
		/// </summary>
        public override Cmd Cmd =>
            new Cmd("Devices", "Print information about devices discovered on the Dante network", ListDevices,
                new OptionalArgument(NameArg, "Partial or whole device name to filter by (case insensitive)."),
                new SwitchValueArgument('d', DeviceIdArg,
                    "Partial or whole device ID to filter by (case insensitive on hex characters)."),
                new SwitchArgument('a', AllArg, "All devices (not just Dante-enabled)."),
                new SwitchArgument('v', VerboseArg, "Display verbose information about devices."),
                new SwitchArgument('i', InvalidatedArg,
                    "Invalidated devices, i.e. once valid but since reported missing by the browser."));
		//=============================================================================
		// PRIVATE METHODS

		private void ListDevices( UserArgumentValues args )
		{
			Browser browser = BrowserProvider.Instance.Browser;

            IEnumerable<DanteFacade.Browsing.Device> devices;
            if ( args.ArgumentIsPresent( InvalidatedArg ) )
            {
                Console.WriteLine( "Filtering by invalidation status." );
                devices = browser.AllInvalidatedDevices;
            }
            else
            {
                devices = browser.AllValidDevices;
            }

            // Both sides are lowercased before comparing, so a name argument of "Amp" becomes
            // "amp" and matches a device named "Stage-AMP-2", whose lowercased name "stage-amp-2"
            // contains it.
            if ( args.GetValueForArgument( NameArg, out string name ) )
			{
                NameFilter nameFilter = new NameFilter
                {
                    filter = name.ToLower()
                };
                Console.WriteLine( "Filtering by device name \"{0}\".", nameFilter.filter );
                devices = devices.Where( nameFilter.Matches );
			}

			if ( args.GetValueForArgument( DeviceIdArg, out string deviceId ) )
			{
                DeviceIdFilter deviceIdFilter = new DeviceIdFilter
				{
					filter = deviceId.ToLower()
				};
                Console.WriteLine( "Filtering by partial device ID \"{0}\".", deviceIdFilter.filter );
				devices = devices.Where( deviceIdFilter.Matches );
			}

			// Without the all switch, non-Dante devices are dropped from whichever set was chosen
			// above, including the invalidated set.
			if ( !args.ArgumentIsPresent( AllArg ) )
			{
				devices = devices.Where( device => device.IsDanteEnabled );
			}

			bool verbose = args.ArgumentIsPresent( VerboseArg );

			// ToArray makes the whole filter chain run here, once, so the printer receives a plain
			// array.
			DevicesPrinter.PrintDevices( devices.ToArray(), verbose );
		}

        private sealed class NameFilter
        {
            public string filter;

            internal bool Matches(DanteFacade.Browsing.Device device)
            {
                return device.Name.ToLower().Contains(this.filter);
            }
        }

        private sealed class DeviceIdFilter
        {
            public string filter;

            internal bool Matches( DanteFacade.Browsing.Device device )
            {
                // A device whose SafelyGetDeviceId gives null never matches, so when the device ID
                // switch is used such devices are left out of the listing.
                DanteFacade.DeviceId id = device.SafelyGetDeviceId();
                return id != null && id.ToString().ToLower().Contains(this.filter);
            }
		}
	}
}
