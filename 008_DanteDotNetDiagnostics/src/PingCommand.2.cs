/*
 * Pings an already known routing device named by the argument. The reply is printed through the
 * request's callback rather than by this method.
 */
using System;
using DanteFacade;
using DanteFacade.Routing;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics;
using PRIRORA.DanteDotNet.Diagnostics.Routing;

namespace DanteDotNet.Diagnostics
{
    internal sealed class PingCommand : Command
    {
        public PingCommand() {}

        public override Cmd Cmd
        {
            get
            {
                return new Cmd(
                    "PING",
                    "Ping a Dante routing device",
                    PingDevice,
                    CommonDiagnostics.MandatoryDeviceNameArg);
            }
        }

        private void PingDevice(UserArgumentValues args)
        {
            // A null device means the lookup failed, so no ping is sent.
            var device = GetExistingDeviceFromArg(args);
            if (device == null)
            {
                return;
            }

            // The callback captures the device, so the reply line carries its actual name
            // alongside the reply's error string.
            var request =
                new PingRequest
                {
                    Callback = reply => Console.WriteLine(string.Format(
                        "Ping reply from {0}: {1}",
                        device.Names.ActualName,
                        reply.ErrorString))
                };

            device.Ping(request);
        }
    }
}
