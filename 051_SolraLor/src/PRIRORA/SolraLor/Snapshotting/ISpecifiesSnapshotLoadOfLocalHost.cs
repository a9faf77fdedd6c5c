namespace PRIRORA.SolraLor.Snapshotting
{
    using System.Collections.Generic;
    using SolraLor.Domains;

    /// <summary>
    /// States that an implementation of <see cref="NetManager"/> supports loading of *only* the local host, and specifies the subdomains of the host that will be restored.
    /// </summary>
    public interface ISpecifiesSnapshotLoadOfLocalHost
    {
        /// <summary>
        /// Determines subdomains to load (other than src/dst) by <see cref="Host"/>.
        /// </summary>
        /// <param name="hostLoadedFromSnapshot"><see cref="Host"/> that was loaded from the snapshot file on disk.</param>
        /// <returns>Subdomains to load other than the default (src/dst).</returns>
        HashSet<Domain> GetSubDomainsToLoadFromSnapshot(Host hostLoadedFromSnapshot);
    }
}
