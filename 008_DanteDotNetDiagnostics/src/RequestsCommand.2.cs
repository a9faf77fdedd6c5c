/*
 * Prints outstanding routing API requests for each device, optionally narrowed by a partial name.
 * GetFilteredDevices builds the list from all routing devices. Each device then gets a report made
 * of its own description followed by its requests diagnostic string.
 */
using System;
using System.Linq;
using System.Text;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics.Routing;
using PRIRORA.DanteDotNet.Routing;

namespace DanteDotNet.Diagnostics
{
    internal sealed class RequestsCommand : Command
    {
        public RequestsCommand() {}

        private static readonly Argument nameFilterArg =
            new OptionalArgument("name", "Partial name filter.");

        public override Cmd Cmd
        {
            get
            {
                return new Cmd(
                    "REQuests",
                    "Print outstanding routing API requests.",
                    PrintRequests,
                    nameFilterArg);
            }
        }

        private void PrintRequests(UserArgumentValues args)
        {
            var devices = GetFilteredDevices(args);

            // Also reached when a filter is given but matches no device.
            if (devices.Length == 0)
            {
                Console.WriteLine("No devices.");
                return;
            }

            foreach (var report in devices
                .Select(device => new StringBuilder()
                    .AppendLine(device.ToString())
                    .AppendLine(device.GetRequestsDiagnosticString())))
            {
                // Each StringBuilder already ends with a newline and WriteLine adds another, which
                // leaves a blank line between device reports.
                Console.WriteLine(report);
            }
        }

        private static RoutingDevice[] GetFilteredDevices(UserArgumentValues args)
        {
            string nameFilter;

            // With no filter argument, every device is kept.
            var devices = RoutingDevice.All.AsEnumerable();
            if (args.GetValueForArgument(nameFilterArg.Name, out nameFilter))
            {
                // Contains is an ordinal, case-sensitive substring test on either name. For
                // example, "Amp" matches "StageAmp" but not "stageamp".
                devices = devices.Where(device =>
                    device.Names.Name.Contains(nameFilter) ||
                    device.Names.ActualName.Contains(nameFilter));
            }

            // Materialised into an array so the caller can check Length and then enumerate the
            // same set.
            return devices.ToArray();
        }
    }
}
