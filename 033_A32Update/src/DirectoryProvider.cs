/*
 * Gives the framework the folder that holds firmware files for this device family, and links that
 * folder to the handler that uses it.
 */
using PRIRORA.DanteSerialUpdate;
using PRIRORA.SerialUpdate;

namespace A32.Update
{
    internal sealed class DirectoryProvider : IProvidesProgramDataPath
    {
        internal DirectoryProvider(A32DeviceHandler deviceHandler)
        {
            this.deviceHandler = deviceHandler;
        }

        /// <summary>
        /// Returns the handler passed to the constructor; DriverComposer passes the one it
        /// registers.
        /// </summary>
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
                // The subfolder name appended here is the same text as FirmwareDirectoryName.
                return ProgramDataHelper.HostProcessDirectoryPath + "\\A32_Firmware";
            }
        }

        public const string FirmwareDirectoryName = "A32_Firmware";

        private readonly DanteProgrammableDeviceHandler deviceHandler;
    }
}
