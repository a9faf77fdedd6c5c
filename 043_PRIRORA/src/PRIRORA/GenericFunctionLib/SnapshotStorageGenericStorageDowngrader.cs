/*
 * Runs one downgrade element of type T per snapshot. The calls must come in order:
 * DowngradeStarts, any number of DowngradeMemento calls, then DowngradeEnds.
 */
using System.Collections.Generic;

namespace PRIRORA.GenericFunctionLib {
    public class SnapshotStorageGenericStorageDowngrader<T>: ISnapshotStorageGenericStorageDowngrader
        where T: ISnapshotStorageGenericStorageDowngraderElement, new() {
        private readonly Dictionary<ISnapshot, T> _downgraders = new Dictionary<ISnapshot, T>();

        public void DowngradeStarts(ISnapshot snapshot) {
            // Dictionary.Add throws if this snapshot has already started and not yet ended.
            _downgraders.Add(snapshot, new T());
        }

        public void DowngradeMemento(ISnapshot snapshot, int automationVersion,
            SnapshotStorageGenericStorage.SnapshotGenericStorageMemento memento) {
            // The indexer throws if DowngradeStarts was not called for this snapshot.
            _downgraders[snapshot].DowngradeMemento(automationVersion, memento);
        }

        public void DowngradeEnds(ISnapshot snapshot, int automationVersion,
            List<UpgradeDowngradeMetadata> upgradeDowngradeMetadata) {
            _downgraders[snapshot].DowngradeComplete(automationVersion, snapshot, upgradeDowngradeMetadata);
            // Removal lets the same snapshot be downgraded again later.
            _downgraders.Remove(snapshot);
        }
    }
}
