/*
 * Registers an OPENRemote command that takes a device name and prints a warning if the browser
 * does not list that name. It then gets an existing routing connection or opens a new one and
 * prints the connection's state. A failure to obtain a device is reported on the console.
 */
using System;
using System.Linq;
using PRIRORA.CmdInterp;
using DanteFacade.Browsing;
using PRIRORA.DanteDotNet.Diagnostics;
using PRIRORA.DanteDotNet.Routing;

namespace DanteDotNet.Diagnostics
{
    /// <summary>
    /// Implements a diagnostic command to open a connection to a remote device.
    /// </summary>
    internal sealed class OpenRemoteCommand : PRIRORA.DanteDotNet.Diagnostics.Routing.Command
    {
        public OpenRemoteCommand()
            : base() { }

        public override Cmd Cmd
            => new Cmd("OPENRemote", "Open a connection to a remote device",
                       Execute, CommonDiagnostics.MandatoryDeviceNameArg);

        private void Execute(UserArgumentValues args)
        {
            args.GetValueForArgument("device name", out string deviceName);
            // This is only a warning. The connection attempt goes ahead even for names the browser
            // does not list.
            WarnIfUnknownToBrowser(deviceName);

            RoutingDevice device = GetOrOpenConnectionToDevice(deviceName);
            if (device == null)
            {
                Console.WriteLine("Failed to open connection to \"{0}\".", deviceName);
                return;
            }

            // This prints the state at the moment this line runs, not a final state after the
            // connection settles.
            Console.WriteLine("Connection to \"{0}\" is now in state: {1}.", deviceName, device.State);
        }

        private void WarnIfUnknownToBrowser(string deviceName)
        {
            // The match uses string.Equals, so it is exact and case-sensitive.
            if (!Device.GetAllValidDevices().Any(d => d.Name.Equals(deviceName)))
            {
                Console.WriteLine("Warning: device \"{0}\" is unknown to the browser.", deviceName);
            }
        }
    }
}
