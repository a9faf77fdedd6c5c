/*
 * Tells the serial update code which device handler owns the firmware and where its files are read
 * from: a PatchR_Firmware folder under the host process directory reported by ProgramDataHelper.
 */
using PRIRORA.DanteSerialUpdate;
using PRIRORA.SerialUpdate;

namespace PatchR.Update
{
    internal sealed class FirmwareDataPathProvider : IProvidesProgramDataPath
    {
        public const string FirmwareDirectoryName = "PatchR_Firmware";

        private readonly DanteProgrammableDeviceHandler deviceHandler;

        internal FirmwareDataPathProvider(FirmwareDeviceHandler handler) { deviceHandler = handler; }

        public DanteProgrammableDeviceHandler DeviceHandler { get { return deviceHandler; } }
        /// <summary>
        /// A literal backslash joins the parts, giving a Windows-style path.
        /// </summary>
        public string DirectoryPath { get { return ProgramDataHelper.HostProcessDirectoryPath + @"\" + FirmwareDirectoryName; } }
    }
}
