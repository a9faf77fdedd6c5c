/*
 * Implements RENAME, which finds an open device from the name argument, reads and checks the new
 * name, logs the change to a trace source, and then asks the device to rename itself. The console
 * line only confirms that the rename was requested, not that it completed.
 */
using System;
using System.Diagnostics;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics;
using PRIRORA.DanteDotNet.Diagnostics.Routing;
using PRIRORA.DanteDotNet.Routing;
using DanteFacade;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace DanteDotNet.Diagnostics
{
    /// <summary>
    /// Renames a device using the provided name.
    /// </summary>
    internal sealed class RoutingRenameCommand : Command
    {
        /// <summary>
        /// An Information-level trace source that records each command-line rename with its old and
        /// new names.
        /// </summary>
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("RenameDeviceCommand", SourceLevels.Information);

        private const string nameHandle = "newName";

        /// <inheritdoc />
        public override Cmd Cmd => new Cmd(
                                       "RENAME",
                                       "Renames a device.",
                                       Execute,
                                       CommonDiagnostics.MandatoryDeviceNameArg,
                                       new MandatoryArgument(nameHandle, "New name to apply to the device."));

        private void Execute(UserArgumentValues args)
        {
            RoutingDevice? device = GetExistingDeviceFromArg(args);
            if (device is null)
            {
                return;
            }

            // The new name is read after the device lookup, so an unknown device stops the command
            // before the new name is examined.
            if (!(args.GetValueForArgument(nameHandle, out string newName)))
            {
                return;
            }

            // This rejects null, empty and all-space names such as "   " before anything is logged
            // or sent.
            if (string.IsNullOrWhiteSpace(newName))
            {
                Console.WriteLine("Error: invalid name.");
                return;
            }

            // The old name is captured before the request, so the trace and the console line both
            // show the name the device had when the command ran.
            string oldName = device.Names.Name;

            traceSource.TraceEvent(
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
