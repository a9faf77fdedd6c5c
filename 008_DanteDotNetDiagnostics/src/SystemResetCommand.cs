/*
 * Sends a system reset instruction with a chosen mode to an existing device. The mode argument's
 * help text lists the SystemResetMode names, and the typed value is read into that enum. The send
 * is traced at Warning level, and nothing is printed to the console after the request.
 */
using System.Diagnostics;
using DanteFacade.ConMon;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics.Routing;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace DanteDotNet.Diagnostics
{
    internal sealed class SystemResetCommand : Command
    {
        public SystemResetCommand() {}

        private static readonly SeverityTraceSource trace =
            new SeverityTraceSource("DeviceSystemResetCommand", SourceLevels.Information);

        private static readonly Argument deviceNameArg =
            new MandatoryArgument("device name", "Exact name of the device to which a system reset instruction is to be sent.");

        /// <summary>
        /// The enum names are read once, when the static field is initialised, so the help text
        /// lists the enum's current members.
        /// </summary>
        private static readonly Argument modeArg =
            new MandatoryArgument("mode", "System reset mode to undertake; options are: {0}.",
                typeof(SystemResetMode).GetEnumNames().AsString());

        public override Cmd Cmd
        {
            get
            {
                return new Cmd(
                    "SYSTEMRESET",
                    "Sends a system reset command to a device.",
                    SendSystemReset,
                    deviceNameArg,
                    modeArg);
            }
        }

        private void SendSystemReset(UserArgumentValues args)
        {
            var device = GetExistingDeviceFromArg(args);
            if (device == null)
            {
                return;
            }

            SystemResetMode mode;
            // If no mode value can be read, the command stops before anything is sent.
            if (!args.GetEnumValueForArgument(modeArg.Name, out mode))
            {
                return;
            }

            // Traced at Warning rather than Information, as the other commands do. The entry is
            // written before the request is made.
            trace.TraceEvent(
                TraceEventType.Warning,
                0,
                "Sending system reset command to {0} with mode {1}.",
                device,
                mode);

            device.RequestSystemReset(mode, "CmdCallback");
        }
    }
}
