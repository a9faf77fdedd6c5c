namespace PRIRORA.SolraLor
{
    /// <summary>
    /// Indicates implemented capability of change detection -- applicable to both those that are snapshots or otherwise.
    /// </summary>
    public interface IHasMutableData
    {
        /// <summary>
        /// Gets a value indicating whether data changed since last reset
        /// </summary>
        bool DataChanged { get; }

        /// <summary>
        /// Resets the data changed flag
        /// </summary>
        void ResetDataChanged();
    }
}
