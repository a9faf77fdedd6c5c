/*
 * Generic snapshot base for reference types that leaves capture, clearing and change tracking to
 * subclasses.
 */
using PRIRORA.SolraLor;

namespace SolraLor
{
    internal abstract class ToolbarProviderEditorSerializer<TToolbarProviderEditorSerializer> : ISnapshotable<TToolbarProviderEditorSerializer>
        where TToolbarProviderEditorSerializer : class
    {
        protected ToolbarProviderEditorSerializer()
        { }

        public abstract TToolbarProviderEditorSerializer CurrentSnapshot { get; }

        /// <summary>
        /// Ignores the snapshot it is given and reports false, so no load ever succeeds here.
        /// </summary>
        public bool LoadSnapshot(TToolbarProviderEditorSerializer snapshot)
        {
            return false;
        }

        public abstract void ClearSnapshotableData();

        public abstract bool DataChanged { get; }
        public abstract void ResetDataChanged();
    }
}
