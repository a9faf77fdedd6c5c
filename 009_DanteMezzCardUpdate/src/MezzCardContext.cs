using PRIRORA.DanteSerialUpdate;
using PRIRORA.SerialUpdate;

namespace DanteMezzCard.Update
{
	/// <summary>
	/// Provides the device handler and the firmware directory path.
	/// </summary>
	internal sealed class MezzCardContext : IProvidesProgramDataPath
	{
		/// <summary>
		/// Folder name appended to the host process data directory; firmware images for this card
		/// are expected under that combined path.
		/// </summary>
		public const string FirmwareDirectoryName = "DanteMezzCardFirmware";
		private readonly DanteProgrammableDeviceHandler deviceHandler;

		/// <summary>
		/// Takes the concrete card handler but stores it as the base type, so callers only see the
		/// generic handler API.
		/// </summary>
		internal MezzCardContext(MezzCardDeviceHandler deviceHandler)
			=> this.deviceHandler = deviceHandler;

		/// <summary>
		/// Gets the <see cref="DanteProgrammableDeviceHandler"/>.
		/// </summary>
		public DanteProgrammableDeviceHandler DeviceHandler
			=> this.deviceHandler;

		/// <inheritdoc />
		public string DirectoryPath
			=> ProgramDataHelper.HostProcessDirectoryPath + "\\" + FirmwareDirectoryName;
	}
}
