/*
 * Implements the Devices console command. The Cmd property builds a command definition with a name
 * filter, a device ID filter and three switches, and binds it to PrintDevices. PrintDevices starts
 * from either the valid or the invalidated device set. It stacks a lazy LINQ Where for each filter
 * that was supplied, and drops devices that are not Dante-enabled unless the all switch is
 * present. It then sorts by name with NaturalSortComparer and passes the resulting array to
 * DevicesPrinter. Because every filter is deferred, no device is examined until the final ToArray.
 */
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.DanteDotNet.Diagnostics.Browsing;
using System;
using System.Linq;
using PRIRORA.UtilsLib;
using DanteFacade;
using DanteFacade.Browsing;

namespace DanteDotNet.Diagnostics
{
    //
    // Class to handle the "Devices" command that lists discovered devices.
    //
    internal class BrowsingDevicesCommand : PRIRORA.DanteDotNet.Diagnostics.Browsing.Command
    {
        #region constants

        /// <summary>
        /// Argument keys shared by the Cmd definition and the lookups in PrintDevices. If one use
        /// is renamed without the others, the lookup misses and that filter silently does not
        /// apply.
        /// </summary>
        private const string NameArg = "name";
        private const string DeviceIdArg  = "deviceId";
        private const string AllArg    = "all";
        private const string VerboseArg  = "verbose";
        private const string InvalidatedArg = "invalidated";

        #endregion

        /// <summary>
        /// A new Cmd is built on every read; DanteBrowsingCommands reads it once, when it registers
        /// the command.
        /// </summary>
        public override Cmd Cmd
        {
            get
            {
                return new Cmd(
                    "Devices",
                    "Print information about devices discovered on the Dante network",
                    PrintDevices,
                    new OptionalArgument(
                        NameArg,
                        "Partial or whole device name to filter by (case insensitive)."),
                    new SwitchValueArgument(
                        'd',
                        DeviceIdArg,
                        "Partial or whole device ID to filter by (case insensitive on hex characters)."),
                    new SwitchArgument(
                        'a',
                        AllArg,
                        "All devices (not just Dante-enabled)."),
                    new SwitchArgument(
                        'v',
                        VerboseArg,
                        "Display verbose information about devices."),
                    new SwitchArgument(
                        'i',
                        InvalidatedArg,
                        "Invalidated devices, i.e. once valid but since reported missing by the browser."));
            }
        }
        //
        // This will print out the properties of all devices discovered that meet
        // the filtering requirements.
        //
        private void PrintDevices(UserArgumentValues arguments)
        {
            // Starts as one of the two device sources and is then wrapped by each filter in turn,
            // so all the filters given must match (they combine as AND).
            System.Collections.Generic.IEnumerable<Device> devicesEnumerable;

            // Filter the selection of devices to be displayed.
            if(arguments.ArgumentIsPresent(InvalidatedArg))
            {
                Console.WriteLine(
                    "Filtering by invalidation status.");
                devicesEnumerable = Device.GetAllInvalidatedDevices();
            }
            else
            {
                devicesEnumerable = Device.GetAllValidDevices();
            }

            // The filter text is lower-cased once here, and each device name is lower-cased inside
            // the predicate, giving a case-insensitive substring match. For example, the filter
            // "Amp" becomes "amp", which matches a device named "StageAMP2" through "stageamp2".
            if (arguments.GetValueForArgument(NameArg, out var filterString))
            {
                filterString = filterString.ToLower();
                Console.WriteLine(
                    "Filtering by device name \"{0}\".",
                    filterString);
                devicesEnumerable = devicesEnumerable.Where(device => device.Name
                                                                            .ToLower()
                                                                            .Contains(filterString));
            }

            if (arguments.GetValueForArgument(DeviceIdArg, out var deviceIdFilter))
            {
                deviceIdFilter = deviceIdFilter.ToLower();
                Console.WriteLine(
                    "Filtering by partial device ID \"{0}\".",
                    deviceIdFilter);

                // Compare device ID specially to avoid any issues with upper or lower case.
                devicesEnumerable = devicesEnumerable.Where(device =>
                                                            {
                                                                // A null device ID excludes the device from the
                                                                // results rather than matching it.
                                                                var deviceId = device.SafelyGetDeviceId();

                                                                return deviceId != null && deviceId.ToString()
                                                                                                   .ToLower()
                                                                                                   .Contains(deviceIdFilter);
                                                            });
            }

            //
            // Unless everything is requested, we only care about Dante-enabled devices.
            //
            if (!arguments.ArgumentIsPresent(AllArg))
            {
                // Applied after the name and ID filters; since all of them are Where clauses,
                // their order does not change which devices remain.
                devicesEnumerable = devicesEnumerable.Where(device => device.IsDanteEnabled);
            }

            var verboseRequested = arguments.ArgumentIsPresent(VerboseArg);

            // ToArray runs the deferred query exactly once, so the count and the table printed by
            // DevicesPrinter come from the same snapshot.
            DevicesPrinter.PrintDevices(devicesEnumerable.OrderBy(device => device.Name, 
                                                                  NaturalSortComparer.Ascending)
                                                         .ToArray(),
                                        verboseRequested);
        }
    }
}
