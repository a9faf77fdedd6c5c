/*
 * Supplies the firmware directory path and the device handler it was built with, so consumers of
 * IProvidesProgramDataPath can find mezzanine-card firmware beside the host process.
 */
using PRIRORA.DanteSerialUpdate;
using PRIRORA.SerialUpdate;

namespace DanteMezzCard.Update
{
    
    internal sealed class FirmwareDataPathProvider : IProvidesProgramDataPath
    {
        public const string FirmwareFolderName = "DanteMezzCardFirmware";
        private readonly DanteProgrammableDeviceHandler deviceHandler;

        internal FirmwareDataPathProvider(MezzCardDeviceHandler deviceHandler)
        {
            this.deviceHandler = deviceHandler;
        }
 
        public DanteProgrammableDeviceHandler DeviceHandler
        {
            get	{ return deviceHandler; }	
        }

        public string DirectoryPath
        {
            // Joined with a literal backslash, e.g. a host path of C:\App gives
            // C:\App\DanteMezzCardFirmware.
            get { return ProgramDataHelper.HostProcessDirectoryPath + @"\" + FirmwareFolderName; }
            
        }
    }

}
