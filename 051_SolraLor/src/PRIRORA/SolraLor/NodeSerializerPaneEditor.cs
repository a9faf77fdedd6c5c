/*
 * Abstract snapshot base: subclasses supply the snapshot, the clearing and the change tracking,
 * while LoadSnapshot ignores its argument and always returns false.
 */
namespace PRIRORA.SolraLor
{
    abstract class NodeSerializerPaneEditor<TSnapshot> : SolraLor.ISnapshotable<TSnapshot>, SolraLor.ISnapshotable, SolraLor.IHasMutableData where TSnapshot : class
    {
        public abstract TSnapshot CurrentSnapshot
        {
            get;
        }
        public abstract void ClearSnapshotableData();
        /// <summary>
        /// DataChanged and ResetDataChanged are abstract, so each subclass decides how changes are
        /// tracked.
        /// </summary>
        public abstract bool DataChanged
        {
            get;
        }
        public abstract void ResetDataChanged();
        public bool LoadSnapshot(TSnapshot snapshot)
        {
            return false;
        }
    }
}
