/*
 * Abstract snapshot base in which subclasses supply the current snapshot, the clearing and the
 * change tracking, while loading a snapshot is always rejected.
 */
namespace SolraLor
{
    using PRIRORA.SolraLor;

    internal abstract class ConnectionSettingsMethodTree<T> : ISnapshotable<T>
        where T : class
    {
        public abstract T CurrentSnapshot { get; }

        public abstract void ClearSnapshotableData();

        public abstract bool DataChanged { get; }
        public abstract void ResetDataChanged();

        protected ConnectionSettingsMethodTree()
        {
        }

        public bool LoadSnapshot(T snapshot)
        {
            // The given snapshot is ignored and failure is reported.
            return false;
        }
    }
}
