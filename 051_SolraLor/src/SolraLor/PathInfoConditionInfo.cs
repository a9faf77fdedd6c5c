/*
 * Abstract generic base for snapshotable data with change tracking: subclasses supply the current
 * snapshot, clearing, and the changed flag and its reset.
 */
using PRIRORA.SolraLor;

namespace SolraLor
{
    internal abstract class PathInfoConditionInfo<TSnapshot> : ISnapshotable<TSnapshot>, ISnapshotable, IHasMutableData
        where TSnapshot : class
    {
        protected PathInfoConditionInfo()
        {
        }

        public bool LoadSnapshot(TSnapshot snapshot)
        {
            // Rejects every snapshot, null included, without changing state.
            return false;
        }

        public abstract TSnapshot CurrentSnapshot
        {
            get;
        }

        public abstract void ClearSnapshotableData();

        public abstract bool DataChanged
        {
            get;
        }

        public abstract void ResetDataChanged();
    }
}
