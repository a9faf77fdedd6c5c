/*
 * Pairs the firmware device handler with the folder path reported for its program data, which sits
 * under the host process directory.
 */
using PRIRORA.DanteSerialUpdate;
using PRIRORA.SerialUpdate;

namespace SB_16_12.Update
{
    internal sealed class FirmwareProgramDataPath : IProvidesProgramDataPath
    {
        public const string DirectoryName = "SB_16_12_Firmware";
        private readonly DanteProgrammableDeviceHandler deviceHandler;

        internal FirmwareProgramDataPath(FirmwareDeviceHandler handler)
        {
            deviceHandler = handler;
        }

        public DanteProgrammableDeviceHandler DeviceHandler => deviceHandler;

        /// <summary>
        /// Rebuilt on each read, so it follows the current host process directory value.
        /// </summary>
        public string DirectoryPath => ProgramDataHelper.HostProcessDirectoryPath + "\\SB_16_12_Firmware";
    }
}
