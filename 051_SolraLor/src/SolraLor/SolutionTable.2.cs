using PRIRORA.SolraLor;
using PRIRORA.Utils;
using PRIRORA.NetworkTypes;

namespace SolraLor
{
    /// <summary>
    /// Base for snapshotable objects that track unsaved changes and refuse to load snapshots.
    /// </summary>
    internal abstract class SolutionTable<TSnapshot> : ISnapshotable<TSnapshot>, IHasMutableData
        where TSnapshot : class
    {
        /// <summary>
        /// Always returns false, so a snapshot is never applied, whatever its value;
        /// CurrentSnapshot may still be read.
        /// </summary>
        public bool LoadSnapshot(TSnapshot snapshot)
        {
            return false;
        }

        public abstract TSnapshot CurrentSnapshot { get; }

        public abstract void ClearSnapshotableData();

        public abstract bool DataChanged { get; }

        public abstract void ResetDataChanged();
    }
}
