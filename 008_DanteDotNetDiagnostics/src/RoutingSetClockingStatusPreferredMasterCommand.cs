/*
 * Implements SetClockingStatusPreferredMaster, which finds an open device from the name argument,
 * reads a boolean preferred-master value, traces the attempt, and passes the value to the device's
 * clocking status handler. The result that the handler returns is printed as Error or Success,
 * followed by its description.
 */
using System.Diagnostics;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics.Routing;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using static System.Console;

namespace DanteDotNet.Diagnostics
{
    /// <summary>
    /// Describes the SetClockingStatusPreferredMaster command.
    /// </summary>
    internal sealed class RoutingSetClockingStatusPreferredMasterCommand : Command
    {
        /// <summary>
        /// Records each attempted change at Information level, together with the device and the
        /// requested value.
        /// </summary>
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("SetClockingStatusPreferredMasterCommand", SourceLevels.Information);

        /// <summary>
        /// This is the first argument in the Cmd definition. The device itself is looked up through
        /// the inherited GetExistingDeviceFromArg, not through this field.
        /// </summary>
        private static readonly Argument deviceNameArg = new MandatoryArgument(
            "device name",
            "Exact name of the device whose clocking status preferred master is to be changed.");

        private static readonly Argument preferredMasterArg = new MandatoryArgument(
            "preferredMaster",
            "Preferred Master boolean state that the device is to switch to.");

        /// <inheritdoc />
        public override Cmd Cmd => new Cmd(
                                       "SetClockingStatusPreferredMaster",
                                       "Sets the clocking status preferred master on a specified device.",
                                       Execute,
                                       deviceNameArg,
                                       preferredMasterArg);

        private void Execute(UserArgumentValues args)
        {
            RoutingDevice? device = GetExistingDeviceFromArg(args);
            if (device is null)
            {
                return;
            }

            // The value is read only after the device is found. If it cannot be read as a boolean,
            // the command stops here, before anything is traced or sent.
            if (!args.GetBoolValueForArgument(
                    preferredMasterArg.Name,
                    out bool preferredMaster))
            {
                return;
            }

            traceSource.TraceEvent(
                TraceEventType.Information,
                0,
                "Attempting to change the clocking status preferred master of {0} to {1} via the command line.",
                device,
                preferredMaster);

            ClockStatusChangeRequestResult result = device.ClockingStatusHandler.RequestClockingControlSetPreferredMaster(preferredMaster);

            // The label depends only on IsError, and the text after the colon is the result's own
            // description.
            WriteLine("{0}: {1}", result.IsError() ? "Error" : "Success", result.ToDescription());
        }
    }
}
