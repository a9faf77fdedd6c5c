/*
 * Supplies a firmware folder for the stage box handler passed to its constructor, which it exposes
 * unchanged as DeviceHandler.
 */
using PRIRORA.DanteSerialUpdate;
using PRIRORA.SerialUpdate;

namespace DanteStageBox.Update
{
    internal sealed class FirmwareDataPathProvider : IProvidesProgramDataPath
    {
        public const string FirmwareDirectoryName = "DanteStageBoxFirmware";
        readonly DanteProgrammableDeviceHandler deviceHandler;

        internal FirmwareDataPathProvider(StageBoxDeviceHandler handler)
        {
            deviceHandler = handler;
        }

        public DanteProgrammableDeviceHandler DeviceHandler
        {
            get { return deviceHandler; }
        }

        public string DirectoryPath
        {
            // The path is the host process directory, a backslash, then the fixed folder name, so
            // a host directory X gives X\DanteStageBoxFirmware.
            get { return ProgramDataHelper.HostProcessDirectoryPath + "\\" + FirmwareDirectoryName; }
        }
    }
}
