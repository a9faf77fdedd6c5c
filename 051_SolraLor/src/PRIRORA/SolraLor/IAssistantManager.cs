/*
 * Declares abstract bases that satisfy several interfaces with fixed or refusing behaviour,
 * leaving only a few members for subclasses. Id generation and labeller lookup throw
 * NotSupportedException, names and labels are always empty, and loading a snapshot always reports
 * failure.
 */
using PRIRORA.NetworkTypes;
using System.Collections.Generic;

namespace PRIRORA.SolraLor {
    internal abstract class AssistantTree : IGeneratesIntUids {
        protected AssistantTree() { }
        int IGeneratesIntUids.GenerateNext(HashSet<int> idSet) { throw new System.NotSupportedException(); }
    }
    internal abstract class MethodEventArgs : INameable {
        public abstract event System.EventHandler<NameChangedEventArgs> NameChanged;
        protected MethodEventArgs() { }
        /// <summary>
        /// Assignments are discarded, so reading the name back after a set still gives an empty
        /// string.
        /// </summary>
        public string Name { get { return string.Empty; } set { } }
    }
    internal abstract class OutlineResolver : IProvidesFormatLabellers {
        protected OutlineResolver() { }
        ILabelsFormat IProvidesFormatLabellers.GetLabellerForFormat(FormatId formatId) { throw new System.NotSupportedException(); }
    }
    internal abstract class ClientManager<TSnap> : ISnapshotable<TSnap>, ISnapshotable, IHasMutableData where TSnap : class {
        protected ClientManager() { }
        /// <summary>
        /// Always returns false without reading the snapshot; only the abstract members here vary
        /// by subclass.
        /// </summary>
        public bool LoadSnapshot(TSnap snapshot) { return false; }
        public abstract TSnap CurrentSnapshot { get; }
        public abstract void ClearSnapshotableData();
        public abstract bool DataChanged { get; }
        public abstract void ResetDataChanged();
    }
    internal abstract class ControlEditor : ILabelsFormat {
        protected ControlEditor() { }
        public string FormatLabel { get { return string.Empty; } }
        public string[] ComponentLabels { get { return new string[0]; } }
        public string[] ComponentFullLabels { get { return new string[0]; } }
    }
}
