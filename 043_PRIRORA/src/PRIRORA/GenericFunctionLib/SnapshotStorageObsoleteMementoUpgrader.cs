using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib {
	/// <summary>
	/// Upgrader for the functions held in storages that don't do their own upgrades, ie: are
	/// <see cref="NoGenericStorage"/> or <see cref="BeforeLoadGenericStorage"/>.
	/// Note that any function that has such a storage cannot itself support automation upgrades:
	/// if it needs to upgrade, it shouldn't have one of those two storages.
	/// <br/>
	/// This is a simple class that just deletes any function memento to do with obsolete functions.
	/// This means that when the memento is restored to registered functions, that obsolete memento is ignored,
	/// and effectively 'upgrades' without the user needing to do anything.
	/// Because they're upgrading to not having the obsolete functions anymore.
	/// </summary>
	public static class SnapshotStorageObsoleteMementoUpgrader {
		/// <summary>
		/// A fresh instance is made for each snapshot upgrade. It gathers that snapshot's obsolete
		/// mementos and removes them all at the end.
		/// </summary>
		private class MementoRemover: ISnapshotStorageGenericStorageUpgraderElement {
			private List<SnapshotStorageGenericStorage.SnapshotGenericStorageMemento>? _mementosToRemove;

			public void UpgradeMemento(int automationVerion,
				SnapshotStorageGenericStorage.SnapshotGenericStorageMemento memento) {
				// The list is only created once a memento arrives, so a snapshot with no obsolete
				// mementos allocates nothing.
				_mementosToRemove ??= new List<SnapshotStorageGenericStorage.SnapshotGenericStorageMemento>();
				_mementosToRemove.Add(memento);
			}

			public void UpgradeComplete(int automationVersion, ISnapshot snapshot,
				List<UpgradeDowngradeMetadata> upgradeDowngradeMetadata) {
				if ((_mementosToRemove == null) || (_mementosToRemove.Count == 0)) {
					return;
				}

				// Removal is deferred to completion rather than done in UpgradeMemento, so the
				// snapshot's mementos are not changed while they are still being handed out one by
				// one.
				snapshot.RemoveList(_mementosToRemove);
			}
		}

		/// <summary>
		/// A single upgrader is shared by every registered obsolete name. It keeps separate state
		/// per snapshot, so all the names feed the same per-snapshot remover.
		/// </summary>
		private static readonly SnapshotStorageGenericStorageUpgrader<MementoRemover> MementoUpgrader;

		static SnapshotStorageObsoleteMementoUpgrader() {
			MementoUpgrader = new SnapshotStorageGenericStorageUpgrader<MementoRemover>();
		}

		/// <summary>
		/// Registers obsolete functions (by their old name) so that SS can upgrade any mementos
		/// that contain that name by quietly dropping those mementos.
		/// </summary>
		/// <param name="name">The name of the obsolete function</param>
		/// <param name="regularity">Optionally supply its original regularity here, otherwise use the one supplied
		/// in the <see cref="FunctionIdAttribute"/> on the function that's providing the generic storage</param>
		public static void RegisterObsoleteMemento(string name, AssignerRegularity? regularity = null) {
			// The name is registered for upgrade and then deprecated in the assigner. Both steps
			// are needed for old mementos to be dropped and the name to be retired.
			SnapshotStorageGenericStorage.RegisterUpgrader(MementoUpgrader, name, regularity);
			Assigner.TheAssigner.DeprecateFunctionName(name);
		}
	}
}
