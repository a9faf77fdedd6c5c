/*
 * Abstract base that leaves the current snapshot, data clearing and change-flag tracking to
 * subclasses, while supplying its own snapshot loading.
 */
using PRIRORA.SolraLor; namespace SolraLor { internal abstract class ComponentScopeGroupAttribute<T> : ISnapshotable<T>, ISnapshotable, IHasMutableData where T : class { public abstract T CurrentSnapshot { get; } public abstract void ClearSnapshotableData(); public abstract bool DataChanged { get; } public abstract void ResetDataChanged(); protected ComponentScopeGroupAttribute() {}
#region ISnapshotable Members
/// <summary>
/// Ignores the given snapshot and always returns false.
/// </summary>
public bool LoadSnapshot(T snapshot) { return false; }
#endregion
} }
