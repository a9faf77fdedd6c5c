using PRIRORA.SolraLor;


namespace SolraLor
{
    /// <summary>
    /// This class provides a standard non-default base-class for snapshotable classes to derive from.
    /// </summary>
    /// <typeparam name="TSnapshot">The type of the snapshot Type.</typeparam>
    internal abstract class ActivityDesignerRegistryTree<TSnapshot> : ISnapshotable<TSnapshot>
    where TSnapshot : class
    {
        //
        // Properties
        //
        public abstract TSnapshot CurrentSnapshot { get; }

        //
        // Constructors
        //
        protected ActivityDesignerRegistryTree() { }

        //
        // Methods
        //
        public abstract void ClearSnapshotableData();

        // ISnapshotable<TSnapshot> //

        public bool LoadSnapshot( TSnapshot snapshot )
        { return false; }

        // ISnapshotable //

        public abstract bool DataChanged { get; }
        /// <summary>
        /// LoadSnapshot always returns false, so restoring a snapshot through this base never
        /// succeeds; derived classes supply the snapshot, change flag and reset.
        /// </summary>
        public abstract void ResetDataChanged();
    }
}
