using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    // Contracts of the snapshot and dynamic-automation system. The program that stores and recalls
    // snapshots hands its objects in through these; the generic storages call only the members below.

    /// <summary>
    /// How a snapshottable stores its value into a snapshot.
    /// </summary>
    public enum StoreMode
    {
        StoreNewCurrent,
        StoreNewAll,
        StoreNewAllOrDefault,
        StoreUpdateCurrent,
        StoreChangesFromCurrent,
        StoreModifyAbs,
        StoreModifyRel,
        StoreModifyCurAbs,
    }

    /// <summary>
    /// What a pending change is measured against.
    /// </summary>
    public enum PendingChangesMode
    {
        FromInitValue,
        FromCurrentSnapshot,
    }

    /// <summary>
    /// Direction of a memento version change.
    /// </summary>
    public enum UpgradeDowngrade
    {
        Upgrade,
        Downgrade,
    }

    /// <summary>
    /// How a function moves to its recalled value in a crossfade.
    /// </summary>
    public enum TransitionStyle
    {
        SwitchAt,
        PercentageFade,
    }

    /// <summary>
    /// A snapshot: the mementos of the functions stored in it.
    /// </summary>
    public interface ISnapshot
    {
        void Add(ISnapshotMemento memento);

        void RemoveList(IEnumerable<ISnapshotMemento> mementos);
    }

    /// <summary>
    /// One function's stored value in a snapshot.
    /// </summary>
    public interface ISnapshotMemento
    {
    }

    /// <summary>
    /// Decides which functions take part in a store or a recall.
    /// </summary>
    public interface ISnapshotFilter
    {
        bool Store(int regular, AssignerRegularity regularity, AutoSection autoSection);

        bool Recall(int regular, AssignerRegularity regularity, AutoSection autoSection);
    }

    /// <summary>
    /// Collects the storages that move to their recalled values during a crossfade.
    /// </summary>
    public interface ISnapshotCrossfadeCollection
    {
        void Add(AssignerRegularity regularity, int regular, AutoSection autoSection, SnapshotStorageGenericStorage storage, TransitionStyle transitionStyle);
    }

    /// <summary>
    /// What the snapshot system does with a storage that takes part in snapshots.
    /// </summary>
    public interface ISnapshottable
    {
        void ClearCurrentMemento();

        void ClearEditMemento();

        void StoreInSnapshot(ISnapshot snapshot, StoreMode storeMode, ISnapshotFilter filter);

        void PendingChanges(ref bool changes, ISnapshotFilter filter, PendingChangesMode mode);

        void PrepareForFire(int threadId);

        void Fire();

        void FireToCrossfade(ISnapshotCrossfadeCollection crossfadeCollection, SnapshotFilterArgs filterArgs);

        void FireEditMemento();

        void SetFilter(ISnapshotFilter filter, FilterSetMode mode, SnapshotFilterArgs filterArgs);
    }

    /// <summary>
    /// The dynamic-automation record of one storage.
    /// </summary>
    public interface IAutomatedEntity
    {
        void EnterReplay();

        void EnterWrite();

        bool InWrite();

        void AddEvent(ValueEventArgs value, bool fromPlayback);

        bool SnapModeCurrentlyActive();

        bool WriteOnTouchCurrentlyActive();
    }

    /// <summary>
    /// Builds the automation records of the storages that are automated.
    /// </summary>
    public interface IGenericStorageAutomator
    {
        int PlaybackThreadId { get; }

        bool RegularityShouldBeAutomatedByDefault(AssignerRegularity regularity);

        bool AutoSectionShouldBeAutomatedByDefault(AutoSection autoSection);

        IAutomatedEntity BuildAutomatedEntity(SnapshotStorageGenericStorage storage);
    }

    public interface ISnapshotStorageGenericStorageUpgrader
    {
        void UpgradeStarts(ISnapshot snapshot);

        void UpgradeMemento(ISnapshot snapshot, int automationVersion, SnapshotStorageGenericStorage.SnapshotGenericStorageMemento memento);

        void UpgradeEnds(ISnapshot snapshot, int automationVersion, List<UpgradeDowngradeMetadata> upgradeDowngradeMetadata);
    }

    public interface ISnapshotStorageGenericStorageUpgraderElement
    {
        void UpgradeMemento(int automationVersion, SnapshotStorageGenericStorage.SnapshotGenericStorageMemento memento);

        void UpgradeComplete(int automationVersion, ISnapshot snapshot, List<UpgradeDowngradeMetadata> upgradeDowngradeMetadata);
    }

    public interface ISnapshotStorageGenericStorageDowngrader
    {
        void DowngradeStarts(ISnapshot snapshot);

        void DowngradeMemento(ISnapshot snapshot, int automationVersion, SnapshotStorageGenericStorage.SnapshotGenericStorageMemento memento);

        void DowngradeEnds(ISnapshot snapshot, int automationVersion, List<UpgradeDowngradeMetadata> upgradeDowngradeMetadata);
    }

    public interface ISnapshotStorageGenericStorageDowngraderElement
    {
        void DowngradeMemento(int automationVersion, SnapshotStorageGenericStorage.SnapshotGenericStorageMemento memento);

        void DowngradeComplete(int automationVersion, ISnapshot snapshot, List<UpgradeDowngradeMetadata> upgradeDowngradeMetadata);
    }

    /// <summary>
    /// A storage that scales real values between two ends (for fades and trims).
    /// </summary>
    public interface IScalesRealFunctionValues
    {
        double ScaleValue(double originalStartValue, double originalEndValue, double scaleFraction = 1, double? newStartValue = null);
    }

    /// <summary>
    /// A grouping whose master level can lock its slaves out.
    /// </summary>
    public interface IHasMasterLevelGroupLockout
    {
        MasterLevelGroupLockout MasterLevelGroupLockout { get; }
    }

    /// <summary>
    /// A slave function that can ask to be auto-nulled rather than follow its master's changes.
    /// </summary>
    public interface ICanRequestAutoNullAsSlave
    {
        bool AutoNullToCancelMasterChanges { get; }
    }

    /// <summary>
    /// Hands out the memento file storage of a storage category.
    /// </summary>
    public interface IMementoFileStorageProvider
    {
        MementoFileStorage GetMementoFileStorage(string storageCategoryName);
    }
}
