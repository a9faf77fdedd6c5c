/*
 * Registers a RENAME command that takes a device name and a new name. It rejects a blank new name,
 * logs the change, asks the device to rename itself and confirms that the request was sent. It
 * does not report whether the rename succeeded.
 */
using System;
using System.Diagnostics;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.Severity;

namespace DanteDotNet.Diagnostics
{
    /// <summary>
    /// Implements a diagnostic command to rename a device.
    /// </summary>
    internal sealed class RenameDeviceCommand : PRIRORA.DanteDotNet.Diagnostics.Routing.Command
    {
        /// <summary>
        /// The same constant both declares the argument and reads it back, so the two names cannot
        /// drift apart.
        /// </summary>
        private const string NewNameArgName = "newName";

        private static readonly SeverityTraceSource traceSource
            = new SeverityTraceSource("RenameDeviceCommand", SourceLevels.Information);

        public RenameDeviceCommand()
            : base() { }

        public override Cmd Cmd
            => new Cmd("RENAME", "Renames a device.", Execute, CommonDiagnostics.MandatoryDeviceNameArg,
                       new MandatoryArgument(NewNameArgName, "New name to apply to the device."));

        private void Execute(UserArgumentValues args)
        {
            RoutingDevice device = GetExistingDeviceFromArg(args);
            if (device == null)
            {
                return;
            }

            string newName;
            if (!args.GetValueForArgument(NewNameArgName, out newName))
            {
                return;
            }

            // Null, empty and whitespace-only values such as "   " are rejected before any request
            // is made.
            if (string.IsNullOrWhiteSpace(newName))
            {
                Console.WriteLine("Error: invalid name.");
                return;
            }

            // The old name is read before RequestRename so that the log and the console both show
            // the name as it was before the change.
            string oldName = device.Names.Name;
            traceSource.TraceEvent(TraceEventType.Information, 0, "Changing name of Dante device \"{0}\" to \"{1}\" via the command line.", oldName, newName);
            device.RequestRename(newName);
            // This confirms only that the request was made; the code does not wait for the
            // outcome.
            Console.WriteLine("Requested rename of \"{0}\" to \"{1}\".", oldName, newName);
        }
    }
}
