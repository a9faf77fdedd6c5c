/*
 * Registers a PING command that looks up an existing device and sends it a ping request. The
 * request's callback prints either a reply line or a failure line that includes the result string.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics;
using PRIRORA.DanteDotNet.Routing;

namespace DanteDotNet.Diagnostics
{
    /// <summary>
    /// Implements a command to PING a Dante device.
    /// </summary>
    internal sealed class PingCommand : PRIRORA.DanteDotNet.Diagnostics.Routing.Command
    {
        public PingCommand()
            : base() { }

        public override Cmd Cmd
            => new Cmd("PING", "Ping a Dante routing device",
                       Ping, CommonDiagnostics.MandatoryDeviceNameArg);

        private void Ping(UserArgumentValues args)
        {
            RoutingDevice device = GetExistingDeviceFromArg(args);
            if (device == null)
            {
                return;
            }

            // The callback captures the device and prints only when the request completes, which
            // can be after Ping has returned.
            var request = new DanteFacade.Routing.PingRequest
            {
                Callback = r =>
                {
                    // The return after the success line keeps the failure line from also printing.
                    if (r.WasSuccessful)
                    {
                        Console.WriteLine("Ping reply from " + device.Names.ProvisionalName);
                        return;
                    }

                    Console.WriteLine("Ping to " + device.Names.ProvisionalName + " failed with " + r.ResultString);
                }
            };
            device.RequestPing(request);
        }
    }
}
