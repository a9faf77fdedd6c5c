/*
 * Tells the update framework which device handler to use and where its firmware files live: a
 * folder named A32_Firmware under the host process's program data directory.
 */
using PRIRORA.DanteSerialUpdate;
using PRIRORA.SerialUpdate;

namespace A32.Update
{
    internal sealed class ProgramDataPathProvider : IProvidesProgramDataPath
    {
        public const string FirmwareDirectoryName = "A32_Firmware";
        private readonly DanteProgrammableDeviceHandler deviceHandler;
        #region IProvidesProgramDataPath Members

        internal ProgramDataPathProvider(FirmwareDeviceHandler handler)
        {
            deviceHandler = handler;
        }

        /// <see cref="IProvidesProgramDataPath.DeviceHandler" />
        public DanteProgrammableDeviceHandler DeviceHandler => deviceHandler;

        /// <see cref="IProvidesProgramDataPath.DirectoryPath" />
        public string DirectoryPath => ProgramDataHelper.HostProcessDirectoryPath + "\\" + FirmwareDirectoryName;
    }
    #endregion
}
