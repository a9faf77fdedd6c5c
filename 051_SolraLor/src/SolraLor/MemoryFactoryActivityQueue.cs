/*
 * Abstract snapshot base where subclasses supply the snapshot, clearing and change tracking, while
 * LoadSnapshot ignores its argument and always reports false; TSnapshot must be a reference type.
 */
namespace SolraLor
{
    using PRIRORA.SolraLor;

    internal abstract class MemoryFactoryActivityQueue<TSnapshot> : ISnapshotable<TSnapshot>, ISnapshotable, IHasMutableData where TSnapshot : class
    {
        public abstract TSnapshot CurrentSnapshot { get; }

        public abstract void ClearSnapshotableData();

        public bool LoadSnapshot(TSnapshot snapshot) { return false; }

        public abstract bool DataChanged { get; }

        public abstract void ResetDataChanged();

        protected MemoryFactoryActivityQueue()
        {
        }
    }
}
