/*
 * Implements SYSTEMRESET, which finds an open device, reads a reset mode by SystemResetMode name,
 * logs the action as a warning, and sends the reset request to the device. This code prints
 * nothing to the console after the request is sent.
 */
using System;
using System.Diagnostics;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics.Routing;
using PRIRORA.DanteDotNet.Routing;
using DanteFacade.ConMon;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace DanteDotNet.Diagnostics
{
    /// <summary>
    /// Describes the SYSTEMRESET command.
    /// </summary>
    internal sealed class RoutingSystemResetCommand : Command
    {
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("DeviceSystemResetCommand", SourceLevels.Information);

        private static readonly Argument deviceNameArg = new MandatoryArgument("device name", "Exact name of the device to which a system reset instruction is to be sent.");

        /// <summary>
        /// The {0} in the help text is given the SystemResetMode names joined with ", ", so the
        /// listed options follow the enum.
        /// </summary>
        private static readonly Argument modeArg =
            new MandatoryArgument(
                "mode",
                "System reset mode to undertake; options are: {0}.",
                Enum.GetNames(typeof(SystemResetMode)).AsString(false, false, ", "));

        /// <inheritdoc />
        public override Cmd Cmd => new Cmd(
                                       "SYSTEMRESET",
                                       "Sends a system reset command to a device.",
                                       Execute,
                                       deviceNameArg,
                                       modeArg);

        private void Execute(UserArgumentValues args)
        {
            RoutingDevice? routingDevice = GetExistingDeviceFromArg(args);
            if (routingDevice is null)
            {
                return;
            }

            // The mode is read after the device lookup. If it cannot be read as a SystemResetMode,
            // the command stops before the warning trace and before the reset.
            if (!args.GetEnumValueForArgument(modeArg.Name, out SystemResetMode systemResetMode))
            {
                return;
            }

            // This is traced at Warning level before sending, so the log already holds the entry
            // if the request call itself throws.
            traceSource.TraceEvent(
                TraceEventType.Warning,
                0,
                "Sending system reset command to {0} with mode {1}.",
                routingDevice,
                systemResetMode);

            routingDevice.RequestSystemReset(systemResetMode, "CmdCallback");
        }
    }
}
