/*
 * Abstract base that leaves the snapshot and change-tracking members for subclasses to supply.
 * Only snapshot loading has a body here.
 */
namespace SolraLor
{
    using PRIRORA.SolraLor;
    using PRIRORA.UtilsLib;
    
    
    internal abstract class EditorInfoConditionSet<TSnapshot> : PRIRORA.SolraLor.ISnapshotable<TSnapshot>, PRIRORA.SolraLor.ISnapshotable, PRIRORA.SolraLor.IHasMutableData
       where TSnapshot : class
    {
        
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
        
        protected EditorInfoConditionSet()
        {
        }
        
        /// <summary>
        /// Ignores the given snapshot and always returns false, so callers see every load as not
        /// applied.
        /// </summary>
        public bool LoadSnapshot(TSnapshot snapshot)
        {
            return false;
        }
    }
}
