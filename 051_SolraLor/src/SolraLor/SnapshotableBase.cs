namespace SolraLor
{
    /// <summary>
    /// Base class for objects whose data can be captured as a snapshot.
    /// </summary>
    /// <typeparam name="TSnapshot">The snapshot type.</typeparam>
    internal abstract class SnapshotableBase<TSnapshot> : PRIRORA.SolraLor.ISnapshotable<TSnapshot>, PRIRORA.SolraLor.ISnapshotable, PRIRORA.SolraLor.IHasMutableData where TSnapshot : class
    {
        #region Public interface

        /// <summary>
        /// Gets the current snapshot of the object.
        /// </summary>
        /// <value>The current snapshot.</value>
        public abstract TSnapshot CurrentSnapshot
        {
            // Derived classes decide whether this is built fresh on each read or cached.
            get;
        }

        /// <summary>
        /// Clears the snapshotable data.
        /// </summary>
        public abstract void ClearSnapshotableData();

        /// <summary>
        /// Gets a value indicating whether data in the object has changed (i.e. added or removed == mutated) since the last save.
        /// </summary>
        /// <value><c>true</c> if the data has changed; otherwise, <c>false</c>.</value>
        public abstract bool DataChanged
        {
            // Derived classes own the flag; this base keeps no state of its own.
            get;
        }

        /// <summary>
        /// Resets the DataChanged property, i.e. sets it to <c>false</c>.
        /// </summary>
        public abstract void ResetDataChanged();

        /// <summary>
        /// Loads the snapshot.
        /// </summary>
        /// <param name="snapshot">The snapshot to load.</param>
        /// <returns>Always <c>false</c>; this base class does not load snapshots.</returns>
        public bool LoadSnapshot(TSnapshot snapshot)
        {
            // The snapshot argument is ignored, so calling this never changes the object's data
            // and callers cannot tell an empty snapshot from a rejected one.
            return false;
        }

        #endregion
    }
}
