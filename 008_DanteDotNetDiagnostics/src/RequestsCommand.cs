/*
 * Registers a REQuests command that prints each open routing device followed by its diagnostic
 * string of outstanding API requests. An optional partial-name filter narrows the list.
 * FindDevices collects and filters the devices, and Execute formats and prints them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace DanteDotNet.Diagnostics
{
    /// <summary>
    /// Implements a diagnostic command to print the API requests.
    /// </summary>
    internal sealed class RequestsCommand : PRIRORA.DanteDotNet.Diagnostics.Routing.Command
    {
        /// <summary>
        /// This argument is optional. When it is omitted, every open routing device is listed.
        /// </summary>
        private static readonly Argument NameFilterArg
            = new OptionalArgument("name", "Partial name filter.");

        public RequestsCommand()
            : base() { }

        public override Cmd Cmd
            => new Cmd("REQuests", "Print outstanding routing API requests.",
                       Execute, NameFilterArg);

        private void Execute(UserArgumentValues args)
        {
            RoutingDevice[] devices = FindDevices(args);
            // This message covers two cases: no devices are open, or the filter matched none.
            if (devices.Length == 0)
            {
                Console.WriteLine("No devices.");
                return;
            }

            // Each device becomes a StringBuilder holding two lines. Console.WriteLine(object)
            // prints it through ToString.
            foreach (StringBuilder text in devices.Select(r => new StringBuilder()
                                                         .AppendLine(r.ToString())
                                                         .AppendLine(r.GetRequestsDiagnosticString())))
            {
                Console.WriteLine(text);
            }
        }

        private static RoutingDevice[] FindDevices(UserArgumentValues args)
        {
            string filter;
            IEnumerable<RoutingDevice> devices = RoutingDevice.GetAllOpenRoutingDevices().AsEnumerable();
            if (args.GetValueForArgument(NameFilterArg.Name, out filter))
            {
                // The match is a case-sensitive substring test on either Name or ActualName. For
                // example, "Amp" matches "StageAmp1" but not "stageamp1".
                devices = devices.Where(r => r.Names.Name.Contains(filter) || r.Names.ActualName.Contains(filter));
            }

            // The result is materialized into an array so that Execute can test Length and loop
            // over the devices.
            return devices.ToArray();
        }
    }
}
