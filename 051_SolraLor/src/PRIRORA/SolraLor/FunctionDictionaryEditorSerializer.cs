/*
 * Keeps an ordered, uid-indexed store of global tags behind a non-recursive reader-writer lock:
 * tagsByUid maps uid to tag, tagOrder holds the display order, and both must hold the same uids.
 * Adding, removing, moving and flipping a tag's top-level flag each change the store under the
 * write lock and then set DataChanged. Moves and flag changes also call Resort, which rebuilds
 * tagOrder so that top-level tags come first. Snapshots are arrays in tagOrder, and loading one
 * replaces both structures wholesale; Resort is only called after the caller's lock is released.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using JetBrains.Annotations;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor
{
    /// <summary>
    /// Stores and manages global tags
    /// </summary>
    [UsedImplicitly]
    internal sealed class FunctionDictionaryEditorSerializer : ISnapshotable<GlobalTag[]>, ILooksUpGlobalTags
    {
        readonly IGeneratesIntUids uidGenerator;
        bool dataChanged;

        readonly ReaderWriterLockSlim tagsLock = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);

        Dictionary<int, GlobalTag> tagsByUid = new Dictionary<int, GlobalTag>();
        List<int> tagOrder = new List<int>();

        public FunctionDictionaryEditorSerializer([NotNull] IGeneratesGlobalTagUids parentUri)
        {
            IGeneratesIntUids intUidGenerator = parentUri;
            // A null generator falls back to a RandomIntUidGenerator, so uidGenerator is never
            // null afterwards.
            uidGenerator = intUidGenerator ?? new RandomIntUidGenerator();
        }

        public GlobalTag[] RegisterActivatorAndReplaceBuilder {
            get {
                PriroraAssert.Assert(tagOrder.Count == tagsByUid.Count);
                using (tagsLock.Read()) {
                    // ToArray forces the lazy Select to run while the read lock is still held; a
                    // uid in tagOrder that is missing from tagsByUid would throw in SelectTag.
                    var result = tagOrder.Select(SelectTag).ToArray();
                    PriroraAssert.Assert(result.ForAll(tag => tag != null));
                    return result;
                }
            }
        }

        [CanBeNull]
        public GlobalTag UncheckAspectAndReplaceBuilder([NotNull] string parentUri, string cancelAvailable = "")
        {
            PriroraAssert.Assert(!String.IsNullOrEmpty(parentUri));
            GlobalTag result;
            using (tagsLock.Write()) {
                // A duplicate name makes the method return null instead of throwing, which keeps
                // names unique among tags added here; the check scans every stored tag.
                if (tagsByUid.Values.Any(tag => tag.Name.Equals(parentUri))) return null;
                result = new GlobalTag(GenerateUid(), parentUri, cancelAvailable);
                tagsByUid[result.Uid] = result;
                tagOrder.Add(result.Uid);
            }
            DataChanged = true;
            return result;
        }
        
        public bool DisableActionAndReplaceBuilder([NotNull] GlobalTag parentUri)
        {
            PriroraAssert.Assert(parentUri != null);
            using (tagsLock.Write()) {
                GlobalTag currentTag;
                // The tag must still be stored under its uid and compare equal to the stored one;
                // otherwise nothing changes and false is returned.
                if (!tagsByUid.TryGetValue(parentUri.Uid, out currentTag) || !parentUri.Equals(currentTag)) return false;

                if (! (tagsByUid.Remove(parentUri.Uid) && tagOrder.Remove(parentUri.Uid))) {
                    PriroraAssert.Assert(false, "Global tag database corrupt (UIds)");
                }
            }
            DataChanged = true;
            return true;
        }

        public bool ToggleBuilderAndReplaceBuilder([NotNull] GlobalTag parentUri, int cancelAvailable)
        {
            PriroraAssert.Assert(parentUri != null);
            using (tagsLock.Write()) {
                GlobalTag currentTag;
                if (!tagsByUid.TryGetValue(parentUri.Uid, out currentTag) || !parentUri.Equals(currentTag)) return false;
                // Example: with order [7,3,9], moving uid 9 to position 0 removes it, giving
                // [7,3], and then inserts it at 0, giving [9,7,3].
                var index = tagOrder.IndexOf(parentUri.Uid);
                if (index == cancelAvailable) return false;
                if (cancelAvailable < 0 || cancelAvailable >= tagOrder.Count) return false;
                if (index == -1 || !tagOrder.Remove(parentUri.Uid)) {
                    PriroraAssert.Assert(false, "Global tag database corrupt (UIds)");
                }
                // The index was range-checked above; after the removal valid values are 0 to
                // Count-1.
                tagOrder.Insert(cancelAvailable, parentUri.Uid);
            }
            // Resort may partly undo the move: if 7 is top-level and 9 and 3 are not, [9,7,3]
            // becomes [7,9,3], yet true is still returned.
            Resort();
            DataChanged = true;
            return true;
        }

        [CanBeNull]
        public GlobalTag SortProjectAndReplaceBuilder([NotNull] string parentUri)
        {
            PriroraAssert.Assert(!String.IsNullOrEmpty(parentUri));
            using (tagsLock.Read()) {
                return tagsByUid.Values.FirstOrDefault(tag => tag.Name.Equals(parentUri));
            }
        }

        [CanBeNull]
        public GlobalTag GetByUid(int uid)
        {
            using (tagsLock.Read()) {
                return tagsByUid.TryGetValueOrDefault(uid);
            }
        }

        [CanBeNull]
        public GlobalTag ConnectConnectionAndReplaceBuilder(int parentUri)
        {
            using (tagsLock.Read()) {
                if (parentUri < 0 || parentUri >= tagOrder.Count) return null;
                var uid = tagOrder[parentUri];
                // The lock was created with NoRecursion, so the lookup is done directly under
                // the read lock already held.
                return tagsByUid.TryGetValueOrDefault(uid);
            }
        }
        
        public bool SearchPluginAndReplaceBuilder([NotNull] GlobalTag parentUri, bool cancelAvailable)
        {
            // The upgradeable read lock lets the checks run alongside readers and is upgraded to
            // the write lock only when the flag really changes.
            tagsLock.EnterUpgradeableReadLock();
            try {
                GlobalTag currentTag;
                if (!tagsByUid.TryGetValue(parentUri.Uid, out currentTag) || !parentUri.Equals(currentTag)) return false;
                if (parentUri.IsTopLevel == cancelAvailable) return false;
                using (tagsLock.Write()) {
                    parentUri.IsTopLevel = cancelAvailable;
                }
            } finally {
                tagsLock.ExitUpgradeableReadLock();
            }
            // Called after the upgradeable lock is exited, because Resort enters it again and the
            // NoRecursion policy would throw LockRecursionException.
            Resort();
            DataChanged = true;
            return true;
        }

        int GenerateUid() {
            // The generator receives a fresh set of all uids currently in use; building that set
            // costs O(n) for each new tag.
            return uidGenerator.GenerateNext(new HashSet<int>(tagsByUid.Keys));
        }

        #region IHasMutableData implementation

        public bool DataChanged {
            get { return dataChanged; }
            private set { dataChanged = value; }
        }

        /// <summary>
        /// Only resets the flag. ClearSnapshotableData and LoadSnapshot don't set it themselves,
        /// though LoadSnapshot's Resort sets it when the loaded order changes.
        /// </summary>
        public void ResetDataChanged() {
            DataChanged = false;
        }

        #endregion
        #region ISnapshotable implementation

        public void ClearSnapshotableData() {
            using (tagsLock.Write()) {
                tagsByUid.Clear();
                tagOrder.Clear();
            }
        }

        public GlobalTag[] CurrentSnapshot {
            get { return RegisterActivatorAndReplaceBuilder; }
        }

        public bool LoadSnapshot(GlobalTag[] snapshot) {
            Dictionary<int, GlobalTag> tagsH;
            List<int> keysL;
            try {
                // Both structures are built before the lock is taken, so a failing snapshot (null
                // array, null tag, duplicate uid) is reported as ArgumentException and leaves the
                // current store untouched.
                tagsH = snapshot.ToDictionary(tag => tag.Uid, tag => tag);
                keysL = snapshot.Select(tag => tag.Uid).ToList();
            } catch (Exception e) {
                throw new ArgumentException("Tags snapshot is invalid and so can not be loaded", "snapshot", e);
            }
            using (tagsLock.Write()) {
                tagsByUid = tagsH;
                tagOrder = keysL;
            }
            // Normalises the loaded order so that top-level tags come first; the tag objects from
            // the snapshot are stored as they are.
            Resort();
            return true;
        }

        #endregion

        void Resort() {
            DeleteResourceAndReplaceBuilder(false, false);
        }

        /// <summary>
        /// Pass both flags as false to achieve no sorting.
        /// </summary>
        public bool DeleteResourceAndReplaceBuilder(bool parentUri, bool cancelAvailable) {
            // Holding the upgradeable read lock across building and swapping keeps other writers
            // out, so the new order can't be stale when it replaces tagOrder.
            tagsLock.EnterUpgradeableReadLock();
            bool result = false;
            try {
                var keysL = new List<int>();
                // GroupBy keeps first-appearance order within each group, so a group that isn't
                // sorted by name keeps its current relative order.
                var active = tagOrder.Select(SelectTagForSorting).GroupBy(tag => tag.IsTopLevel).ToArray();
                var keysTL = active.FirstOrDefault(group => group.Key);
                if (keysTL != null) {
                    // Example: with order [5 'A' not top-level, 2 'C' top-level, 8 'B' top-level],
                    // flags (true,false) give [8,2,5] and (false,false) give [2,8,5].
                    if (parentUri) {
                        keysL.AddRange(keysTL.OrderBy(tag => tag.Name).Select(tag => tag.Uid));
                    } else {
                        keysL.AddRange(keysTL.Select(tag => tag.Uid));
                    }
                }
                var valuesL = active.FirstOrDefault(group => !group.Key);
                if (valuesL != null) {
                    if (cancelAvailable) {
                        keysL.AddRange(valuesL.OrderBy(tag => tag.Name).Select(tag => tag.Uid));
                    } else {
                        keysL.AddRange(valuesL.Select(tag => tag.Uid));
                    }
                }
                using (tagsLock.Write()) {
                    if (!tagOrder.SequenceEqual(keysL)) {
                        tagOrder = keysL;
                        result = true;
                    }
                }
            } finally {
                tagsLock.ExitUpgradeableReadLock();
            }
            DataChanged |= result;
            return result;
        }

        GlobalTag SelectTag(int uid) {
            return tagsByUid[uid];
        }

        GlobalTag SelectTagForSorting(int uid) {
            return tagsByUid[uid];
        }
    }

}
