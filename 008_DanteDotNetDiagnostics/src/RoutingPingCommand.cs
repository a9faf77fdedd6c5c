/*
 * Implements PING, which finds an already open device from the name argument and sends it a ping
 * request. Printing the reply or the failure reason is left to the request's callback.
 */
using System;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics;
using PRIRORA.DanteDotNet.Diagnostics.Routing;
using PRIRORA.DanteDotNet.Routing;
using DanteFacade;
using PRIRORA.UtilsLib;

namespace DanteDotNet.Diagnostics
{
    /// <summary>
    /// Describes the PING command.
    /// </summary>
    internal sealed class RoutingPingCommand : Command
    {
        /// <inheritdoc />
        public override Cmd Cmd => new Cmd("PING", "Ping a Dante routing device", Execute, CommonDiagnostics.MandatoryDeviceNameArg);

        private void Execute(UserArgumentValues args)
        {
            RoutingDevice? device = GetExistingDeviceFromArg(args);
            // A null lookup ends the command without sending anything.
            if (device is null)
            {
                return;
            }

            // The lambda captures device because the callback receives only the request, and the
            // report needs the device's name.
            PingRequest pingRequest = new PingRequest { 
                Callback = request => ReportPingResult(device, request) };
            device.RequestPing(pingRequest);
        }

        private static void ReportPingResult(RoutingDevice device, PingRequest request)
        {
            if (request.WasSuccessful)
            {
                Console.WriteLine("Ping reply from " + device.Names.ProvisionalName);
            }
            else
            {
                // The failure line uses the request's own ErrorString as the reason.
                Console.WriteLine("Ping to " + device.Names.ProvisionalName + " failed with " + request.ErrorString);
            }
        }
    }
}
