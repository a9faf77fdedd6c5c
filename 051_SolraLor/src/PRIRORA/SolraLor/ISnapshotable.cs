namespace PRIRORA.SolraLor
{
    /// <summary>
    /// Indicates the implemented capability of storing its own state as a snapshot.
    /// </summary>
    public interface ISnapshotable : IHasMutableData
    {
        /// <summary>
        /// Clears snapshot for this instance to keep NetMemory footprint small. (Analagous to the concept of dirtied removed inside this interface.)
        /// </summary>
        void ClearSnapshotableData();
    }
}
