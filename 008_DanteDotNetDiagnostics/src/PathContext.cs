/*
 * Provides the CONFIGSWITCHVLAN command, which looks up an existing routing device by exact name,
 * parses the requested SwitchVlanId and asks that device's switch VLAN handler to apply it. Every
 * attempt that gets past both checks is traced before the request is made.
 */
using System;
using System.Diagnostics;
using DanteFacade.ConMon;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics.Routing;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace DanteDotNet.Diagnostics
{
    internal sealed class PathContext : Command
    {
        public PathContext()
        {
        }

        public override Cmd Cmd => new Cmd(@"CONFIGSWITCHVLAN", @"Configure switch VLAN at a given device.",
            ConfigureSwitchVlan,
            DeviceNameArgument, IdArgument);

        private static readonly SeverityTraceSource SwitchVlanTrace = new SeverityTraceSource(@"ConfigureDeviceSwitchVlanCommand", SourceLevels.Information);

        private static readonly Argument DeviceNameArgument = new MandatoryArgument(@"device name", @"Exact name of the device whose switch VLAN config is to be changed.");
        /// <summary>
        /// The help text lists every SwitchVlanId name joined by commas, so it always matches the
        /// enum's members.
        /// </summary>
        private static readonly Argument IdArgument = new MandatoryArgument(@"id", @"Switch VLAN config to switch to; options are: {0}.", Enum.GetNames(typeof(SwitchVlanId)).AsString(false, false, @","));

        private void ConfigureSwitchVlan(UserArgumentValues args)
        {
            // A missing device or an id that does not parse as SwitchVlanId ends the command
            // without any request.
            RoutingDevice device = GetExistingDeviceFromArg(args);

            if (device == null)
                return;

            if (!args.GetEnumValueForArgument(IdArgument.Name, out SwitchVlanId vlanId))
                return;

            // Tracing comes before the request, so the attempt is logged even if the request call
            // throws.
            SwitchVlanTrace.TraceEvent(TraceEventType.Information, 0, @"Attempting to change the switch VLAN config of {0} to {1} via the command line.", device, vlanId);
            device.SwitchVlanConfigHandler.RequestSetSwitchVlanConfig(vlanId);
        }
    }
}
