namespace PRIRORA.SolraLor
{
    using Snapshotting;

    /// <summary>
    /// Provides a method for configuration that can only be performed once the NetManager state has been loaded from file.
    /// </summary>
    public interface IPostSnapshotLoadConfigurationStep
    {
        /// <summary>
        /// Configures the state after a snapshot recall.
        /// </summary>
        void Configure(NetManager netManager);
    }
}
