namespace PRIRORA.SolraLor
{
    /// <summary>
    /// Basic snapshotable class that every snapshotable data implements.
    /// </summary>
    internal abstract class SymbolStack<T> : ISnapshotable<T>, IHasMutableData
        where T : class
    {
        /// <summary>
        /// Property holding current snapshot object.
        /// </summary>
        public abstract T CurrentSnapshot { get; }

        /// <summary>
        /// Clears snapshotable data.
        /// Inheriting class is responsible for this method's behavior.
        /// </summary>
        public abstract void ClearSnapshotableData();

        /// <summary>
        /// Constructor
        /// </summary>
        protected SymbolStack()
        {
        }

        /// <summary>
        /// Loads the snapshot; always returns false.
        /// </summary>
        public bool LoadSnapshot(T snapshot)
        {
            // Returns false for any snapshot, null included, and never changes the data;
            // subclasses can't override this non-virtual method, only hide it.
            return false;
        }

        #region IHasMutableData Members

        /// <summary>
        /// Property is true when any part of the data changed.
        /// </summary>
        public abstract bool DataChanged { get; }

        /// <summary>
        /// Method sets data changed flag to false.
        /// </summary>
        public abstract void ResetDataChanged();

        #endregion
    }
}
