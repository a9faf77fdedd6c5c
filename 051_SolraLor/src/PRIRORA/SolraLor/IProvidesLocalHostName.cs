namespace PRIRORA.SolraLor
{
    /// <summary>
    /// Supplies the local node's host name to whoever needs it.
    /// </summary>
    public interface IProvidesLocalHostName
    {
        /// <summary>
        /// Provides the local node's host name.
        /// </summary>
        string LocalHostName { get; }
    }
}
