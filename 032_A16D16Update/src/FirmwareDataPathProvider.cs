/*
 * Tells the update framework where A16_D16 firmware files live: a fixed subfolder of the host
 * process directory, paired with the device handler this provider was built with.
 */
using PRIRORA.DanteSerialUpdate;
using PRIRORA.SerialUpdate;

namespace A16_D16.Update {
    internal sealed class FirmwareDataPathProvider : IProvidesProgramDataPath {
        public const string FirmwareDirectoryName = "A16_D16_Firmware";
        private readonly DanteProgrammableDeviceHandler deviceHandler;

        internal FirmwareDataPathProvider(FirmwareDeviceHandler deviceHandler) {
            this.deviceHandler = deviceHandler;
        }

        public DanteProgrammableDeviceHandler DeviceHandler => deviceHandler;
        /// <summary>
        /// Joins the two parts with a backslash, so the result is a Windows-style path.
        /// </summary>
        public string DirectoryPath => ProgramDataHelper.HostProcessDirectoryPath + @"\A16_D16_Firmware";
    }
}
