/*
 * Shares one mandatory device-name argument, and its name, so commands can read it back.
 */
using PRIRORA.CmdInterp;

namespace PRIRORA.DanteDotNet.Diagnostics
{
    public class CommonDiagnostics
    {
        public static readonly MandatoryArgument MandatoryDeviceNameArg =
            new MandatoryArgument(DeviceNameArgName, "Name of the device");
        public const string DeviceNameArgName = "device name";
    }
}
