using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor {
	// The manager of clients on the server (encapsulates the client collection and provides some SolraLor.Tagging interfaces).
	internal sealed class ClientManager : ISnapshotable<Tagging.GlobalTag[]>, Tagging.ILooksUpGlobalTags
	{
		private readonly ReaderWriterLockSlim _rootLocker = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);

		/// <summary>
		/// Supplies UIDs for new tags; the constructor falls back to a random generator when none
		/// is given.
		/// </summary>
		private readonly IGeneratesIntUids _globTagUIdGen;

		/// <summary>
		/// Holds every tag by UID; the UID list carries the order, and both must always hold the
		/// same set of UIDs.
		/// </summary>
		private Dictionary<int, Tagging.GlobalTag> _globTagsUidDict = new Dictionary<int, Tagging.GlobalTag>();

		private List<int> _globTagsUidList = new List<int>();

		private bool _dataChanged;

		// Constructors

		public ClientManager(Tagging.IGeneratesGlobalTagUids globTagUIdGen) {
			// The cast applies only when a generator is passed; a null argument gets the random
			// generator instead.
			_globTagUIdGen = (IGeneratesIntUids) globTagUIdGen ?? new RandomIntUidGenerator();
		}
		// Provide a list of global tags in order.

		public Tagging.GlobalTag[] Snapshot {
			get {
				// Reads the counts before the read lock is taken, so a concurrent writer can make
				// this check see a passing mismatch.
				PriroraAssert.Assert(_globTagsUidList.Count == _globTagsUidDict.Count);

				using (_rootLocker.Read()) {
					// Each list entry is a UID, and the helper uses it as a dictionary key, so the
					// array follows the list order.
					var globalTags = _globTagsUidList.Select( (Func<Int32, Tagging.GlobalTag>) GetClientAtCollectionIdx) .ToArray();
					PriroraAssert.Assert(globalTags.ForAll(tag => tag != null));

					return globalTags;
				}
			}
		}

		// Create and insert into the ordered collection of global tags a new client with specific name.

		public Tagging.GlobalTag AddClient(string globTagName, string globTagStrParams = "") {
			var nameMatcher = new ClientNameMatcher {globTagName = globTagName};
			// The name is checked only after the matcher is built, so a null name reaches the
			// assertion rather than failing earlier.
			PriroraAssert.Assert(!String.IsNullOrEmpty(nameMatcher.globTagName));

			Tagging.GlobalTag client;
			using (_rootLocker.Write()) {
				// Check: The client name is currently unused (client names must be unique).
				if (_globTagsUidDict.Values.Any(nameMatcher.Matches)) {
					return null; 
				}

				// The UID is generated inside the write lock so that no other add can take the
				// same value before it is stored.
				client = new Tagging.GlobalTag(GenerateUid(), nameMatcher.globTagName, globTagStrParams);
				_globTagsUidDict[client.Uid] = client;
				_globTagsUidList.Add(client.Uid);
			}
			// The change flag is set outside the lock and is not synchronised with other writers.
			DataChanged = true;

			return client;
		}
		// Remove client (if unambiguous).

		public bool RemoveClient(Tagging.GlobalTag gTag) {
			PriroraAssert.Assert( gTag != null );

			using (_rootLocker.Write()) {
				// Check: Not ambiguous.
				Tagging.GlobalTag globTag;
				// A tag is rejected if its UID is unknown or if the stored tag with that UID does
				// not equal it.
				if ( !_globTagsUidDict.TryGetValue(gTag.Uid, out globTag) || !gTag.Equals(globTag) )
					return false;

				if ( !_globTagsUidDict.Remove(gTag.Uid) || !_globTagsUidList.Remove(gTag.Uid) )
					PriroraAssert.Assert(false, "Global tag database corrupt (UIds)");
			}
			DataChanged = true;

			return true;
		}
		// Move client to specific location.

		public bool MoveClient(Tagging.GlobalTag gTag, int targetIdx) {
			PriroraAssert.Assert(gTag != null);

			using (_rootLocker.Write()) {
				// Check: Not ambiguous.
				Tagging.GlobalTag globTag;
				if ( !_globTagsUidDict.TryGetValue(gTag.Uid, out globTag) || !gTag.Equals(globTag) )
					return false;

				// Check: Active client not at the target location.
				var insertIdx = _globTagsUidList.IndexOf(gTag.Uid);
				// A move to the current position returns false and leaves the order untouched.
				if (insertIdx == targetIdx)
					return false;
				// The index applies after the tag has been removed, so a negative target or one at
				// or past the current count is rejected.
				if (targetIdx < 0 || targetIdx >= _globTagsUidList.Count)
					return false;

				// Move client.
				if ( insertIdx == -1 || !_globTagsUidList.Remove(gTag.Uid) )
					PriroraAssert.Assert(false,"Global tag database corrupt (UIds)");
				// The index applies after the tag has been removed, so with three tags the largest
				// valid target is 2.
				_globTagsUidList.Insert(targetIdx, gTag.Uid);
			}
			// Rebuilding groups top-level tags first again, so a move across that boundary is
			// undone.
			ResetSegregation();
			DataChanged = true;

			return true;
		}
		// Provide a client by name.

		public Tagging.GlobalTag GetByName(string globTagName) {
			var nameLookup = new ClientNameLookup {globTagName = globTagName};
			PriroraAssert.Assert(!String.IsNullOrEmpty(nameLookup.globTagName));

			using (_rootLocker.Read()) {
				return _globTagsUidDict.Values.FirstOrDefault(nameLookup.Matches);
			}
		}
		// Provide a client by UID.

		public Tagging.GlobalTag GetByUid(int globTagUid) {
			using (_rootLocker.Read()) {
				return _globTagsUidDict.TryGetValueOrDefault(globTagUid);
			}
		}
		// Provide a client by position in the ordered collection

		public Tagging.GlobalTag GetByIndex(int globTagIdx) {
			using (_rootLocker.Read()) {
				if ( globTagIdx >= 0 && globTagIdx < _globTagsUidList.Count ) {
					var globTagUid = _globTagsUidList[globTagIdx];
					// Looks up the dictionary directly, as the read lock is already held and the
					// lock is created without recursion.
					return _globTagsUidDict.TryGetValueOrDefault(globTagUid);
				}
				else
					return null;
			}
		}
		// Set the state of a client to top-level (or not).

		public bool SetTopLevel(Tagging.GlobalTag gTag, bool isTopLevel) {
			// The upgradeable lock lets the check and the write run with no other writer in
			// between.
			_rootLocker.EnterUpgradeableReadLock();
			try {
				Tagging.GlobalTag globTag;
				if ( !_globTagsUidDict.TryGetValue(gTag.Uid, out globTag) || !gTag.Equals(globTag) )
					return false;

				if (gTag.IsTopLevel == isTopLevel)
					return false;

				using (_rootLocker.Write()) {
					// Changes the flag on the tag that was passed in, which the check above shows
					// to equal the stored tag.
					gTag.IsTopLevel = isTopLevel;
				}
			} finally {
				_rootLocker.ExitUpgradeableReadLock();
			}
			ResetSegregation();
			DataChanged = true;

			return true;
		}

		// Helpers

		private int GenerateUid() {
			// Passes a copy of the current keys, so the generator can avoid UIDs that are in use.
			return _globTagUIdGen.GenerateNext( new HashSet<int>(_globTagsUidDict.Keys) );
		}

		// ISnapshotable<Tagging.GlobalTag[]> Members

		public bool DataChanged {
			get {
				return _dataChanged;
			}
			private set {
				_dataChanged = value;
			}
		}

		public void ResetDataChanged() {
			DataChanged = false;
		}

		public void ClearSnapshotableData() {
			using (_rootLocker.Write()) {
				// The change flag is not set here.
				_globTagsUidDict.Clear();
				_globTagsUidList.Clear();
			}
		}
		public Tagging.GlobalTag[] CurrentSnapshot {
			get {
				return Snapshot;
			}
		}
		public bool LoadSnapshot(Tagging.GlobalTag[] snapshot) {
			Dictionary<int, Tagging.GlobalTag> clientTagsUidDict;
			List<int> clientTagsUidList;

			try {
				// Duplicate UIDs or a null element make this throw, and the error is reported as
				// an invalid argument.
				clientTagsUidDict = snapshot.ToDictionary(q => q.Uid, q => q); 
				clientTagsUidList = snapshot.Select(q => q.Uid).ToList();
			} catch (Exception e) {
				throw new ArgumentException("Tags snapshot is invalid and so can not be loaded", nameof(snapshot), e);
			}

			using (_rootLocker.Write()) {
				_globTagsUidDict = clientTagsUidDict;
				_globTagsUidList = clientTagsUidList;
			}
			// A loaded snapshot is regrouped at once, with top-level tags before the rest.
			ResetSegregation();

			return true;
		}

		// Helpers

		private void ResetSegregation()
		{
			ApplySegregation(false, false);
		}
		// Apply specific information segregation (either a full view, or a modified view into which sticky tags are added).

		public bool ApplySegregation(bool onTop, bool onBottom) {
			_rootLocker.EnterUpgradeableReadLock();
			var changed = false;
			try {
				// Choose the active clients (appear in views).
				var globTagsNewUidList = new List<int>();
				// Grouping keeps the current relative order within each group unless a sort is
				// requested.
				var tagsViewSegs = _globTagsUidList.Select(GetClientByUid).GroupBy(q => q.IsTopLevel).ToArray();

				var tagsViewSegSticky = tagsViewSegs.FirstOrDefault(g => g.Key);
				if (tagsViewSegSticky != null) {
					// If the list should be sticky place the sticky clients first in lexicographical order.
					if (onTop)
						globTagsNewUidList.AddRange(tagsViewSegSticky.OrderBy(q => q.Name).Select(q => q.Uid));
					else
						globTagsNewUidList.AddRange(tagsViewSegSticky.Select(q => q.Uid));
				}

				var tagsViewSegRegular = tagsViewSegs.FirstOrDefault(g => !g.Key);
				if (tagsViewSegRegular != null) {
					// If requested place the regular clients last in lexicographical order.
					if (onBottom)
						globTagsNewUidList.AddRange(tagsViewSegRegular.OrderBy(q => q.Name).Select(q => q.Uid));
					else
						globTagsNewUidList.AddRange(tagsViewSegRegular.Select(q => q.Uid));
				}
				// Upgrades to a write lock only for the compare and swap, so readers can continue
				// while the new order is built.
				using (_rootLocker.Write()) {
					// Check: Only indicate change if the current ordering of the visible tags has really changed.
					if (!_globTagsUidList.SequenceEqual( globTagsNewUidList )) {
						_globTagsUidList = globTagsNewUidList;
						changed = true;
					}
				}
			} finally {
				_rootLocker.ExitUpgradeableReadLock();
			}
			// The OR keeps an earlier unsaved change from being cleared when this call changes
			// nothing.
			DataChanged |= changed;

			return changed;
		}

		// Helpers

		private Tagging.GlobalTag GetClientAtCollectionIdx(int idx) {
			return _globTagsUidDict[idx];
		}
		private Tagging.GlobalTag GetClientByUid(int globTagUid) {
			return _globTagsUidDict[globTagUid];
		}

		// Helper classes
		private sealed class ClientNameMatcher {
			public string globTagName;
			public bool Matches(Tagging.GlobalTag gTag) {
				return gTag.Name.Equals(globTagName);
			}
		}

		private sealed class ClientNameLookup {
			public string globTagName;
			public bool Matches(Tagging.GlobalTag gTag) {
				return gTag.Name.Equals(globTagName);
			}
		}
	}
}
