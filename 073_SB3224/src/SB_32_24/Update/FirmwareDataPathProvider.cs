/*
 * Supplies the program data directory for this firmware and carries the device handler given at
 * construction.
 */
using PRIRORA.SerialUpdate;
using PRIRORA.DanteSerialUpdate;

namespace SB_32_24.Update
{
    internal sealed class FirmwareDataPathProvider : IProvidesProgramDataPath
    {
        public const string Id = "SB_32_24_Firmware";

        internal FirmwareDataPathProvider(FirmwareDeviceHandler deviceHandler)
        {
            DeviceHandler = deviceHandler;
        }

        public DanteProgrammableDeviceHandler DeviceHandler { get; }

        /// <summary>
        /// Joins with a backslash, so a host directory "C:\App" yields "C:\App\SB_32_24_Firmware".
        /// </summary>
        public string DirectoryPath => ProgramDataHelper.HostProcessDirectoryPath + "\\" + Id;
    }
}
