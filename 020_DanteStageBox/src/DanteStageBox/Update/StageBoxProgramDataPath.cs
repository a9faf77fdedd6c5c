using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;

using PRIRORA.DanteSerialUpdate;
using PRIRORA.SerialUpdate;

namespace DanteStageBox.Update
{
	[SuppressMessage("ReSharper", "RedundantExportAttribute")]
	[Export(typeof(IProvidesProgramDataPath))]
	internal sealed class StageBoxProgramDataPath : IProvidesProgramDataPath
	{
		/// <summary>
		/// Update documents are looked up under this folder name, so renaming it would stop the
		/// tool finding existing files.
		/// </summary>
		public	const string			ProgramDataFolder = "DanteStageBoxFirmware"; // DO NOT CHANGE - TECH DEBT
		private readonly DanteProgrammableDeviceHandler	deviceHandler;

		internal StageBoxProgramDataPath(StageBoxDeviceHandler deviceHandler)
			=> this.deviceHandler	= deviceHandler;

		/// <summary>
		/// Some complicated, proprietary handler attribute defining this version of firmware update.
		/// </summary>
		public DanteProgrammableDeviceHandler	DeviceHandler
									=> deviceHandler;
		/// <summary>
		///  Combine the Host App Program Data Directory registered at the AssemblyName of the DanteUpdateHost.exe
		///  with the name of this Program Data folder to reach this products specific update folder containing
		///  UpdateDocument.xml files.
		/// </summary>
		public string							DirectoryPath => ProgramDataHelper.HostProcessDirectoryPath + @"\" + ProgramDataFolder;
	}
}
