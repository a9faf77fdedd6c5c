/*
 * Keeps an ordered, lock-guarded store of global tags: a dictionary from Uid to tag, plus a list
 * of Uids that fixes their display order. Mutators check that the passed tag is the stored one by
 * Equals, update the collections under the write lock, and then raise DataChanged, which stays set
 * until ResetDataChanged. After a move, a top-level change or a snapshot load, the order is
 * normalised by Sort, which puts top-level tags before the rest. A snapshot is the tag array in
 * current order, and loading one replaces both collections.
 */
namespace SolraLor
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Tagging;
    using PRIRORA.UtilsLib;

    internal sealed class GlobalTagDatabase
        : ISnapshotable<GlobalTag[]>
        , ILooksUpGlobalTags
    {
        private readonly IGeneratesIntUids uidGenerator;
        /// <summary>
        /// NoRecursion means a thread already holding this lock cannot enter it again, which is why
        /// ApplyDefaultOrder is called only after each write or upgradeable section has closed.
        /// </summary>
        private readonly ReaderWriterLockSlim tagLock = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);
        private bool dataChanged;
        private Dictionary<int, GlobalTag> tagsByUid = new Dictionary<int, GlobalTag>();
        /// <summary>
        /// Invariant: holds exactly the keys of tagsByUid, each once; a tag's position here is its
        /// index for GetByIndex, Move and AllTags.
        /// </summary>
        private List<int> tagOrder = new List<int>();

        public GlobalTagDatabase(IGeneratesGlobalTagUids generator)
        {
            IGeneratesIntUids uidSource = generator;
            // A null generator falls back to a RandomIntUidGenerator.
            uidGenerator = uidSource ?? new RandomIntUidGenerator();
        }

        public GlobalTag[] AllTags
        {
            get
            {
                PriroraAssert.Assert(tagOrder.Count == tagsByUid.Count);

                using (tagLock.Read())
                {
                    // LookUpTag indexes the dictionary directly, so an order entry with no
                    // matching tag would throw KeyNotFoundException.
                    GlobalTag[] array = tagOrder.Select(LookUpTag).ToArray();

                    PriroraAssert.Assert(PriroraAssert.ForAll(array, j => j != null));

                    return array;
                }
            }
        }

        public GlobalTag Add(string name, string description = "")
        {
            PriroraAssert.Assert(!string.IsNullOrEmpty(name));

            GlobalTag globalTag;

            using (tagLock.Write())
            {
                // Names are compared with string.Equals, which is ordinal and case-sensitive; a
                // duplicate name returns null and leaves the store unchanged.
                if (tagsByUid.Values.Any(j => j.Name.Equals(name)))
                {
                    return null;
                }

                // The generator receives a fresh set copied from the existing Uids, so it can pick
                // one that is not in use.
                var uid = GenerateUid();

                globalTag = new GlobalTag(uid, name, description);
                tagsByUid[globalTag.Uid] = globalTag;
                // The new tag is appended at the end, and Add does not re-run the default
                // ordering, so it stays last until the next Sort.
                tagOrder.Add(globalTag.Uid);
            }

            DataChanged = true;

            return globalTag;
        }

        public bool Remove(GlobalTag tag)
        {
            PriroraAssert.Assert(tag != null);
            using (tagLock.Write())
            {
                // Only the stored instance, as judged by GlobalTag.Equals, can be removed; an
                // unknown Uid, or a different tag with the same Uid, returns false.
                if (!tagsByUid.TryGetValue(tag.Uid, out GlobalTag existing)
                    || !tag.Equals(existing))
                {
                    return false;
                }

                // Assert db integrity post-conditions
                if (!tagsByUid.Remove(tag.Uid)
                    || !tagOrder.Remove(tag.Uid))
                {
                    PriroraAssert.Assert(false, "Global tag database corrupt (UIds)");
                }
            }

            DataChanged = true;

            return true;
        }

        public bool Move(GlobalTag tag, int newIndex)
        {
            PriroraAssert.Assert(tag != null);

            using (tagLock.Write())
            {
                if (!tagsByUid.TryGetValue(tag.Uid, out GlobalTag existing)
                    || !tag.Equals(existing))
                {
                    return false;
                }

                var idx = tagOrder.IndexOf(tag.Uid);

                // Staying in place, or a target outside 0..Count-1, returns false with no change;
                // the range is checked against the count before the tag is taken out.
                if (idx == newIndex)
                {
                    return false;
                }

                if (newIndex < 0 || newIndex >= tagOrder.Count)
                {
                    return false;
                }

                if (idx == -1
                    || !tagOrder.Remove(tag.Uid))
                {
                    PriroraAssert.Assert(false, "Global tag database corrupt (UIds)");
                }

                tagOrder.Insert(newIndex, tag.Uid);
            }

            // Regrouping can override the requested index. Take [A(top-level), B, C] and move C to
            // 0: the list becomes [C, A, B], and the default order then puts A first, giving [A,
            // C, B]. Move still returns true.
            ApplyDefaultOrder();

            DataChanged = true;

            return true;
        }

        public GlobalTag GetByName(string name)
        {
            PriroraAssert.Assert(!string.IsNullOrEmpty(name));

            using (tagLock.Read())
            {
                // Linear scan over all tags; returns null when no tag has exactly this name.
                return tagsByUid.Values.FirstOrDefault(j => j.Name.Equals(name));
            }
        }

        public GlobalTag GetByUid(int uid)
        {
            using (tagLock.Read())
            {
                return DictionaryHelperFunctions.TryGetValueOrDefault(tagsByUid, uid, null);
            }
        }

        public GlobalTag GetByIndex(int index)
        {
            using (tagLock.Read())
            {
                // The index is a position in display order; any out-of-range index returns null.
                if (index >= 0
                    && index < tagOrder.Count)
                {
                    var uid = tagOrder[index];
                    return DictionaryHelperFunctions.TryGetValueOrDefault(tagsByUid, uid, null);
                }

                return null;
            }
        }

        public bool SetTopLevel(GlobalTag tag, bool isTopLevel)
        {
            // The upgradeable read lets the checks run alongside other readers, and the write
            // section inside it is an upgrade, which the NoRecursion policy allows.
            tagLock.EnterUpgradeableReadLock();
            try
            {
                if (!tagsByUid.TryGetValue(tag.Uid, out GlobalTag existing)
                    || !tag.Equals(existing))
                {
                    return false;
                }

                // Asking for the current value returns false, so DataChanged is not set.
                if (tag.IsTopLevel == isTopLevel)
                {
                    return false;
                }

                using (tagLock.Write())
                {
                    tag.IsTopLevel = isTopLevel;
                }
            }
            finally 
            {
                tagLock.ExitUpgradeableReadLock();
            }

            // Runs after the upgradeable lock is released because Sort enters that lock itself.
            ApplyDefaultOrder();

            DataChanged = true;

            return true;
        }

        private int GenerateUid()
        {
            return uidGenerator.GenerateNext(new HashSet<int>(tagsByUid.Keys));
        }

        #region Snapshottable interface

        /// <summary>
        /// Set to true by Add, Remove, Move, SetTopLevel and any Sort that changes the order; only
        /// ResetDataChanged clears it. ClearSnapshotableData and LoadSnapshot do not set it
        /// themselves.
        /// </summary>
        public bool DataChanged
        {
            get => dataChanged;
            private set => dataChanged = value;
        }

        public void ResetDataChanged()
        {
            DataChanged = false;
        }

        public void ClearSnapshotableData()
        {
            using (tagLock.Write())
            {
                tagsByUid.Clear();
                tagOrder.Clear();
            }
        }

        public GlobalTag[] CurrentSnapshot => AllTags;

        public bool LoadSnapshot(GlobalTag[] snapshot)
        {
            Dictionary<int, GlobalTag> newGlobalTagsDB;
            List<int> newOrder;

            try
            {
                // A null snapshot, a null element, or two tags with the same Uid throws here and
                // is rethrown as ArgumentException before the lock is taken, so the current data
                // stays intact.
                newGlobalTagsDB = snapshot.ToDictionary(j => j.Uid, j => j);
                newOrder = snapshot.Select(j => j.Uid).ToList();
            }
            catch (Exception e)
            {
                throw new ArgumentException("Tags snapshot is invalid and so can not be loaded", nameof(snapshot), e);
            }

            using (tagLock.Write())
            {
                // Both references are swapped together under the lock, which keeps the dictionary
                // and the order list consistent for readers.
                tagsByUid = newGlobalTagsDB;
                tagOrder = newOrder;
            }

            // The loaded order is normalised with top-level tags first; DataChanged becomes true
            // only if that reorders anything.
            ApplyDefaultOrder();

            return true;
        }

        #endregion

        private void ApplyDefaultOrder()
        {
            Sort(false, false);
        }

        /// <param name="sortTopLevelByName">
        /// Sort the top-level tags by name.
        /// </param>
        /// <param name="sortOthersByName">
        /// Sort the remaining tags by name.
        /// </param>
        public bool Sort(bool sortTopLevelByName, bool sortOthersByName)
        {
            // Rebuilds the order as the top-level tags followed by the rest, and each group keeps
            // its current relative order unless its flag asks for ordering by Name. Only when the
            // result differs does it replace the list, set DataChanged and return true; an empty
            // store yields an empty list and returns false.
            tagLock.EnterUpgradeableReadLock();
            try
            {
                var newOrder = new List<int>();
                // GroupBy keeps the source order within each group, which is what lets a false
                // flag preserve the existing sequence.
                var areas = tagOrder.Select(GetTag).GroupBy(j => j.IsTopLevel).ToArray();

                var activeFirst = areas.FirstOrDefault(j => j.Key);

                if (activeFirst != null)
                {
                    newOrder.AddRange((sortTopLevelByName ? activeFirst.OrderBy(j => j.Name).Select(j => j.Uid)
                                                          : activeFirst.Select(j => j.Uid)));
                }

                var newFirst = areas.FirstOrDefault(j => !j.Key);

                if (newFirst != null)
                {
                    newOrder.AddRange((sortOthersByName ? newFirst.OrderBy(j => j.Name).Select(j => j.Uid)
                                                        : newFirst.Select(j => j.Uid)));
                }

                using (tagLock.Write())
                {
                    if (!tagOrder.SequenceEqual(newOrder))
                    {
                        tagOrder = newOrder;
                        DataChanged = true;

                        return true;
                    }

                    return false;
                }
            }
            finally
            {
                tagLock.ExitUpgradeableReadLock();
            }
        }

        private GlobalTag LookUpTag(int uid)
        {
            // Both lookups index the dictionary directly and throw KeyNotFoundException for a Uid
            // that has no entry.
            return tagsByUid[uid];
        }

        private GlobalTag GetTag(int uid)
        {
            return tagsByUid[uid];
        }
    }
}
