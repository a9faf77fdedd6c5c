/*
 * Abstract snapshot base: subclasses supply the current snapshot, clearing and change tracking,
 * while LoadSnapshot always returns false and ignores its argument.
 */
using PRIRORA.SolraLor;

namespace SolraLor
{
    internal abstract class MethodHelperMemoryResolver<T> : ISnapshotable<T>, ISnapshotable, IHasMutableData
        where T : class
    {
        public abstract T CurrentSnapshot { get; }

        public bool LoadSnapshot(T snapshot)
        {
            return false;
        }

        public abstract void ClearSnapshotableData();

        public abstract bool DataChanged { get; }

        public abstract void ResetDataChanged();
    }
}
