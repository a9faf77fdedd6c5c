/*
 * Requests a new name for an existing device. It looks up the device, then reads and checks the
 * new name. It logs the change to the trace source, issues the rename request and reports that the
 * rename was requested. The console line does not confirm that the rename took effect.
 */
using System;
using System.Diagnostics;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics;
using PRIRORA.DanteDotNet.Diagnostics.Routing;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.Severity;

namespace DanteDotNet.Diagnostics
{
    internal sealed class RenameDeviceCommand : Command
    {
        public RenameDeviceCommand() {}

        private static readonly SeverityTraceSource trace =
            new SeverityTraceSource("RenameDeviceCommand", SourceLevels.Information);

        private const string NewNameArgName = "newName";

        public override Cmd Cmd
        {
            get
            {
                return new Cmd(
                    "RENAME",
                    "Renames a device.",
                    RenameDevice,
                    CommonDiagnostics.MandatoryDeviceNameArg,
                    new MandatoryArgument(NewNameArgName, "New name to apply to the device."));
            }
        }

        private void RenameDevice(UserArgumentValues args)
        {
            var device = GetExistingDeviceFromArg(args);
            if (device == null)
            {
                return;
            }

            string newName;
            // A false return ends the command without any message from this method.
            if (!args.GetValueForArgument(NewNameArgName, out newName))
            {
                return;
            }

            // Null, empty or whitespace-only names such as "   " are rejected before any request
            // is sent.
            if (string.IsNullOrWhiteSpace(newName))
            {
                Console.WriteLine("Error: invalid name.");
                return;
            }

            // Read before the request, so the trace entry and console line both show the name the
            // device had.
            var oldName = device.Names.Name;

            trace.TraceEvent(
                TraceEventType.Information,
                0,
                "Changing name of Dante device \"{0}\" to \"{1}\" via the command line.",
                oldName,
                newName);

            device.RequestRename(newName);
            Console.WriteLine("Requested rename of \"{0}\" to \"{1}\".", oldName, newName);
        }
    }
}
