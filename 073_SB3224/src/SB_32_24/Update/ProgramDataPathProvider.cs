using PRIRORA.DanteSerialUpdate;
using PRIRORA.SerialUpdate;

namespace SB_32_24.Update
{
    internal sealed class ProgramDataPathProvider : IProvidesProgramDataPath
    {
        /// <summary>
        /// Appended to the host process ProgramData directory to form DirectoryPath.
        /// </summary>
        public const string FirmwareDirectoryName = "SB_32_24_Firmware";
        readonly DanteProgrammableDeviceHandler deviceHandler;

        /// <summary>
        /// Takes the concrete handler but stores it as the base handler type exposed by
        /// DeviceHandler.
        /// </summary>
        internal ProgramDataPathProvider(DeviceHandler handler)
        {
            deviceHandler = handler;
        }

        /// <summary>
        ///     Gets the provided device handler instance.
        /// </summary>
        public DanteProgrammableDeviceHandler DeviceHandler => deviceHandler;

        /// <summary>
        ///     Gets the provided ProgramData directory path.
        /// </summary>
        public string DirectoryPath => $"{ProgramDataHelper.HostProcessDirectoryPath}\\{FirmwareDirectoryName}";
    }
}
