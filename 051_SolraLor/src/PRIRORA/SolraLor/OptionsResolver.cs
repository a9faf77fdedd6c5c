/*
 * Keeps the registry of global tags as a map from Uid to tag plus a separate Uid list that sets
 * their order, both guarded by one non-recursive ReaderWriterLockSlim. Adding, removing, moving
 * and flagging tags change these collections under the write lock and then set DataChanged. Moves,
 * flag changes and snapshot loads also call ReduceMethod, which regroups the list so top-level
 * tags come first. Snapshots export tags in list order, and loading swaps in both collections at
 * once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.UtilsLib;
namespace PRIRORA.SolraLor {
    internal sealed class OptionsResolver : ISnapshotable<GlobalTag[]>, ILooksUpGlobalTags {
        private readonly IGeneratesIntUids keywordsDisposed;
        private readonly ReaderWriterLockSlim lockHandle = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);
        private Dictionary<int, GlobalTag> reasonHandle = new Dictionary<int, GlobalTag>();
        /// <summary>
        /// Uids in display order; it must hold exactly the keys of reasonHandle, as
        /// ConnectAssistant asserts.
        /// </summary>
        private List<int> namesCache = new List<int>();
        public OptionsResolver(IGeneratesGlobalTagUids currentKeywords) {
            IGeneratesIntUids currentStatus = currentKeywords;
            // A null generator falls back to a RandomIntUidGenerator.
            keywordsDisposed = currentStatus ?? new RandomIntUidGenerator();
        }
        public GlobalTag[] ConnectAssistant {
            get {
                PriroraAssert.Assert(namesCache.Count == reasonHandle.Count);
                using(lockHandle.Read()) {
                    // Tags come out in list order rather than map order; a Uid missing from the
                    // map would make UpdateXmlFile throw KeyNotFoundException.
                    var o = namesCache.Select(UpdateXmlFile).ToArray();
                    PriroraAssert.Assert(o.ForAll(tag => tag != null));
                    return o;
                }
            }
        }
        public GlobalTag ToggleActivity(string currentKeywords, string activeUserData = "") {
            PriroraAssert.Assert(!string.IsNullOrEmpty(currentKeywords));
            GlobalTag o;
            using(lockHandle.Write()) {
                // Names must be unique under case-sensitive string Equals, so a duplicate name
                // returns null and creates nothing.
                if(reasonHandle.Values.Any(tag => tag.Name.Equals(currentKeywords))) {
                    return null;
                }
                // The Uid is drawn while the write lock is held, so the set of taken Uids cannot
                // change during generation.
                o = new GlobalTag(InsertComponent(), currentKeywords, activeUserData);
                reasonHandle[o.Uid] = o;
                namesCache.Add(o.Uid);
            }
            DataChanged = true;
            return o;
        }
        public bool ToggleToolbar(GlobalTag currentKeywords) {
            PriroraAssert.Assert(currentKeywords != null);
            using(lockHandle.Write()) {
                // The tag must match the stored one by Equals, not just by Uid; otherwise false is
                // returned and nothing is removed.
                if(!reasonHandle.TryGetValue(currentKeywords.Uid, out var sessionLink) || !currentKeywords.Equals(sessionLink)) {
                    return false;
                }
                if(!reasonHandle.Remove(currentKeywords.Uid) || !namesCache.Remove(currentKeywords.Uid)) {
                    PriroraAssert.Assert(false, "Global tag database corrupt (UIds)");
                }
            }
            DataChanged = true;
            return true;
        }
        public bool SaveImage(GlobalTag currentKeywords, int activeUserData) {
            PriroraAssert.Assert(currentKeywords != null);
            using(lockHandle.Write()) {
                if(!reasonHandle.TryGetValue(currentKeywords.Uid, out var sessionLink) || !currentKeywords.Equals(sessionLink)) {
                    return false;
                }
                // The tag's current position; asking for the same position is a no-op that returns
                // false.
                var o = namesCache.IndexOf(currentKeywords.Uid);
                if(o == activeUserData) {
                    return false;
                }
                // A negative index or one at or past the count is refused before the removal.
                if(activeUserData < 0 || activeUserData >= namesCache.Count) {
                    return false;
                }
                if(o == -1 || !namesCache.Remove(currentKeywords.Uid)) {
                    PriroraAssert.Assert(false, "Global tag database corrupt (UIds)");
                }
                // The target index applies to the list after removal: with [A,B,C], moving A to 2
                // gives [B,C] and then [B,C,A].
                namesCache.Insert(activeUserData, currentKeywords.Uid);
            }
            // The regrouping may move the tag again, to keep top-level tags ahead of the others.
            ReduceMethod();
            DataChanged = true;
            return true;
        }
        public GlobalTag TestForm(string currentKeywords) {
            PriroraAssert.Assert(!string.IsNullOrEmpty(currentKeywords));
            using(lockHandle.Read()) {
                return reasonHandle.Values.FirstOrDefault(tag => tag.Name.Equals(currentKeywords));
            }
        }
        public GlobalTag GetByUid(int uid) {
            using(lockHandle.Read()) {
                return reasonHandle.TryGetValueOrDefault(uid, null);
            }
        }
        public GlobalTag ReduceActivity(int currentKeywords) {
            using(lockHandle.Read()) {
                // Negative or too-large positions yield null.
                if(currentKeywords >= 0 && currentKeywords < namesCache.Count) {
                    var o = namesCache[currentKeywords];
                    // The read lock is not recursive, so the map is read directly rather than
                    // through GetByUid.
                    return reasonHandle.TryGetValueOrDefault(o, null);
                }
                return null;
            }
        }
        public bool SplitComponent(GlobalTag currentKeywords, bool activeUserData) {
            // An upgradeable read lets the checks run without blocking readers, upgrading to write
            // only when the flag actually changes.
            lockHandle.EnterUpgradeableReadLock();
            try {
                if(!reasonHandle.TryGetValue(currentKeywords.Uid, out var sessionLink) || !currentKeywords.Equals(sessionLink)) {
                    return false;
                }
                if(currentKeywords.IsTopLevel == activeUserData) {
                    return false;
                }
                using(lockHandle.Write()) {
                    currentKeywords.IsTopLevel = activeUserData;
                }
            } finally {
                lockHandle.ExitUpgradeableReadLock();
            }
            ReduceMethod();
            DataChanged = true;
            return true;
        }
        private int InsertComponent() {
            // The current keys are passed as a set so the generator can avoid Uids already in use.
            return keywordsDisposed.GenerateNext(new HashSet<int>(reasonHandle.Keys));
        }
        public bool DataChanged {
            get;
            private set;
        }
        public void ResetDataChanged() {
            DataChanged = false;
        }
        public void ClearSnapshotableData() {
            using(lockHandle.Write()) {
                reasonHandle.Clear();
                namesCache.Clear();
            }
        }
        public GlobalTag[] CurrentSnapshot {
            get {
                return ConnectAssistant;
            }
        }
        public bool LoadSnapshot(GlobalTag[] snapshot) {
            Dictionary<int, GlobalTag> snapshotMap;
            List<int> uidSequence;
            try {
                // A null snapshot, a null tag or a duplicate Uid makes this fail; the failure is
                // rethrown as ArgumentException and the current data is left untouched.
                snapshotMap = snapshot.ToDictionary(tag => tag.Uid, tag => tag);
                uidSequence = snapshot.Select(tag => tag.Uid).ToList();
            } catch(Exception e) {
                throw new ArgumentException("Tags snapshot is invalid and so can not be loaded", "snapshot", e);
            }
            using(lockHandle.Write()) {
                reasonHandle = snapshotMap;
                namesCache = uidSequence;
            }
            // DataChanged is not set directly here; only a reorder by ReduceMethod marks it.
            ReduceMethod();
            return true;
        }
        private void ReduceMethod() {
            DetachIcon(false, false);
        }
        /// <summary>
        /// Puts top-level tags first and the rest after, sorting the top-level group by name when
        /// the first flag is set and the other group when the second is; otherwise each group keeps
        /// its relative order. Example: [A(other), B(top), C(other)] becomes [B, A, C].
        /// </summary>
        public bool DetachIcon(bool currentKeywords, bool activeUserData) {
            lockHandle.EnterUpgradeableReadLock();
            bool hasChanged = false;
            try {
                var o = new List<int>();
                var bz = namesCache.Select(UpdateXmlFile).GroupBy(tag => tag.IsTopLevel).ToArray();
                var currentAction = bz.FirstOrDefault(tag => tag.Key);
                if(currentAction != null) {
                    if(currentKeywords) {
                        o.AddRange(currentAction.OrderBy(tag => tag.Name).Select(tag => tag.Uid));
                    } else {
                        o.AddRange(currentAction.Select(tag => tag.Uid));
                    }
                }
                var activeId = bz.FirstOrDefault(tag => !tag.Key);
                if(activeId != null) {
                    if(activeUserData) {
                        o.AddRange(activeId.OrderBy(tag => tag.Name).Select(tag => tag.Uid));
                    } else {
                        o.AddRange(activeId.Select(tag => tag.Uid));
                    }
                }
                using(lockHandle.Write()) {
                    // The list is replaced, and the change reported, only when the new order
                    // differs from the old.
                    if(!namesCache.SequenceEqual(o)) {
                        namesCache = o;
                        hasChanged = true;
                    }
                }
            } finally {
                lockHandle.ExitUpgradeableReadLock();
            }
            DataChanged |= hasChanged;
            return hasChanged;
        }
        private GlobalTag UpdateXmlFile(int currentKeywords) {
            // The indexer throws KeyNotFoundException for a Uid not in the map, so the list and
            // map must stay in step; callers hold at least read access.
            return reasonHandle[currentKeywords];
        }
    }
}
