/*
 * Abstract base for ISnapshotable<TSnapshot>. Subclasses supply the current snapshot, the clearing
 * of snapshotable data, and the change flag with its reset.
 */
namespace SolraLor
{
    using PRIRORA.SolraLor;

    internal abstract class ComponentTablePluginEventArgs<TSnapshot> : ISnapshotable<TSnapshot>
        where TSnapshot : class
    {
        public abstract TSnapshot CurrentSnapshot { get; }

        /// <summary>
        /// Ignores the snapshot argument and returns false on every call. It is not virtual, so
        /// subclasses cannot override it.
        /// </summary>
        public bool LoadSnapshot(TSnapshot snapshot)
        {
            return false;
        }

        public abstract void ClearSnapshotableData();

        public abstract bool DataChanged { get; }

        public abstract void ResetDataChanged();

        protected ComponentTablePluginEventArgs()
        {
        }
    }
}
