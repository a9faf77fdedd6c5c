/*
 * Tells the update framework where this device's firmware files are kept and which handler they
 * belong to. The handler is the one given at construction.
 */
using PRIRORA.DanteSerialUpdate;
using PRIRORA.SerialUpdate;

namespace SB_16_12.Update
{
    sealed class Sb1612ProgramDataPathProvider : IProvidesProgramDataPath
    {
        readonly DanteProgrammableDeviceHandler deviceHandler;
        public const string FirmwareDirectoryName = "SB_16_12_Firmware";

        /// <summary>
        /// Takes the concrete handler type but stores it under its base type, which is what the
        /// DeviceHandler property returns.
        /// </summary>
        internal Sb1612ProgramDataPathProvider(Sb1612ProgrammableDeviceHandler handler)
        {
            deviceHandler = handler;
        }

        public DanteProgrammableDeviceHandler DeviceHandler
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
                // Joins the parts with a literal backslash; for example, a host directory X gives
                // X\SB_16_12_Firmware.
                return ProgramDataHelper.HostProcessDirectoryPath + "\\" + FirmwareDirectoryName;
            }
        }
    }
}
