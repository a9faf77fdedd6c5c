/*
 * Links the GPIO32 device handler to the folder that holds its firmware, a GPIO32_Firmware
 * subdirectory under the host process directory.
 */
using PRIRORA.DanteSerialUpdate;
using PRIRORA.SerialUpdate;

namespace GPIO32.Update
{
    internal sealed class Gpio32ProgramDataPathProvider : PRIRORA.DanteSerialUpdate.IProvidesProgramDataPath
    {
        public const string FirmwareDirectoryName = "GPIO32_Firmware";
        private readonly DanteProgrammableDeviceHandler deviceHandler;
        /// <summary>
        /// Takes the concrete GPIO32 handler but exposes it as the base handler type.
        /// </summary>
        internal Gpio32ProgramDataPathProvider(Gpio32DeviceHandler deviceHandler)
        {
            this.deviceHandler = deviceHandler;
        }
        public PRIRORA.DanteSerialUpdate.DanteProgrammableDeviceHandler DeviceHandler
        {
            get
            {
                return this.deviceHandler;
            }
        }
        public string DirectoryPath
        {
            get
            {
                // The path is joined with a literal backslash, not Path.Combine.
                return ProgramDataHelper.HostProcessDirectoryPath + "\\GPIO32_Firmware";
            }
        }
    }
}
