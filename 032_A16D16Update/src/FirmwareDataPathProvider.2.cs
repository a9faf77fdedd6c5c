using PRIRORA.DanteSerialUpdate;
using PRIRORA.SerialUpdate;

namespace A16_D16.Update
{
    /// <summary>
    /// Data used for updating the firmware of the device.
    /// </summary>
    internal sealed class FirmwareDataPathProvider : IProvidesProgramDataPath
    {
        /// <summary>
        /// This name becomes the last segment of DirectoryPath and must stay in step with wherever
        /// the firmware data files are placed.
        /// </summary>
        public const string DirectoryName = "A16_D16_Firmware";

        private readonly DanteProgrammableDeviceHandler deviceHandler;

        /// <summary>
        /// The handler is stored as given, with no null check.
        /// </summary>
        internal FirmwareDataPathProvider(FirmwareDeviceHandler handler)
        {
            deviceHandler = handler;
        }


        /// <summary>
        /// Gets the handler that programs the device.
        /// </summary>
        public DanteProgrammableDeviceHandler DeviceHandler => deviceHandler;

        /// <summary>
        /// Gets the directory path where product image programming data file will be stored.
        /// </summary>
        /// <remarks>
        /// The directory is under the host process's program data directory.
        /// </remarks>
        public string DirectoryPath => ProgramDataHelper.HostProcessDirectoryPath + "\\" + DirectoryName;
    }
}
