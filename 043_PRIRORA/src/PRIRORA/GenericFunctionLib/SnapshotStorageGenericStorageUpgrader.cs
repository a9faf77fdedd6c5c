/*
 * Runs one upgrade element of type T per snapshot. The calls must come in order: UpgradeStarts,
 * any number of UpgradeMemento calls, then UpgradeEnds.
 */
using System.Collections.Generic;

namespace PRIRORA.GenericFunctionLib {
    public class SnapshotStorageGenericStorageUpgrader<T>: ISnapshotStorageGenericStorageUpgrader
        where T: ISnapshotStorageGenericStorageUpgraderElement, new() {
        private readonly Dictionary<ISnapshot, T> _upgraders = new Dictionary<ISnapshot, T>();

        public void UpgradeStarts(ISnapshot snapshot) {
            // Dictionary.Add throws if this snapshot has already started and not yet ended.
            _upgraders.Add(snapshot, new T());
        }

        public void UpgradeMemento(ISnapshot snapshot, int automationVersion,
            SnapshotStorageGenericStorage.SnapshotGenericStorageMemento memento) {
            // The indexer throws if UpgradeStarts was not called for this snapshot.
            _upgraders[snapshot].UpgradeMemento(automationVersion, memento);
        }

        public void UpgradeEnds(ISnapshot snapshot, int automationVersion,
            List<UpgradeDowngradeMetadata> upgradeDowngradeMetadata) {
            _upgraders[snapshot].UpgradeComplete(automationVersion, snapshot, upgradeDowngradeMetadata);
            // Removal lets the same snapshot be upgraded again later.
            _upgraders.Remove(snapshot);
        }
    }
}
