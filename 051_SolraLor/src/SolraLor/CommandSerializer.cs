/*
 * Abstract ISnapshotable<T> base; subclasses supply the snapshot, the change flag and the clearing
 * of data.
 */
using PRIRORA.SolraLor;

namespace SolraLor
{
    internal abstract class CommandSerializer<T> : ISnapshotable<T> where T : class
    {
        /// <summary>
        /// Always returns false, whatever snapshot is given.
        /// </summary>
        public bool LoadSnapshot(T snapshot)
        {
            return false;
        }

        public abstract T CurrentSnapshot { get; }

        public abstract void ClearSnapshotableData();

        public abstract bool DataChanged { get; }

        public abstract void ResetDataChanged();
    }
}
