/*
 * Registers a SetClockingStatusPreferredMaster command that takes a device name and a boolean. It
 * looks up an existing device and parses the boolean, stopping early if either step fails. It then
 * logs the change and asks the device's clocking status handler to set its preferred master state.
 * The handler returns a result right away, and the command prints it as Error or Success with a
 * description.
 */
using System;
using System.Diagnostics;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace DanteDotNet.Diagnostics
{
    /// <summary>
    /// Implements a diagnostic command to set the clocking status preferred master of a device.
    /// </summary>
    internal sealed class SetClockingStatusPreferredMasterCommand : PRIRORA.DanteDotNet.Diagnostics.Routing.Command
    {
        private static readonly SeverityTraceSource traceSource
            = new SeverityTraceSource("SetClockingStatusPreferredMasterCommand", SourceLevels.Information);

        /// <summary>
        /// This command declares its own device-name argument with its own help text instead of
        /// using the common one.
        /// </summary>
        private static readonly Argument DeviceNameArg
            = new MandatoryArgument("device name", "Exact name of the device whose clocking status preferred master is to be changed.");

        private static readonly Argument PreferredMasterArg
            = new MandatoryArgument("preferredMaster", "Preferred Master boolean state that the device is to switch to.");

        public SetClockingStatusPreferredMasterCommand()
            : base() { }

        public override Cmd Cmd
            => new Cmd("SetClockingStatusPreferredMaster", "Sets the clocking status preferred master on a specified device.",
                       Execute, DeviceNameArg, PreferredMasterArg);

        private void Execute(UserArgumentValues args)
        {
            RoutingDevice device = GetExistingDeviceFromArg(args);
            if (device == null)
            {
                return;
            }

            bool preferredMaster;
            // If the value cannot be read as a boolean, the command stops without sending any
            // request.
            if (!args.GetBoolValueForArgument(PreferredMasterArg.Name, out preferredMaster))
            {
                return;
            }

            traceSource.TraceEvent(TraceEventType.Information, 0, "Attempting to change the clocking status preferred master of {0} to {1} via the command line.", device, preferredMaster);
            // The result comes back directly from the call, not through a callback, so it can be
            // printed right away.
            ClockStatusChangeRequestResult result = device.ClockingStatusHandler.RequestClockingControlSetPreferredMaster(preferredMaster);
            // IsError chooses the label and ToDescription supplies the text, so an error result
            // still prints its description.
            Console.WriteLine("{0}: {1}", result.IsError() ? "Error" : "Success", result.ToDescription());
        }
    }
}
