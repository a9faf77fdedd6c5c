/*
 * An abstract base for console commands that act on a routing device named by the user. Subclasses
 * expose a Cmd and use the helpers here to find devices. GetExistingDevice searches the open
 * routing devices by provisional name, ignoring case. GetOrOpenConnectionToDevice falls back to
 * opening a remote device, polling for up to about three seconds for it to become active, then
 * waiting a fixed extra second.
 */
using System;
using System.Linq.Expressions;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Routing;
using DanteFacade.Routing;

namespace PRIRORA.DanteDotNet.Diagnostics.Routing
{
    public abstract class Command
    {
        public abstract Cmd Cmd { get; }

        protected RoutingDevice GetExistingDeviceFromArg(UserArgumentValues args)
        {
            UtilsLib.PriroraAssert.Assert(args != null, "args != null");
            string deviceName;
            // The boolean result is ignored. A null or empty name then makes GetExistingDevice
            // return null without printing anything.
            args.GetValueForArgument(CommonDiagnostics.DeviceNameArgName, out deviceName);
            return GetExistingDevice(deviceName);
        }

        protected RoutingDevice GetExistingDevice(string deviceName)
        {
            if (string.IsNullOrEmpty(deviceName))
            {
                return null;
            }

            // The first match wins, and the comparison ignores case, so "Mixer" matches "mixer".
            var device = System.Linq.Enumerable.FirstOrDefault(RoutingDevice.GetAllOpenRoutingDevices(), candidate => candidate.Names.ProvisionalName.Equals(deviceName, System.StringComparison.OrdinalIgnoreCase));
            if (device == null)
            {
                System.Console.WriteLine(@"No existing connection to any device with name ""{0}"".", deviceName);
            }

            return device;
        }

        private RoutingDevice OpenNewConnectionToDevice(string deviceName)
        {
            if (string.IsNullOrEmpty(deviceName))
            {
                return null;
            }

            var device = DanteAPI.Devices.OpenRemoteDevice(deviceName);
            if (device == null)
            {
                System.Console.WriteLine("Dante routing system failed to open new connection to \"{0}\".", deviceName);
                return null;
            }

            var startTicks = System.Environment.TickCount;
            // This busy-waits, yielding the thread between checks of the device state.
            while (device.State != DeviceState.Active)
            {
                // TickCount is in milliseconds. For example, starting at 1000 and reading 4001
                // gives 3001, which exceeds 3000 and times out.
                if (System.Environment.TickCount - startTicks > 3000)
                {
                    System.Console.WriteLine("Timed-out waiting for \"{0}\" to resolve and become active.", deviceName);
                    return null;
                }

                System.Threading.Thread.Yield();
            }

            // Even after the device reports Active, the code waits a further second before
            // returning it.
            WaitForDeviceToSettle();

            System.Console.WriteLine("Opened new connection to \"{0}\".", deviceName);

            return device;
        }

        private static void WaitForDeviceToSettle()
        {
            var startTicks = System.Environment.TickCount;
            // Spins for about 1000 ms whatever the device does, yielding on each pass.
            while (System.Environment.TickCount - startTicks < 1000)
            {
                System.Threading.Thread.Yield();
            }
        }

        protected RoutingDevice GetOrOpenConnectionToDevice(string deviceName)
        {
            var extantDevice = GetExistingDevice(deviceName);
            // A new connection is opened only when no open device matches. An empty name returns
            // null from both paths silently.
            return extantDevice ?? OpenNewConnectionToDevice(deviceName);
        }
    }
}
