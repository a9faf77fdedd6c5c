/*
 * Tells the update server where A32 firmware files live, a folder named A32_Firmware under the
 * host process's program data directory, and pairs that location with the A32 device handler given
 * to it.
 */
using DanteFacade;
using PRIRORA.DanteUpdateServer;
using PRIRORA.DanteSerialUpdate;
using PRIRORA.WelveZo;
using PRIRORA.SerialUpdate;
using PRIRORA.UtilsLib;

namespace A32.Update
{
    internal sealed class A32ProgramDataPathProvider : IProvidesProgramDataPath
    {
        public const string FirmwareDirectoryName = "A32_Firmware";

        private readonly DanteProgrammableDeviceHandler deviceHandler;

        internal A32ProgramDataPathProvider(A32DeviceHandler handler)
        {
            deviceHandler = handler;
        }

        public DanteProgrammableDeviceHandler DeviceHandler
            => deviceHandler;

        /// <summary>
        /// The path is joined with a backslash separator, so it has Windows form.
        /// </summary>
        public string DirectoryPath =>
            ProgramDataHelper.HostProcessDirectoryPath + "\\" + FirmwareDirectoryName;
    }
}
