namespace PRIRORA.TempestDante.IODevice
{
    /// <summary>
    /// IODevice that specifies the configuration for a Dante Environment.
    /// </summary>
    public interface ISpecifiesEnvironmentConfiguration
    {
        /// <summary>
        /// <b>True</b> if metering should be initialized in association with this
        /// IODevice.
        /// </summary>
        bool MeteringIsEnabled { get; }

        /// <summary>
        /// Specifies whether a heavyweight DanteController should be constructed.
        /// </summary>
        bool HeavyweightController { get; }

        /// <summary>
        /// <value>True</value> if the DanteEnvironment should begin listening for Security
        /// Policy Domain (SDP) devices.
        /// </summary>
        bool BrowseForSdps { get; }
    }
}
