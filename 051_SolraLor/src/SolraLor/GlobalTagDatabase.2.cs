/*
 * Keeps the global tags in memory, with a dictionary from UID to tag for lookups and a separate
 * list of UIDs that fixes their display order, so every edit has to keep both holding the same
 * UIDs. One reader-writer lock guards both collections: queries take a read lock, edits take a
 * write lock, and regrouping takes an upgradeable read lock that is upgraded only for the final
 * swap. Each successful add, remove, move or top-level change raises DataChanged. Saving reads the
 * ordered tag array, while loading replaces both collections and then moves top-level tags to the
 * front.
 */
namespace SolraLor
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Tagging;
    using PRIRORA.Severity;
    using PRIRORA.UtilsLib;

    internal sealed class GlobalTagDatabase : ISnapshotable<GlobalTag[]>, ILooksUpGlobalTags
    {
        private readonly IGeneratesIntUids uidGenerator;
        /// <summary>
        /// With NoRecursion a thread that already holds this lock cannot enter it again, apart from
        /// upgrading an upgradeable read, so RestoreOrder and SortTags are called only after the
        /// caller's own lock block has ended.
        /// </summary>
        private readonly ReaderWriterLockSlim tagsLock = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);
        #region Privates

        private bool dataChanged;
        /// <summary>
        /// Invariant: tagOrder holds exactly the keys of tagsByUid, each once. Both fields are
        /// replaced wholesale by LoadSnapshot and SortTags, so they are not readonly.
        /// </summary>
        private Dictionary<int, GlobalTag> tagsByUid = new Dictionary<int, GlobalTag>();
        private List<int> tagOrder = new List<int>();
        #endregion

        public GlobalTagDatabase(PRIRORA.SolraLor.Tagging.IGeneratesGlobalTagUids generator)
        {
            PRIRORA.SolraLor.IGeneratesIntUids intGenerator = generator;
            // A null generator falls back to random UIDs.
            uidGenerator = intGenerator ?? new RandomIntUidGenerator();
        }

        #region Public interface

        /// <summary>
        /// Gets all global tags in their current order.
        /// </summary>
        public GlobalTag[] Tags
        {
            get
            {
                PRIRORA.UtilsLib.PriroraAssert.Assert(tagOrder.Count == tagsByUid.Count);
                using (tagsLock.Read())
                {
                    // LookUpTag indexes the dictionary directly, so a UID in the order list with
                    // no matching dictionary entry throws instead of yielding null.
                    var tags = tagOrder.Select(LookUpTag).ToArray();
                    PRIRORA.UtilsLib.PriroraAssert.Assert(PriroraAssert.ForAll(tags, tag => tag != null));
                    return tags;
                }
            }
        }

        public GlobalTag AddTag(string name, string description = "")
        {
            PRIRORA.UtilsLib.PriroraAssert.Assert(!string.IsNullOrEmpty(name));

            GlobalTag tag;
            using (tagsLock.Write())
            {
                // The name check is a linear, ordinal, case-sensitive match, so "Urgent" and
                // "urgent" can coexist. A duplicate returns null and leaves DataChanged untouched.
                if (tagsByUid.Values.Any(existing => existing.Name.Equals(name)))
                {
                    return null;
                }

                // The UID is generated inside the write lock, so no concurrent add can pick the
                // same free UID. The new tag goes to the end of the order.
                tag = new GlobalTag(GenerateUid(), name, description);
                tagsByUid[tag.Uid] = tag;
                tagOrder.Add(tag.Uid);
            }

            DataChanged = true;

            return tag;
        }

        public bool RemoveTag(GlobalTag tag)
        {
            PRIRORA.UtilsLib.PriroraAssert.Assert(tag != null);
            using (tagsLock.Write())
            {
                GlobalTag stored;
                // A tag that is unknown, or whose UID maps to a stored tag it does not equal, is
                // rejected without any change.
                if (!tagsByUid.TryGetValue(tag.Uid, out stored) || !tag.Equals(stored))
                {
                    return false;
                }

                // Both removals must succeed. A failure means the dictionary and the order list
                // had drifted apart.
                if (!tagsByUid.Remove(tag.Uid) || !tagOrder.Remove(tag.Uid))
                {
                    PRIRORA.UtilsLib.PriroraAssert.Assert(false, "Global tag database corrupt (UIds)");
                }
            }

            DataChanged = true;
            return true;
        }

        public bool MoveTag(GlobalTag tag, int position)
        {
            PRIRORA.UtilsLib.PriroraAssert.Assert(tag != null);
            using (tagsLock.Write())
            {
                GlobalTag stored;
                if (!tagsByUid.TryGetValue(tag.Uid, out stored) || !tag.Equals(stored))
                {
                    return false;
                }

                var currentPosition = tagOrder.IndexOf(tag.Uid);
                // Asking for the current position counts as "no move" and is checked before the
                // range check. Only positions 0 to Count-1 are accepted after that.
                if (currentPosition == position)
                {
                    return false;
                }

                if (position < 0 || position >= tagOrder.Count)
                {
                    return false;
                }

                if (currentPosition == -1 || !tagOrder.Remove(tag.Uid))
                {
                    PRIRORA.UtilsLib.PriroraAssert.Assert(false, "Global tag database corrupt (UIds)");
                }
                // The UID is removed first and then inserted at the target index of the shortened
                // list. Moving A to 2 in [A,B,C] gives [B,C] and then [B,C,A].
                tagOrder.Insert(position, tag.Uid);
            }

            // Regrouping can override the requested position: moving N2 to 0 in [T1,N1,N2] gives
            // [N2,T1,N1], which RestoreOrder turns into [T1,N2,N1]. The method still returns true.
            RestoreOrder();
            DataChanged = true;

            return true;
        }

        public GlobalTag GetByName(string name)
        {
            PRIRORA.UtilsLib.PriroraAssert.Assert(!string.IsNullOrEmpty(name));
            using (tagsLock.Read())
            {
                // Linear scan with ordinal matching; returns null when no tag has this name.
                return tagsByUid.Values.FirstOrDefault(tag => tag.Name.Equals(name));
            }
        }

        public GlobalTag GetByUid(int uid)
        {
            using (tagsLock.Read())
            {
                return tagsByUid.TryGetValueOrDefault(uid, null);
            }
        }

        /// <summary>
        /// Gets the global tag at the specified position. Aka, the global tag may have a different UID compared to the position.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <returns>The global tag, or <c>null</c> if the position is out of range.</returns>
        public GlobalTag GetAtPosition(int position)
        {
            using (tagsLock.Read())
            {
                // Negative or too-large positions give null rather than an exception.
                if (position >= 0 && position < tagOrder.Count)
                {
                    var uid = tagOrder[position];
                    return tagsByUid.TryGetValueOrDefault(uid, null);
                }
                return null;
            }
        }

        public bool SetTopLevel(GlobalTag tag, bool isTopLevel)
        {
            // Only one thread at a time can hold the upgradeable lock, so this check-then-set
            // cannot interleave with another SetTopLevel or SortTags, while plain readers keep
            // running.
            tagsLock.EnterUpgradeableReadLock();
            try
            {
                GlobalTag stored;
                if (!tagsByUid.TryGetValue(tag.Uid, out stored) || !tag.Equals(stored))
                {
                    return false;
                }

                // An unchanged flag returns false without reordering or raising DataChanged.
                if (tag.IsTopLevel == isTopLevel)
                {
                    return false;
                }

                using (tagsLock.Write())
                {
                    tag.IsTopLevel = isTopLevel;
                }
            }
            finally
            {
                tagsLock.ExitUpgradeableReadLock();
            }

            // Called after the upgradeable lock is released, because SortTags takes that lock
            // itself.
            RestoreOrder();
            DataChanged = true;
            return true;
        }

        /// <summary>
        /// Generates the next free UID that does not already exist in this set of tags.
        /// </summary>
        /// <returns>The new UID.</returns>
        private int GenerateUid()
        {
            // Passes a copy of the current keys so the generator can avoid every UID in use. It is
            // only called inside AddTag's write lock, so the keys cannot change while the set is
            // built.
            return uidGenerator.GenerateNext(new HashSet<int>(tagsByUid.Keys));
        }

        #endregion

        #region Implementation of ISnapshotable

        #region DataChanged

        public bool DataChanged
        {
            get
            {
                return dataChanged;
            }
            private set
            {
                dataChanged = value;
            }
        }

        #endregion

        /// <summary>
        /// Resets the DataChanged property, i.e. sets it to <c>false</c>.
        /// </summary>
        public void ResetDataChanged()
        {
            DataChanged = false;
        }

        /// <summary>
        /// Clears the snapshotable data.
        /// </summary>
        public void ClearSnapshotableData()
        {
            // Clearing does not touch DataChanged.
            using (tagsLock.Write())
            {
                tagsByUid.Clear();
                tagOrder.Clear();
            }
        }

        /// <summary>
        /// Gets the current snapshot of the object.
        /// </summary>
        public GlobalTag[] CurrentSnapshot
        {
            get
            {
                // Each read builds a new array through Tags, but the GlobalTag objects in it are
                // the ones the database holds.
                return Tags;
            }
        }

        /// <summary>
        /// Loads the snapshot.
        /// </summary>
        /// <returns><c>true</c> if the snapshot was valid and could be loaded, <c> false</c> if not.</returns>
        public bool LoadSnapshot(GlobalTag[] snapshot)
        {
            Dictionary<int, GlobalTag> newTagsByUid;
            List<int> newTagOrder;
            try
            {
                // Both collections are built before any lock is taken, so a bad snapshot leaves
                // the current data untouched. A null snapshot, a null element or a duplicate UID
                // throws here and is rethrown as ArgumentException with the original as inner
                // exception.
                newTagsByUid = snapshot.ToDictionary(tag => tag.Uid, tag => tag);
                newTagOrder = snapshot.Select(tag => tag.Uid).ToList();
            }
            catch (Exception ex)
            {
                throw new ArgumentException("Tags snapshot is invalid and so can not be loaded", "snapshot", ex);
            }

            using (tagsLock.Write())
            {
                // Swapping the references under the write lock means readers see either the old
                // pair or the new pair.
                tagsByUid = newTagsByUid;
                tagOrder = newTagOrder;
            }

            // If the loaded order has top-level tags behind others, regrouping changes it and so
            // raises DataChanged.
            RestoreOrder();
            return true;
        }

        #endregion

        /// <summary>
        /// Moves the top-level tags in front of the others, keeping their relative order.
        /// </summary>
        private void RestoreOrder()
        {
            SortTags(false, false);
        }

        /// <summary>
        /// Orders the tags so that the top-level tags come first.
        /// </summary>
        /// <param name="sortTopLevelByName">If set to <c>true</c> the top-level tags are sorted by name.</param>
        /// <param name="sortOthersByName">If set to <c>true</c> the remaining tags are sorted by name.</param>
        /// <returns>
        ///   <c>true</c> if the order changed, <c>false</c> otherwise (the tags were already in order).
        /// </returns>
        public bool SortTags(bool sortTopLevelByName, bool sortOthersByName)
        {
            tagsLock.EnterUpgradeableReadLock();
            var changed = false;
            try
            {
                // Example: [N1 "b", T1 "z", N2 "a", T2 "y"] becomes [T1,T2,N1,N2] with no name
                // sorting, and [T2,T1,N1,N2] when the top-level tags are sorted by name.
                var order = new List<int>();
                // GroupBy keeps first-seen order inside each group, but the groups come out in
                // whichever order their first member appears, so each group is looked up by key
                // below.
                var groups = tagOrder.Select(LookUpTagToSort).GroupBy(tag => tag.IsTopLevel).ToArray();
                var topLevel = groups.FirstOrDefault(group => group.Key);
                if (topLevel != null)
                {
                    if (sortTopLevelByName)
                    {
                        // OrderBy is stable and uses the default string comparer, so tags with
                        // equal names keep their current relative order.
                        order.AddRange(topLevel.OrderBy(tag => tag.Name).Select(tag => tag.Uid));
                    }
                    else
                    {
                        order.AddRange(topLevel.Select(tag => tag.Uid));
                    }
                }

                var others = groups.FirstOrDefault(group => !group.Key);
                if (others != null)
                {
                    if (sortOthersByName)
                    {
                        order.AddRange(others.OrderBy(tag => tag.Name).Select(tag => tag.Uid));
                    }
                    else
                    {
                        order.AddRange(others.Select(tag => tag.Uid));
                    }
                }

                // The write lock is held only to compare the new order with the old and swap it
                // in. The old list is replaced, not edited.
                using (tagsLock.Write())
                {
                    if (!tagOrder.SequenceEqual(order))
                    {
                        tagOrder = order;
                        changed = true;
                    }
                }
            }
            finally
            {
                tagsLock.ExitUpgradeableReadLock();
            }

            // The OR only ever raises the flag. An unchanged order never clears a pending change.
            DataChanged |= changed;
            return changed;
        }

        private GlobalTag LookUpTag(int uid)
        {
            // Throws KeyNotFoundException for a UID missing from the dictionary.
            return tagsByUid[uid];
        }

        private GlobalTag LookUpTagToSort(int uid)
        {
            return tagsByUid[uid];
        }

        #region Implementation of ILooksUpGlobalTags

        PRIRORA.SolraLor.Tagging.GlobalTag PRIRORA.SolraLor.Tagging.ILooksUpGlobalTags.GetByUid(int uid)
        {
            // Forwards to the public method, so interface callers also take the read lock.
            return GetByUid(uid);
        }

        #endregion
    }
}
