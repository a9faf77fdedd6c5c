/*
 * Implements OPENRemote, which takes a device name, warns if the browser does not list that name,
 * and then gets an existing connection or opens a new one. It prints either a failure line or the
 * connection's current state.
 */
using System;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics;
using PRIRORA.DanteDotNet.Diagnostics.Routing;
using PRIRORA.DanteDotNet.Routing;
using DanteFacade.Browsing;
using PRIRORA.UtilsLib;

namespace DanteDotNet.Diagnostics
{
    /// <summary>
    /// Describes the openRemoteDevice command.
    /// </summary>
    internal sealed class RoutingOpenRemoteCommand : Command
    {
        /// <inheritdoc />
        public override Cmd Cmd => new Cmd("OPENRemote", "Open a connection to a remote device", Execute, CommonDiagnostics.MandatoryDeviceNameArg);

        private void Execute(UserArgumentValues args)
        {
            args.GetValueForArgument("device name", out string deviceName);
            // This is only a warning, and the connection attempt below still goes ahead for a name
            // the browser does not know.
            WarnIfUnknownToBrowser(deviceName);

            RoutingDevice? device = GetOrOpenConnectionToDevice(deviceName);

            if (device is null)
            {
                Console.WriteLine("Failed to open connection to \"{0}\".", deviceName);
                return;
            }

            Console.WriteLine("Connection to \"{0}\" is now in state: {1}.", deviceName, device.State);
        }

        private void WarnIfUnknownToBrowser(string deviceName)
        {
            // Equals is an exact, case-sensitive ordinal match, so "Amp1" and "amp1" differ and a
            // case mismatch triggers the warning.
            if (!Device.GetAllValidDevices().Any(browsedDevice => browsedDevice.Name.Equals(deviceName)))
            {
                Console.WriteLine("Warning: device \"{0}\" is unknown to the browser.", deviceName);
            }
        }
    }
}
