namespace PRIRORA.SolraLor
{
    using PRIRORA.SolraLor.Domains;
    using PRIRORA.SolraLor.Groups;

    /// <summary>
    /// Provides access to the <see cref="Host"/> on which the software is running.
    /// </summary>
    public interface IProvidesLocalHost
    {
        /// <summary>
        /// The live host.
        /// </summary>
        Host LocalHost { get; }

        /// <summary>
        /// Returns the grouping ID of the host.
        /// </summary>
        GroupingID HostGroupingId { get; }
    }
}
