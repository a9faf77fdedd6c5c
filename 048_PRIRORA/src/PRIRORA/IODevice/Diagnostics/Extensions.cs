using PRIRORA.CmdInterp;
using PRIRORA.IODevice.Parameter;

namespace PRIRORA.IODevice.Diagnostics
{
    public static class Extensions
    {
        /// <summary>
        /// Registers the parameter and integrity-check commands on the given level; the command
        /// objects are kept only by whatever they register with.
        /// </summary>
        public static void AddCommands
        (
            this IHasDeviceIO deviceIOHost,
            CmdLevel cmdLevel
        )
        {
            new DeviceParameterCommand(deviceIOHost, cmdLevel);

            // Add the command to see the results of the integrity test
            new IntegrityCheckCommand(deviceIOHost, cmdLevel);
        }
    }
}
