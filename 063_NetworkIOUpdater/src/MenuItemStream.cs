namespace NetworkIOUpdater
{
    #region Using directives

    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Domains;
    using PRIRORA.SolraLor.Groups;
    using PRIRORA.NetworkTypes.IODevice;
    using PRIRORA.TempestDante.Construction;
    using PRIRORA.TempestDante.NetworkConfig;
    using PRIRORA.UtilsLib;

    #endregion

    /// <summary>
    /// Implements providing the local NET master device.
    /// </summary>
    /// <remarks>
    /// Adding as a "module" in the RootComposition prevents Avalon from resolving
    /// eg LocalHostProvider.
    /// 
    /// Therefore we provide our own providers and force them otherwise :-( 
    /// </remarks>
    public class MenuItemStream : IProvidesLocalHost
    {
        /// <summary>
        /// One fixed host identity is created per instance and returned unchanged on every read.
        /// </summary>
        private readonly Host localHost;
        private readonly GroupingID hostGroupingId;

        /// <summary>
        /// Supplies the local host explicitly, as the remarks above explain, instead of relying on
        /// the composition to resolve it.
        /// </summary>
        public MenuItemStream()
        {
            hostGroupingId = new GroupingID();
            localHost      =
                new Host(
                         "Updater",
                         new DeviceID("None"),
                         new Classification("Network I/O Updater", false));
        }

        public Host LocalHost => localHost;

        public GroupingID HostGroupingId => hostGroupingId;
    }

}
