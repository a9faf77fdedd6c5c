/*
 * Opens, or reuses, a connection to a named remote device. The name is first checked against the
 * browser's valid devices, which can only produce a warning. It is then handed to the inherited
 * GetOrOpenConnectionToDevice. The output is the device's state, or a failure line when no device
 * comes back.
 */
using System;
using System.Linq;
using DanteFacade.Browsing;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.DanteDotNet.Diagnostics;
using PRIRORA.DanteDotNet.Diagnostics.Routing;
using PRIRORA.DanteDotNet.Routing;

namespace DanteDotNet.Diagnostics
{
    internal sealed class OpenRemoteCommand : Command
    {
        public OpenRemoteCommand() {}

        public override Cmd Cmd
        {
            get
            {
                return new Cmd(
                    "OPENRemote",
                    "Open a connection to a remote device",
                    OpenRemoteConnection,
                    CommonDiagnostics.MandatoryDeviceNameArg);
            }
        }

        private void OpenRemoteConnection(UserArgumentValues args)
        {
            string deviceName;
            args.GetValueForArgument("device name", out deviceName);

            // The warning does not stop the attempt, so a device the browser has not seen is still
            // passed on to be opened.
            WarnIfUnknownToBrowser(deviceName);

            var device = GetOrOpenConnectionToDevice(deviceName);
            if (device == null)
            {
                Console.WriteLine("Failed to open connection to \"{0}\".", deviceName);
                return;
            }

            Console.WriteLine("Connection to \"{0}\" is now in state: {1}.", deviceName, device.State);
        }

        private void WarnIfUnknownToBrowser(string deviceName)
        {
            // string.Equals is ordinal and case-sensitive, so "Dev1" checked against a browsed
            // "dev1" still prints the warning.
            if (!BrowserProvider.Instance.Browser.AllValidDevices
                .Any(
                    browsedDevice => browsedDevice.Name.Equals(deviceName)))
            {
                Console.WriteLine("Warning: device \"{0}\" is unknown to the browser.", deviceName);
            }
        }
    }
}
