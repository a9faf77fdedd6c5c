/*
 * Provides an ISnapshotable base whose LoadSnapshot always declines; subclasses supply the
 * snapshot and change-tracking members.
 */
namespace SolraLor
{
    using PRIRORA.SolraLor;

    internal abstract class NodeConverter<captionList> : ISnapshotable<captionList> where captionList : class
    {
        public abstract captionList CurrentSnapshot { get; }
        public abstract void ClearSnapshotableData();
        public abstract bool DataChanged { get; }
        public abstract void ResetDataChanged();

        protected NodeConverter() { }

        /// <summary>
        /// Always returns false and never reads snapshot, so no state is loaded through this
        /// method.
        /// </summary>
        public bool LoadSnapshot(captionList snapshot)
        {
            return false;
        }
    }
}
