using PRIRORA.DanteSerialUpdate;
using PRIRORA.SerialUpdate;

namespace DanteMezzCard.Update
{
    /// <summary>
    /// Provides the program data directory of the mezzanine card firmware.
    /// </summary>
	internal sealed class MezzCardProgramDataPathProvider : IProvidesProgramDataPath
	{
        /// <summary>
        /// ProgramDataPath
        /// </summary>
		public const string ProgramDataPath = "DanteMezzCardFirmware";
		private readonly DanteProgrammableDeviceHandler deviceHandler;

		/// <summary>
		/// Keeps the handler passed in, so the directory below is tied to that handler.
		/// </summary>
		internal MezzCardProgramDataPathProvider(MezzCardDeviceHandler deviceHandler)
		{
			this.deviceHandler = deviceHandler;
		}

		/// <inheritdoc />
		public DanteProgrammableDeviceHandler DeviceHandler
		{
			get
			{
				return this.deviceHandler;
			}
		}

		/// <inheritdoc />
		public string DirectoryPath
		{
			get
			{
				// Resolves to a folder named after ProgramDataPath under the host process
				// directory; the literal must be kept in step with that constant.
				return ProgramDataHelper.HostProcessDirectoryPath + "\\DanteMezzCardFirmware";
			}
		}
	}
}
