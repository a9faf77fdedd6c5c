/*
 * Abstract snapshot holder for reference-type snapshots; LoadSnapshot ignores its argument and
 * always reports failure, while snapshot access, clearing and change tracking are left to
 * subclasses.
 */
namespace SolraLor
{
    using PRIRORA.SolraLor;

    internal abstract class StoreContextSymbolSite<activeSession> : ISnapshotable<activeSession>, ISnapshotable, IHasMutableData
        where activeSession : class
    {
        protected StoreContextSymbolSite()
        {
        }

        /// <summary>
        /// Returns false for any input, including null, and changes no state.
        /// </summary>
        public bool LoadSnapshot(activeSession snapshot)
        {
            return false;
        }

        public abstract activeSession CurrentSnapshot { get; }

        public abstract void ClearSnapshotableData();

        public abstract bool DataChanged { get; }

        public abstract void ResetDataChanged();
    }
}
