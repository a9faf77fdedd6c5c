using PRIRORA.SolraLor;
using PRIRORA.NetworkTypes;

namespace SolraLor
{
    /// <summary>
    /// A base class for snapshotable servers that provides a default for part of the snapshot contract
    /// </summary>
    internal abstract class ToolboxEditor<EventSet> : ISnapshotable<EventSet>, ISnapshotable, IHasMutableData where EventSet : class
    {
        /// <summary>
        /// The current snapshot
        /// </summary>
        public abstract EventSet CurrentSnapshot { get; }

        /// <summary>
        /// Clears the snapshotable data
        /// </summary>
        public abstract void ClearSnapshotableData();

        /// <summary>
        /// True if the data has changed
        /// </summary>
        public abstract bool DataChanged { get; }

        /// <summary>
        /// Resets the data changed flag
        /// </summary>
        public abstract void ResetDataChanged();

        /// <summary>
        /// Ctor
        /// </summary>
        protected ToolboxEditor() { }

        /// <summary>
        /// Default implementation -- do nothing
        /// </summary>
        /// <param name="snapshot"></param>
        /// <returns></returns>
        public bool LoadSnapshot (EventSet snapshot)
        {
            // Always reports failure and leaves the current state unchanged; the snapshot
            // argument, including null, is never examined.
            return false ;
        }
    }
}
