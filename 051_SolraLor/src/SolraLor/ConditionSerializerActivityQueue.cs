/*
 * Keeps a set of GlobalTag objects in a dictionary keyed by integer uid, plus a separate list of
 * uids that fixes their order, with one reader-writer lock guarding both. Adding creates a tag
 * with a uid not yet in use and appends it. Removing, moving and changing IsTopLevel edit these
 * structures and then regroup the order so that top-level tags come first. Successful changes set
 * DataChanged until ResetDataChanged is called. Snapshots are the tags in list order, and loading
 * one replaces both structures and then regroups them.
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
    internal sealed class ConditionSerializerActivityQueue : ISnapshotable<GlobalTag[]>, ILooksUpGlobalTags
    {
        private readonly IGeneratesIntUids uidGenerator;
        /// <summary>
        /// NoRecursion makes a nested entry by the same thread throw, so SortTags is always called
        /// after the lock has been released.
        /// </summary>
        private readonly ReaderWriterLockSlim tagsLock =
            new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);
        /// <summary>
        /// tagsByUid and tagUidsOrder must hold the same uids. LoadSnapshot and sorting replace
        /// them whole, so neither is readonly.
        /// </summary>
        private Dictionary<int, GlobalTag> tagsByUid =
            new Dictionary<int, GlobalTag>();
        private List<int> tagUidsOrder = new List<int>();
        private bool dataChanged;

        public ConditionSerializerActivityQueue(IGeneratesGlobalTagUids generator)
        {
            // A null generator falls back to random uids.
            IGeneratesIntUids intUidGenerator = generator;
            uidGenerator = intUidGenerator ??
#pragma warning disable CA5394 // Do not use insecure randomness
                                                   new RandomIntUidGenerator();
#pragma warning restore CA5394 // Do not use insecure randomness
        }

        public GlobalTag[] JoinNodeAndFindStore
        {
            get
            {
                PriroraAssert.Assert(tagUidsOrder.Count == tagsByUid.Count);
                using (tagsLock.Read())
                {
                    // Each uid is mapped through the dictionary in order, so a uid missing from
                    // the dictionary would throw KeyNotFoundException.
                    GlobalTag[] tags =
                        tagUidsOrder.Select(GetStoredTag).ToArray();
                    PriroraAssert.Assert(PriroraAssert.ForAll(tags, tag => tag != null));
                    return tags;
                }
            }
        }

        public GlobalTag JoinPathAndFindStore(string name, string description = "")
        {
            PriroraAssert.Assert(!string.IsNullOrEmpty(name));
            GlobalTag resultTag;
            using (tagsLock.Write())
            {
                // Names are matched with string.Equals, which is case-sensitive. A duplicate name
                // returns null and changes nothing.
                if (tagsByUid.Values.Any(tag => tag.Name.Equals(name)))
                    return null;
                // The uid is generated inside the write lock, so the set of used keys cannot
                // change before the tag is stored.
                resultTag =
                    new GlobalTag(GenerateUid(), name, description);
                tagsByUid[resultTag.Uid] = resultTag;
                tagUidsOrder.Add(resultTag.Uid);
            }

            DataChanged = true;
            return resultTag;
        }

        public bool AttachActivatorAndFindStore(GlobalTag tag)
        {
            PriroraAssert.Assert(tag != null);
            using (tagsLock.Write())
            {
                // The caller's tag must match the stored one under Equals, not just share its uid.
                // Otherwise the call returns false.
                if (!tagsByUid.TryGetValue(tag.Uid, out GlobalTag storedTag) ||
                    !tag.Equals(storedTag))
                {
                    return false;
                }

                if (!tagsByUid.Remove(tag.Uid) ||
                    !tagUidsOrder.Remove(tag.Uid))
                    PriroraAssert.Assert(false, "Global tag database corrupt (UIds)");
            }

            DataChanged = true;
            return true;
        }

        public bool AttachDatabaseAndFindStore(GlobalTag tag, int newIndex)
        {
            PriroraAssert.Assert(tag != null);
            using (tagsLock.Write())
            {
                if (!tagsByUid.TryGetValue(tag.Uid, out GlobalTag storedTag) ||
                    !tag.Equals(storedTag))
                {
                    return false;
                }

                // The range check uses the count before removal. For example, with order [5,9,3],
                // moving 3 to index 0 gives oldIndex 2, then [5,9], then [3,5,9].
                int oldIndex = tagUidsOrder.IndexOf(tag.Uid);
                if (oldIndex == newIndex)
                    return false;
                if (newIndex < 0 || newIndex >= tagUidsOrder.Count)
                    return false;
                if (oldIndex == -1 || !tagUidsOrder.Remove(tag.Uid))
                    PriroraAssert.Assert(false, "Global tag database corrupt (UIds)");

                tagUidsOrder.Insert(newIndex, tag.Uid);
            }

            // The regrouping puts top-level tags first while keeping relative order, so a move
            // across that boundary is undone, yet the call still returns true.
            SortTags();
            DataChanged = true;
            return true;
        }

        public GlobalTag CloseCommandAndFindStore(string name)
        {
            PriroraAssert.Assert(!string.IsNullOrEmpty(name));
            using (tagsLock.Read())
            {
                // When several tags share a name, the first one found in dictionary enumeration
                // order is returned, or null if none match.
                return tagsByUid.Values.FirstOrDefault(
                    tag => tag.Name.Equals(name));
            }
        }

        public GlobalTag GetByUid(int uid)
        {
            using (tagsLock.Read())
            {
                return tagsByUid.TryGetValueOrDefault(
                    uid, null);
            }
        }

        public GlobalTag ShowStreamAndFindStore(int index)
        {
            using (tagsLock.Read())
            {
                // Positions outside 0..Count-1 give null instead of throwing.
                if (index >= 0 && index < tagUidsOrder.Count)
                {
                    int uid = tagUidsOrder[index];
                    return tagsByUid.TryGetValueOrDefault(uid, null);
                }

                return null;
            }
        }

        public bool SplitActivatorAndFindStore(GlobalTag tag, bool isTopLevel)
        {
            // The upgradeable read lock lets the check and the write happen without another writer
            // getting in between.
            tagsLock.EnterUpgradeableReadLock();
            try
            {
                if (!tagsByUid.TryGetValue(tag.Uid, out GlobalTag storedTag) ||
                    !tag.Equals(storedTag))
                {
                    return false;
                }

                if (tag.IsTopLevel == isTopLevel)
                    return false;

                using (tagsLock.Write())
                {
                    // The flag is written on the tag object that was passed in.
                    tag.IsTopLevel = isTopLevel;
                }
            }
            finally
            {
                tagsLock.ExitUpgradeableReadLock();
            }

            SortTags();
            DataChanged = true;
            return true;
        }

        private int GenerateUid()
        {
            // Hands the generator a copy of the uids in use so it can avoid them. Callers hold the
            // write lock.
            return uidGenerator.GenerateNext(new HashSet<int>(tagsByUid.Keys));
        }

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
            // DataChanged is left as it is here.
            using (tagsLock.Write())
            {
                tagsByUid.Clear();
                tagUidsOrder.Clear();
            }
        }

        public GlobalTag[] CurrentSnapshot => JoinNodeAndFindStore;

        public bool LoadSnapshot(GlobalTag[] snapshot)
        {
            Dictionary<int, GlobalTag> storedTagsByUid;
            List<int> tagsSortingByUid;
            try
            {
                // A null snapshot, a null tag or a duplicate uid throws here and is rethrown as
                // ArgumentException, before any stored state is touched.
                storedTagsByUid = snapshot.ToDictionary(tag => tag.Uid,
                    tag => tag);
                tagsSortingByUid = snapshot.Select(tag => tag.Uid).ToList();
            }
            catch (Exception ex)
            {
                throw new ArgumentException("Tags snapshot is invalid and so can not be loaded",
                    nameof(snapshot), ex);
            }

            using (tagsLock.Write())
            {
                // Both structures are swapped together under one write lock. DataChanged becomes
                // true only if the sort that follows reorders the tags.
                tagsByUid = storedTagsByUid;
                tagUidsOrder = tagsSortingByUid;
            }

            SortTags();
            return true;
        }

        private void SortTags()
        {
            AllocateConditionAndFindStore(false, false);
        }

        /// <summary>
        /// Rebuilds the order as the IsTopLevel == true group followed by the rest, each optionally
        /// sorted by Name with a stable OrderBy. For example, [A(false), B(true), C(true)] becomes
        /// [B, C, A]. Returns whether the order changed.
        /// </summary>
        public bool AllocateConditionAndFindStore(bool sortTopLevelByName,
            bool sortOthersByName)
        {
            bool tagsChanged = false;
            tagsLock.EnterUpgradeableReadLock();
            try
            {
                var namedTagsUids = new List<int>();
                // GroupBy orders groups by first appearance, so each group is found by its Key
                // rather than by position.
                IGrouping<bool, GlobalTag>[] unnamedTagsSplit = tagUidsOrder.Select(GetSortedTag)
                    .GroupBy(tag => tag.IsTopLevel).ToArray();
                IGrouping<bool, GlobalTag> unnamedTags = unnamedTagsSplit.FirstOrDefault(group => group.Key);
                if (unnamedTags != null)
                {
                    if (sortTopLevelByName)
                        namedTagsUids.AddRange(unnamedTags.OrderBy(tag => tag.Name)
                            .Select(tag => tag.Uid));
                    else
                        namedTagsUids.AddRange(unnamedTags.Select(tag => tag.Uid));
                }

                IGrouping<bool, GlobalTag> namedTags = unnamedTagsSplit.FirstOrDefault(group => !group.Key);
                if (namedTags != null)
                {
                    if (sortOthersByName)
                        namedTagsUids.AddRange(namedTags.OrderBy(tag => tag.Name)
                            .Select(tag => tag.Uid));
                    else
                        namedTagsUids.AddRange(namedTags.Select(tag => tag.Uid));
                }

                using (tagsLock.Write())
                {
                    // The sequences are compared so that a regrouping which changes nothing does
                    // not set DataChanged.
                    if (!tagUidsOrder.SequenceEqual(namedTagsUids))
                    {
                        tagUidsOrder = namedTagsUids;
                        tagsChanged = true;
                    }
                }
            }
            finally
            {
                tagsLock.ExitUpgradeableReadLock();
            }

            DataChanged |= tagsChanged;
            return tagsChanged;
        }

        private GlobalTag GetStoredTag
            (int uid) => tagsByUid[uid];

        private GlobalTag GetSortedTag
            (int uid) => tagsByUid[uid];
    }
}
