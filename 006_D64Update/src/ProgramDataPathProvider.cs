/*
 * Pairs the D64 device handler with the directory searched for firmware files: a D64_Firmware
 * subfolder of the host process directory.
 */
using PRIRORA.DanteSerialUpdate;
using PRIRORA.SerialUpdate;
using PRIRORA.UtilsLib;

namespace D64.Update
{
    internal sealed class ProgramDataPathProvider : IProvidesProgramDataPath
    {
        public const string FirmwareDirectoryName = "D64_Firmware";

        private readonly DanteProgrammableDeviceHandler deviceHandler;

        internal ProgramDataPathProvider(D64DeviceHandler handler)
        {
            deviceHandler = handler;
        }

        public DanteProgrammableDeviceHandler DeviceHandler => deviceHandler;

        /// <summary>
        /// Joined with a backslash, so the result is a Windows-style path that is worked out again
        /// on each read.
        /// </summary>
        public string DirectoryPath =>
            ProgramDataHelper.HostProcessDirectoryPath + "\\" + FirmwareDirectoryName;
    }
}
