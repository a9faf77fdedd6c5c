/*
 * Tells the Dante updater where firmware images live, a fixed folder beside the host process, and
 * which device handler the update belongs to.
 */
using System;
using PRIRORA.DanteSerialUpdate;
using PRIRORA.SerialUpdate;

namespace SB_32_24.Update
{
	internal sealed class FirmwareDataPathProvider : IProvidesProgramDataPath
	{
		public const String FirmwareDirectoryName = "SB_32_24_Firmware";

		#region Constructors

		internal FirmwareDataPathProvider( ProgrammableDeviceHandler handler )
		{
			deviceHandler = handler;
		}

		#endregion

		#region IProvidesProgramDataPath Members

		#region Properties

		public DanteProgrammableDeviceHandler  DeviceHandler { get { return  deviceHandler; } }

		public String DirectoryPath
		{
			get
			{
				// Joined with a literal backslash, so a host directory of C:\App gives
				// C:\App\SB_32_24_Firmware.
				return ProgramDataHelper.HostProcessDirectoryPath + @"\" + FirmwareDirectoryName;
			}
		}

		#endregion

		#endregion

		#region - Fields -

		readonly DanteProgrammableDeviceHandler deviceHandler;

		#endregion
	}
}
