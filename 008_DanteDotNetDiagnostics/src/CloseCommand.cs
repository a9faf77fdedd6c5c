/*
 * Console command CLOSE, which disposes the open connection to a named device. It looks only at
 * already open devices, and GetExistingDeviceFromArg prints its own message when none matches.
 */
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics;
using PRIRORA.DanteDotNet.Diagnostics.Routing;

namespace DanteDotNet.Diagnostics
{
    internal sealed class CloseCommand : Command
    {
        public override Cmd Cmd
        {
            get
            {
                return new Cmd("CLOSE", "Close an open connection to a device", Close, CommonDiagnostics.MandatoryDeviceNameArg);
            }
        }

        private void Close(UserArgumentValues args)
        {
            var device = GetExistingDeviceFromArg(args);
            if (device == null)
            {
                return;
            }

            // The name is read before Dispose so that the success message does not touch a
            // disposed device.
            var deviceName = device.Names.Name;
            device.Dispose();

            System.Console.WriteLine(@"Successfully closed connection to ""{0}"".", deviceName);
        }
    }
}
