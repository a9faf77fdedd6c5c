namespace PRIRORA.SolraLor
{
    /// <summary>
    /// Indicates the implemented capability of storing its own state as <typeparamref name="TSnapshot"/>.
    /// </summary>
    public interface ISnapshotable<TSnapshot> : ISnapshotable, IHasMutableData
        where TSnapshot : class
    {
        /// <summary>
        /// TSnapshot is constrained to a reference type, so null is a possible value.
        /// </summary>
        TSnapshot CurrentSnapshot { get; }

        bool LoadSnapshot(TSnapshot snapshot);
    }
}
