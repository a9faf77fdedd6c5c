using PRIRORA.SolraLor.Domains;

namespace PRIRORA.TempestDante.IODevice.Construction
{
    /// <summary>
    /// IODevice that provides information about the domains used in managing audio channels.
    /// </summary>
    public interface IProvidesChannelDomains
    {
        /// <summary>
        /// Gets the collection of <see cref="Io"/> domains.
        /// </summary>
        Io      Io { get; }

        /// <summary>
        /// Gets the collection of <see cref="Component"/> domains.
        /// </summary>
        Component[]     Components { get; }
    }
}
