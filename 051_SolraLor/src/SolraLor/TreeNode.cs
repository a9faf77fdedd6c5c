/*
 * Keeps an ordered set of global tags behind one reader-writer lock: a dictionary keyed by Uid for
 * lookup and a list of Uids for order, which additions, removals and clears change together. Edits
 * set DataChanged after leaving the lock. Moves, top-level changes and snapshot loads then re-sort
 * so that top-level tags come before the rest. The snapshot is the ordered tag array, and loading
 * one replaces both collections at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    internal sealed class TreeNode : ISnapshotable<GlobalTag[]>, ILooksUpGlobalTags
    {
        /// <summary>
        /// With NoRecursion a thread cannot re-enter the lock, so code running inside a locked
        /// section must use the unlocked helpers; moving from upgradeable read to write is still
        /// allowed.
        /// </summary>
        private readonly ReaderWriterLockSlim tableLock = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);
        private readonly IGeneratesIntUids uidGenerator;

        // these should be updated together
        private Dictionary<int, GlobalTag> tags = new Dictionary<int, GlobalTag>();
        /// <summary>
        /// Holds each key of tags exactly once; its order is what SortedTags and GetByIndex expose.
        /// </summary>
        private List<int> sortedUids = new List<int>();

        public TreeNode(IGeneratesGlobalTagUids uidGenerator)
        {
            IGeneratesIntUids generator = uidGenerator;
            // A null generator falls back to RandomIntUidGenerator.
            this.uidGenerator = generator ?? new RandomIntUidGenerator();
        }

        public GlobalTag[] SortedTags
        {
            get
            {
                PriroraAssert.Assert(sortedUids.Count == tags.Count);

                using (tableLock.Read())
                {
                    // The indexer in GetTagUnlocked throws for a Uid missing from tags, so the two
                    // collections must stay in step.
                    GlobalTag[] sortedResult = sortedUids.Select(GetTagUnlocked).ToArray();
                    PriroraAssert.Assert(PriroraAssert.ForAll(sortedResult, t => t != null));
                    return sortedResult;
                }
            }
        }

        public GlobalTag AddTag(string value, string description = "")
        {
            PriroraAssert.Assert(!string.IsNullOrEmpty(value));

            GlobalTag newTag;

            using (tableLock.Write())
            {
                // check at the last possible opportunity inside the lock to make sure that we aren't about to add a tag that already exists
                if (tags.Values.Any(t => t.Name.Equals(value))) return null;
                // The Uid is generated under the same write lock, so no other thread can take it
                // before insertion; new tags join the end of the order.
                newTag = new GlobalTag(GenerateUid(), value, description);
                tags[newTag.Uid] = newTag;
                sortedUids.Add(newTag.Uid);
            }

            DataChanged = true;
            return newTag;
        }

        public bool RemoveTag(GlobalTag tag)
        {
            PriroraAssert.Assert(tag != null);

            using (tableLock.Write())
            {
                GlobalTag targetTag;
                // The stored tag must also Equal the given one, so a different tag sharing the Uid
                // is refused with false.
                if (!tags.TryGetValue(tag.Uid, out targetTag) || !tag.Equals(targetTag))
                {
                    return false;
                }

                if (!tags.Remove(tag.Uid) || !sortedUids.Remove(tag.Uid))
                {
                    PriroraAssert.Assert(false, "Global tag database corrupt (UIds)");
                }
            }

            DataChanged = true;
            return true;
        }

        public bool MoveTag(GlobalTag tag, int index)
        {
            PriroraAssert.Assert(tag != null);

            using (tableLock.Write())
            {
                GlobalTag targetTag;
                if (!tags.TryGetValue(tag.Uid, out targetTag) || !tag.Equals(targetTag))
                {
                    return false;
                }

                // Example: with order [5, 9, 2], moving tag 2 to index 0 removes it to get [5, 9],
                // then inserts at 0 to give [2, 5, 9]; index is checked against the count before
                // removal.
                int oldIndex = sortedUids.IndexOf(tag.Uid);

                if (oldIndex == index)
                {
                    return false;
                }

                if (index < 0 || index >= sortedUids.Count)
                {
                    return false;
                }

                if (oldIndex == -1 || !sortedUids.Remove(tag.Uid))
                {
                    PriroraAssert.Assert(false, "Global tag database corrupt (UIds)");
                }

                sortedUids.Insert(index, tag.Uid);
            }

            // The re-sort puts top-level tags first again, so a move across that boundary is
            // partly undone, while the order within each group is kept.
            UpdateSortOrder();
            DataChanged = true;
            return true;
        }

        public GlobalTag GetByName(string value)
        {
            PriroraAssert.Assert(!string.IsNullOrEmpty(value));

            using (tableLock.Read())
            {
                return tags.Values.FirstOrDefault(t => t.Name.Equals(value));
            }
        }

        public GlobalTag GetByUid(int uid)
        {
            using (tableLock.Read())
            {
                return tags.TryGetValueOrDefault(uid, null);
            }
        }

        public GlobalTag GetByIndex(int index)
        {
            using (tableLock.Read())
            {
                if (index < 0 || index >= sortedUids.Count)
                {
                    return null;
                }

                int uid = sortedUids[index];

                return tags.TryGetValueOrDefault(uid, null);
            }
        }

        public bool SetTopLevel(GlobalTag tag, bool value)
        {
            // Upgradeable mode admits one holder at a time but lets plain readers proceed, so the
            // checks below cannot be invalidated before the upgrade to write.
            tableLock.EnterUpgradeableReadLock();

            try
            {
                GlobalTag targetTag;
                if (!tags.TryGetValue(tag.Uid, out targetTag) || !tag.Equals(targetTag))
                {
                    return false;
                }

                if (tag.IsTopLevel == value)
                {
                    return false;
                }

                using (tableLock.Write())
                {
                    tag.IsTopLevel = value;
                }
            }
            finally
            {
                tableLock.ExitUpgradeableReadLock();
            }

            UpdateSortOrder();
            DataChanged = true;
            return true;
        }

        // Should only be called if we already hold the write lock
        private int GenerateUid()
        {
            return uidGenerator.GenerateNext(new HashSet<int>(tags.Keys));
        }

        #region ISnapshotable implementation

        /// <summary>
        /// Set by edits and by re-sorts that change the order; cleared only by ResetDataChanged,
        /// and not set directly by clearing or loading.
        /// </summary>
        public bool DataChanged { get; private set; }

        public void ResetDataChanged()
        {
            DataChanged = false;
        }

        public void ClearSnapshotableData()
        {
            using (tableLock.Write())
            {
                tags.Clear();
                sortedUids.Clear();
            }
        }

        public GlobalTag[] CurrentSnapshot
        {
            get { return SortedTags; }
        }

        public bool LoadSnapshot(GlobalTag[] snapshot)
        {
            Dictionary<int, GlobalTag> newTags;
            List<int> newSortedUids;
            try
            {
                // A null snapshot, a null element or a duplicate Uid throws here and becomes an
                // ArgumentException; building both collections before taking the lock leaves the
                // current data untouched on failure.
                newTags = snapshot.ToDictionary(t => t.Uid, t => t);
                newSortedUids = snapshot.Select(t => t.Uid).ToList();
            }
            catch (Exception ex)
            {
                throw new ArgumentException("Tags snapshot is invalid and so can not be loaded", "snapshot", ex);
            }

            using (tableLock.Write())
            {
                tags = newTags;
                sortedUids = newSortedUids;
            }

            UpdateSortOrder();
            return true;
        }

        #endregion

        private void UpdateSortOrder()
        {
            SortTags(false, false);
        }

        /// <summary>
        /// Rebuilds the order as top-level tags followed by the rest, each block keeping its
        /// current relative order unless its flag asks for ordering by Name. Example: [A(top), B,
        /// C(top)] with both flags false becomes [A, C, B]. Returns true and sets DataChanged only
        /// when the order changed.
        /// </summary>
        public bool SortTags(bool sortTopLevelByName, bool sortOthersByName)
        {
            bool firstOccurrenceChanged = false;

            tableLock.EnterUpgradeableReadLock();
            try
            {
                var newMinTopLevelUids = new List<int>();

                // GroupBy keeps the first-seen order of groups and elements, which preserves the
                // existing order in the unsorted branches; a group is absent when no tag has that
                // flag value.
                var topLevelTags = sortedUids.Select(GetTagUnlocked).GroupBy(t => t.IsTopLevel).ToArray();

                var explicitTags = topLevelTags.FirstOrDefault(g => g.Key);
                if (explicitTags != null)
                {
                    if (sortTopLevelByName)
                    {
                        newMinTopLevelUids.AddRange(explicitTags.OrderBy(t => t.Name).Select(t => t.Uid));
                    }
                    else
                    {
                        newMinTopLevelUids.AddRange(explicitTags.Select(t => t.Uid));
                    }
                }

                var fallbackTags = topLevelTags.FirstOrDefault(g => !g.Key);
                if (fallbackTags != null)
                {
                    if (sortOthersByName)
                    {
                        newMinTopLevelUids.AddRange(fallbackTags.OrderBy(t => t.Name).Select(t => t.Uid));
                    }
                    else
                    {
                        newMinTopLevelUids.AddRange(fallbackTags.Select(t => t.Uid));
                    }
                }

                // SequenceEqual keeps an unchanged order from being reported as a change.
                using (tableLock.Write())
                {
                    if (!sortedUids.SequenceEqual(newMinTopLevelUids))
                    {
                        sortedUids = newMinTopLevelUids;
                        firstOccurrenceChanged = true;
                    }
                }
            }
            finally
            {
                tableLock.ExitUpgradeableReadLock();
            }

            DataChanged |= firstOccurrenceChanged;
            return firstOccurrenceChanged;
        }

        // It is the responsibility of the calling function to hold the lock.
        private GlobalTag GetTagUnlocked(int uid)
        {
            // Throws KeyNotFoundException for an unknown Uid instead of returning null.
            return tags[uid];
        }
    }
}
