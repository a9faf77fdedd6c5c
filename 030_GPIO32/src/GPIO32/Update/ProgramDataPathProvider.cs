/*
 * Tells the update framework which device handler the firmware images belong to and where they are
 * stored: a fixed GPIO32_Firmware folder under the host process directory.
 */
using PRIRORA.DanteSerialUpdate;

namespace GPIO32.Update
{
	sealed class ProgramDataPathProvider : IProvidesProgramDataPath
	{
		public const string FirmwareDirectoryName = "GPIO32_Firmware";

		readonly DanteProgrammableDeviceHandler deviceHandler;

		internal ProgramDataPathProvider(Gpio32DeviceHandler handler)
		{
			deviceHandler = handler;
		}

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
				// Plain string concatenation, so a host path that ends in a separator gives a
				// doubled backslash.
				return PRIRORA.SerialUpdate.ProgramDataHelper.HostProcessDirectoryPath + "\\" + FirmwareDirectoryName;
			}
		}
	}
}
