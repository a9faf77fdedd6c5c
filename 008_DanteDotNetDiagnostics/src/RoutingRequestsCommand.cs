/*
 * Implements REQuests, which lists the open routing devices, optionally narrowed by a partial
 * name, and prints each device followed by its outstanding-request diagnostics.
 */
using System;
using System.Linq;
using System.Text;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics.Routing;
using PRIRORA.DanteDotNet.Routing;
using DanteFacade.Routing;

namespace DanteDotNet.Diagnostics
{
    /// <summary>
    /// Describes the REQuests command.
    /// </summary>
    internal sealed class RoutingRequestsCommand : Command
    {
        private static readonly Argument nameFilterArg = new OptionalArgument("name", "Partial name filter.");

        /// <inheritdoc />
        public override Cmd Cmd => new Cmd(
                                       "REQuests",
                                       "Print outstanding routing API requests.",
                                       Execute,
                                       nameFilterArg);

        private void Execute(UserArgumentValues args)
        {
            RoutingDevice[] devices = GetFilteredDevices(args);
            if (devices.Length == 0)
            {
                Console.WriteLine("No devices.");
                return;
            }

            // Each block is the device line followed by the request text, each ended by
            // AppendLine. WriteLine then adds one more newline, which leaves a blank line between
            // devices.
            foreach (StringBuilder item in devices.Select(device =>
                                                          new StringBuilder().AppendLine(device.ToString()).AppendLine(device.GetRequestsDiagnosticString())))
            {
                Console.WriteLine(item);
            }
        }

        private static RoutingDevice[] GetFilteredDevices(UserArgumentValues args)
        {
            // AsEnumerable types the variable as a sequence, so the Where result below can be
            // assigned back to it.
            var devices = RoutingDevice.GetAllOpenRoutingDevices().AsEnumerable();

            if (args.GetValueForArgument(nameFilterArg.Name, out string nameFilter))
            {
                // Contains is case-sensitive and ordinal, so the filter "Mic" matches the Name
                // "Mic-2" or the ActualName "StageMic" but not "mic-2".
                devices = devices.Where(device => device.Names.Name.Contains(nameFilter) || device.Names.ActualName.Contains(nameFilter));
            }

            // ToArray runs the filter once, so the Length check and the loop in Execute work on
            // the same snapshot.
            return devices.ToArray();
        }
    }
}
