/*
 * Abstract ISnapshotable base limited to reference types. Subclasses supply the snapshot and
 * change-tracking members, while LoadSnapshot ignores its argument and returns false for any
 * input, null included.
 */
using PRIRORA.SolraLor;

namespace SolraLor
{
    internal abstract class PartitionLayoutOutlineAttribute<T0> :
        ISnapshotable<T0>
            where T0 :
                class
    {
        public abstract T0 CurrentSnapshot { get; }

        public abstract void ClearSnapshotableData();
        public abstract bool DataChanged { get; }
        public abstract void ResetDataChanged();

        protected PartitionLayoutOutlineAttribute() : base()
        {
        }

        public bool LoadSnapshot(T0 snapshot) => false;
    }
}
