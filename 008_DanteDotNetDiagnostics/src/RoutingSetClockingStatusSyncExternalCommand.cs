/*
 * Implements SetClockingStatusSyncExternal, which finds an open device, reads a boolean
 * sync-external value, traces the attempt, and asks the device's clocking status handler to apply
 * the value. The handler's returned result is printed as Error or Success, followed by its
 * description.
 */
using System.Diagnostics;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics.Routing;
using PRIRORA.DanteDotNet.Routing;
using DanteFacade.Routing;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using static System.Console;

namespace DanteDotNet.Diagnostics
{
    /// <summary>
    /// Describes the SetClockingStatusSyncExternal command.
    /// </summary>
    internal sealed class RoutingSetClockingStatusSyncExternalCommand : Command
    {
        /// <summary>
        /// Records each attempted sync-external change at Information level, with the device and
        /// the requested value.
        /// </summary>
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("SetClockingStatusSyncExternalCommand", SourceLevels.Information);

        /// <summary>
        /// This is the first argument in the Cmd definition, while the lookup itself goes through
        /// the inherited GetExistingDeviceFromArg.
        /// </summary>
        private static readonly Argument deviceNameArg = new MandatoryArgument(
            "device name",
            "Exact name of the device whose clocking status sync external is to be changed.");

        private static readonly Argument syncExternalArg = new MandatoryArgument(
            "syncExt",
            "Sync External boolean state that the device is to switch to.");

        /// <inheritdoc />
        public override Cmd Cmd => new Cmd(
                                       "SetClockingStatusSyncExternal",
                                       "Sets the clocking status sync external on a specified device.",
                                       Execute,
                                       deviceNameArg,
                                       syncExternalArg);

        private void Execute(UserArgumentValues args)
        {
            RoutingDevice? device = GetExistingDeviceFromArg(args);
            if (device is null)
            {
                return;
            }

            // The value is read after the device lookup. If it cannot be read as a boolean, the
            // command stops before tracing or making the request.
            if (!args.GetBoolValueForArgument(
                    syncExternalArg.Name,
                    out bool syncExternal))
            {
                return;
            }

            traceSource.TraceEvent(
                TraceEventType.Information,
                0,
                "Attempting to change the clocking status sync external of {0} to {1} via the command line.",
                device,
                syncExternal);

            // The handler decides whether the change is accepted, and this code only reports the
            // outcome it returns.
            ClockStatusChangeRequestResult result = device.ClockingStatusHandler.RequestClockingControlSetSyncExternal(syncExternal);

            // The label depends only on IsError, and the result's description follows the colon.
            WriteLine("{0}: {1}", result.IsError() ? "Error" : "Success", result.ToDescription());
        }
    }
}
