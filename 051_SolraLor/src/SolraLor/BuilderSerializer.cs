using System;

using PRIRORA.SolraLor;

namespace SolraLor
{
    /// <summary>
    /// Snapshot base class. Loading a snapshot is always refused: it returns false and leaves state
    /// unchanged, for any argument including null.
    /// </summary>
    internal abstract class BuilderSerializer<T0> : ISnapshotable<T0>, ISnapshotable, IHasMutableData where T0 : class
    {
        protected BuilderSerializer()
        { }
        public abstract T0 CurrentSnapshot
        { get; }

        public bool LoadSnapshot(T0 snapshot)
            => false;

        public abstract void ClearSnapshotableData();

        public abstract Boolean DataChanged
        { get; }

        public abstract void ResetDataChanged();
    }
}
