namespace PRIRORA.NetworkUtils
{
    #region using
    #endregion

    /// <summary>
    ///   The adapter change receiver interface.
    /// </summary>
    public interface IAdapterChangeReceiver
    {
        /// <summary>
        /// Receives change notifications for one network adapter. The getters expose the settings
        /// the receiver currently holds, which can be compared with those passed to the change
        /// methods.
        /// </summary>
        string GuidStr { get; }

        /// <summary>
        /// Identifies which logical adapter role this receiver serves.
        /// </summary>
        NetAdapterId Id { get; }

        IpSettings CurrentIpSettings { get; }

        HwSettings CurrentHwSettings { get; }


        /// <summary>
        ///   The hardware settings changed.
        /// </summary>
        /// <param name = "newHwSettings">
        ///   The new hw settings.
        /// </param>
        void HardwareSettingsChanged(HwSettings newHwSettings);

        /// <summary>
        ///   The ip settings changed.
        /// </summary>
        /// <param name = "newIpSettings">
        ///   The new ip settings.
        /// </param>
        void IpSettingsChanged(IpSettings newIpSettings);
    }
}
