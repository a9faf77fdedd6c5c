namespace PRIRORA.DanteSerialUpdate
{
    /// <summary>
    /// Pairs a device handler with the folder holding its programming files.
    /// </summary>
    public interface IProvidesProgramDataPath
    {
        /// <summary>
        /// Gets the device handler.
        /// </summary>
        DanteProgrammableDeviceHandler DeviceHandler { get; }

        /// <summary>
        /// Gets the directory path of all required programming files.
        /// </summary>
        string DirectoryPath { get; }
    }
}
