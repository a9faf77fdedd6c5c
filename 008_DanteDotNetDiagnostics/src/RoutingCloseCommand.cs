/*
 * Command named CLOSE that takes a mandatory device name, disposes the matching open device and
 * confirms on the console.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics;
using PRIRORA.DanteDotNet.Diagnostics.Routing;
using PRIRORA.DanteDotNet.Routing;

namespace DanteDotNet.Diagnostics
{
    internal sealed class RoutingCloseCommand : Command
    {
        public override Cmd Cmd => new Cmd("CLOSE", "Close an open connection to a device", CloseConnection, CommonDiagnostics.MandatoryDeviceNameArg);

        private void CloseConnection(UserArgumentValues args)
        {
            RoutingDevice dev = GetExistingDeviceFromArg(args);
            // When no device was found, nothing is disposed and no confirmation is printed.
            if (dev == null)
                return;

            string DevName = dev.Names.Name; // Have to store name before disposing
            dev.Dispose();
            Console.WriteLine(@"Successfully closed connection to ""{0}"".", DevName);
        }
    }
}
