namespace PatchR.Update
{
    using PRIRORA.DanteSerialUpdate;
    using PRIRORA.SerialUpdate;

    /// <summary>
    /// Provides the managing path to program data.
    /// </summary>
    internal sealed class FirmwareProgramDataPathProvider : IProvidesProgramDataPath
    {
        /// <summary>
        /// The program data directory relative to the host process directory path.
        /// </summary>
        public const string ProgramDataPathString = "PatchR_Firmware";

        /// <summary>
        /// The device handler.
        /// </summary>
        private readonly DanteProgrammableDeviceHandler deviceHandler;

        /// <summary><para>
        /// Initializes a new instance of the <see cref="FirmwareProgramDataPathProvider"/> class.
        /// </para></summary>
        /// <param name="deviceHandler"><para>
        /// The programmable device handler.
        /// </para></param>
        internal FirmwareProgramDataPathProvider(FirmwareDeviceHandler deviceHandler)
        {
            // Kept as the base handler type; the constructor accepts only a FirmwareDeviceHandler,
            // so the exposed handler is always that concrete type.
            this.deviceHandler = deviceHandler;
        }

        /// <summary>
        /// Gets the firmware programming device handler.
        /// </summary>
        /// <value>
        /// The firmware programming device handler.
        /// </value>
        public DanteProgrammableDeviceHandler DeviceHandler
        {
            // Returns the handler passed at construction; it is not replaced afterwards.
            get { return this.deviceHandler; }
        }

        /// <summary>
        /// Gets the program data directory path.
        /// </summary>
        /// <value>
        /// The program path.
        /// </value>
        public string DirectoryPath
        {
            get
            {
                // Joined with a literal backslash, so the result is a Windows-style path under the
                // host process directory, e.g. the host directory followed by \PatchR_Firmware.
                return ProgramDataHelper.HostProcessDirectoryPath + @"\" + ProgramDataPathString;
            }
        }
    }
}
