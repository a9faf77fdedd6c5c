using PRIRORA.SolraLor;

namespace SolraLor {
    /// <summary>
    /// Snapshotable base that never loads a snapshot.
    /// </summary>
    /// <typeparam name="TSnapshot">The type of the snapshot.</typeparam>
    internal abstract class ProjectStackDriveConverter<TSnapshot> : ISnapshotable<TSnapshot>, IHasMutableData where TSnapshot : class {
        public abstract TSnapshot CurrentSnapshot {
            get;
        }

        public abstract void ClearSnapshotableData();

        public abstract bool DataChanged {
            get;
        }

        public abstract void ResetDataChanged();

        protected ProjectStackDriveConverter() {
        }

        public bool LoadSnapshot(TSnapshot snapshot) {
            // Loading always reports failure and changes nothing.
            return false;
        }
    }
}
