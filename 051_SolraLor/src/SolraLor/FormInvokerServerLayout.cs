/*
 * Supplies an abstract snapshot base in which LoadSnapshot ignores its argument and returns false,
 * while clearing data, producing the current snapshot and tracking changes are left to subclasses.
 */
namespace SolraLor
{
    using PRIRORA.SolraLor;

    internal abstract class FormInvokerServerLayout<TSnapshot> : ISnapshotable<TSnapshot>, ISnapshotable, IHasMutableData
        where TSnapshot : class
    {
        protected FormInvokerServerLayout()
        {
        }

        public bool LoadSnapshot(TSnapshot snapshot)
        {
            return false;
        }

        public abstract void ClearSnapshotableData();

        public abstract TSnapshot CurrentSnapshot { get; }

        public abstract bool DataChanged { get; }

        public abstract void ResetDataChanged();
    }
}
