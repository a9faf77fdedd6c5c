/*
 * Keeps the global tags in a dictionary keyed by integer Uid plus a list of Uids that fixes their
 * display order, with one reader-writer lock guarding both. Adds, removes, moves and top-level
 * changes run under the lock, and moves and top-level changes then call RegroupTags so top-level
 * tags stay ahead of the rest. Each change that alters data sets DataChanged until
 * ResetDataChanged clears it. A snapshot is the tags as an array in display order, and loading one
 * replaces both collections and regroups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.UtilsLib;

namespace SolraLor {
    internal sealed class GlobalTagDatabase : ISnapshotable<GlobalTag[]>, IHasMutableData, ILooksUpGlobalTags
    {
        private readonly IGeneratesIntUids uidGenerator;
        
        private readonly ReaderWriterLockSlim tagsLock = new ReaderWriterLockSlim();

        /// <summary>
        /// Uid to tag; must hold exactly the Uids listed in tagOrder, which the Tags getter checks
        /// by comparing counts.
        /// </summary>
        private Dictionary<int, GlobalTag> tagsByUid = new Dictionary<int, GlobalTag>();
        /// <summary>
        /// Display order as Uids; after any regroup all top-level tags come first.
        /// </summary>
        private List<int> tagOrder = new List<int>();
        
        public GlobalTagDatabase(IGeneratesGlobalTagUids uidGenerator)
        {
            IGeneratesIntUids generator = uidGenerator;
            this.uidGenerator = generator ?? new RandomIntUidGenerator();
        }

        public GlobalTag[] Tags {
            get {
                PriroraAssert.Assert(tagOrder.Count == tagsByUid.Count);
                using (tagsLock.Read()) {
                    var snapshot = (from uid in tagOrder select tagsByUid[uid]).ToArray();
                    PriroraAssert.Assert(PriroraAssert.ForAll(snapshot, m => m != null));
                    return snapshot;
                }
            }
        }

        /// <summary>
        /// Returns null and changes nothing when a tag of the same name already exists; names are
        /// compared with String.Equals, so case matters.
        /// </summary>
        public GlobalTag AddTag(string name, string description = "")
        {
            PriroraAssert.Assert(!String.IsNullOrEmpty(name));

            GlobalTag node;
            using (tagsLock.Write()) {
                if (tagsByUid.Values.Any(m => m.Name.Equals(name))) {
                    return null;
                }

                // The generator is given the set of Uids in use, and no regroup follows, so the
                // new tag simply goes to the end of the order.
                node = new GlobalTag(GenerateUid(), name, description);
                tagsByUid[node.Uid] = node;
                tagOrder.Add(node.Uid);
            }
            DataChanged = true;

            return node;
        }

        /// <summary>
        /// Succeeds only when a stored tag has the same Uid and Equals the given one; otherwise
        /// returns false and leaves the data as it was.
        /// </summary>
        public bool RemoveTag(GlobalTag tag)
        {
            PriroraAssert.Assert(tag != null);

            using (tagsLock.Write()) {
                GlobalTag node;
                if (!tagsByUid.TryGetValue(tag.Uid, out node) || !tag.Equals(node)) {
                    return false;
                }

                if (!tagsByUid.Remove(tag.Uid) || !tagOrder.Remove(tag.Uid)) {
                    PriroraAssert.Assert(false, "Global tag database corrupt (UIds)");
                }
            }
            DataChanged = true;

            return true;
        }

        /// <summary>
        /// Returns false for an unknown tag, for the tag's current position, or for an index
        /// outside 0 to Count-1. The Uid is removed and then inserted into the shortened list, so
        /// it ends at newIndex: moving A to 2 in [A,B,C] gives [B,C], then [B,C,A].
        /// </summary>
        public bool MoveTag(GlobalTag tag, int newIndex)
        {
            PriroraAssert.Assert(tag != null);

            using (tagsLock.Write()) {
                GlobalTag node;
                if (!tagsByUid.TryGetValue(tag.Uid, out node) || !tag.Equals(node)) {
                    return false;
                }

                var oldIndex = tagOrder.IndexOf(tag.Uid);
                if (oldIndex == newIndex) {
                    return false;
                }

                if (newIndex < 0 || newIndex >= tagOrder.Count) {
                    return false;
                }
                if (oldIndex == -1 || (!tagOrder.Remove(tag.Uid))) {
                    PriroraAssert.Assert(false, "Global tag database corrupt (UIds)");
                }
                tagOrder.Insert(newIndex, tag.Uid);
            }
            // Regrouping can shift the tag again, as a tag that is not top-level moved ahead of
            // top-level ones goes back behind them, yet true is still returned.
            RegroupTags();
            DataChanged = true;

            return true;
        }

        /// <summary>
        /// Scans the dictionary values, not the display order, and returns the first tag with an
        /// equal name, or null.
        /// </summary>
        public GlobalTag GetByName(string name)
        {
            PriroraAssert.Assert(!String.IsNullOrEmpty(name));

            using (tagsLock.Read()) {
                return tagsByUid.Values.FirstOrDefault(m => m.Name.Equals(name));
            }
        }

        /// <inheritdoc />
        public GlobalTag GetByUid(int uid)
        {
            using (tagsLock.Read()) {
                return tagsByUid.TryGetValueOrDefault(uid, null);
            }
        }

        public GlobalTag GetByIndex(int index)
        {
            using (tagsLock.Read()) {
                if (index >= 0 && index < tagOrder.Count) {
                    var uid = tagOrder[index];
                    return tagsByUid.TryGetValueOrDefault(uid, null);
                }
                return null;
            }
        }

        public bool SetTopLevel(GlobalTag tag, bool isTopLevel)
        {
            // The upgradeable read lock lets the checks run alongside other readers and upgrades
            // to the write lock only for the change itself.
            tagsLock.EnterUpgradeableReadLock();
            try
            {
                GlobalTag node;
                if (!tagsByUid.TryGetValue(tag.Uid, out node) || !tag.Equals(node)) {
                    return false;
                }
                
                // An unchanged flag returns false, so no regroup runs and DataChanged is not set.
                if (tag.IsTopLevel == isTopLevel) {
                    return false;
                }

                using (tagsLock.Write()) {
                    tag.IsTopLevel = isTopLevel;
                }
            }
            finally
            {
                tagsLock.ExitUpgradeableReadLock();
            }
            RegroupTags();
            DataChanged = true;

            return true;
        }
        
        private int GenerateUid() {
            return uidGenerator.GenerateNext(new HashSet<int>(tagsByUid.Keys));
        }

        public bool DataChanged { 
            get {
                return dataChanged;
            }
            private set {
                dataChanged = value;
            }
        }

        public void ResetDataChanged() {
            DataChanged = false;
        }

        bool dataChanged;
        /// <summary>
        /// Empties both collections but leaves DataChanged as it was.
        /// </summary>
        public void ClearSnapshotableData() {
            using (tagsLock.Write()) {
                tagsByUid.Clear();
                tagOrder.Clear();
            }
        }

        public GlobalTag[] CurrentSnapshot {
            get {
                return Tags;
            }
        }

        /// <summary>
        /// Both collections are built before the lock is taken, so a null snapshot, a null entry or
        /// a repeated Uid throws an ArgumentException and the current tags stay in place.
        /// </summary>
        public bool LoadSnapshot(GlobalTag[] snapshot)
        {
            Dictionary<int, GlobalTag> nodesDict;
            List<int> structure;
            try {
                nodesDict = snapshot.ToDictionary(m => m.Uid, m => m);
                structure = snapshot.Select(m => m.Uid).ToList();
            }
            catch (Exception ex) {
                throw new ArgumentException("Tags snapshot is invalid and so can not be loaded", "snapshot", ex);
            }

            using (tagsLock.Write()) {
                tagsByUid = nodesDict;
                tagOrder = structure;
            }
            // Puts top-level tags first; DataChanged is set here only if that changes the order
            // taken from the snapshot.
            RegroupTags();

            return true;
        }

        private void RegroupTags() {
            SortTags(false, false);
        }
        /// <summary>
        /// Rebuilds the order as all top-level tags followed by all others, each group sorted by
        /// name when its flag is set and otherwise kept in its current relative order. With order
        /// [5,7,9], only 7 top-level and no sorting, the result is [7,5,9].
        /// </summary>
        public bool SortTags(bool sortTopLevelByName, bool sortOthersByName)
        {
            tagsLock.EnterUpgradeableReadLock();
            bool changed = false;
            try
            {
                var newStructure = new List<int>();

                // GroupBy keeps the first-seen order within each group, which is what keeps the
                // relative order when not sorting by name.
                var groups = (from node in tagOrder
                               select tagsByUid[node]).GroupBy(m => m.IsTopLevel).ToArray();

                var visibleNodes = groups.FirstOrDefault(m => m.Key == true);
                if (visibleNodes != null) {
                    if (sortTopLevelByName) {
                        newStructure.AddRange((from node in visibleNodes orderby node.Name select node.Uid));
                    }
                    else {
                        newStructure.AddRange(visibleNodes.Select(m => m.Uid));
                    }
                }

                var invisibleNodes = groups.FirstOrDefault(m => m.Key == false);
                if (invisibleNodes != null) {
                    if (sortOthersByName) {
                        newStructure.AddRange((from node in invisibleNodes orderby node.Name select node.Uid));
                    }
                    else {
                        newStructure.AddRange(invisibleNodes.Select(m => m.Uid));
                    }
                }

                // The order is swapped only if it differs, so the return value and DataChanged
                // report real reordering only.
                using (tagsLock.Write()) {
                    if (!tagOrder.SequenceEqual(newStructure)) {
                        tagOrder = newStructure;
                        changed = true;
                    }
                }
            }
            finally
            {
                tagsLock.ExitUpgradeableReadLock();
            }
            DataChanged |= changed;

            return changed;
        }
    }
}
