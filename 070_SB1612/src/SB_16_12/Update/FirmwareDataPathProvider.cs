/*
 * Tells the update framework where SB_16_12 firmware files are found: a fixed folder beside the
 * host process. It also exposes the device handler it was built with.
 */
namespace SB_16_12.Update
{
    internal sealed class FirmwareDataPathProvider : PRIRORA.DanteSerialUpdate.IProvidesProgramDataPath
    {
        public const string FirmwareDirectoryName = "SB_16_12_Firmware";

        private readonly PRIRORA.DanteSerialUpdate.DanteProgrammableDeviceHandler deviceHandler;

        internal FirmwareDataPathProvider(DeviceHandler handler)
        {
            deviceHandler = handler;
        }

        public PRIRORA.DanteSerialUpdate.DanteProgrammableDeviceHandler DeviceHandler
        {
            get
            {
                return deviceHandler;
            }
        }

        public string DirectoryPath
        {
            get
            {
                // Spells the folder name out again rather than using FirmwareDirectoryName, so
                // both must change together; the result is <host directory>\SB_16_12_Firmware.
                return PRIRORA.SerialUpdate.ProgramDataHelper.HostProcessDirectoryPath + @"\SB_16_12_Firmware";
            }
        }
    }
}
