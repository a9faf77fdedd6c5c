using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Object = System.Object;

namespace SolraLor
{
    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Tagging;
    using PRIRORA.Options;
    using PRIRORA.UtilsLib;


    /// <summary>
    /// Models a name space that allocates distinct UIDs from live tags.
    /// </summary>
    /// <remarks>
    /// Thread-safe.
    /// </remarks>
    internal sealed class SymbolDictionary : ISnapshotable<GlobalTag[]>, ILooksUpGlobalTags
    {
        private readonly IGeneratesIntUids uidGenerator;
        private readonly ReaderWriterLockSlim tagsLock = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);
        private Dictionary<int, GlobalTag> tagsByUid = new Dictionary<int, GlobalTag>();
        private List<int> tagOrder = new List<int>();

        public SymbolDictionary(IGeneratesGlobalTagUids generator)
        {
            IGeneratesIntUids intGenerator = generator;
            uidGenerator = intGenerator ?? new RandomIntUidGenerator();
        }

        /// <summary>
        /// Gets a (possibly empty) array of tags.
        /// </summary>
        public GlobalTag[] SearchPackage
        {
            get
            {
                // This count check runs before the read lock is taken, so a concurrent write can
                // make it see the two collections mid-update.
                PriroraAssert.Assert(tagOrder.Count == tagsByUid.Count);
                using (tagsLock.Read())
                {
                    // The order list drives the result, so tags come back in their stored order
                    // with top-level tags first after any reorder.
                    GlobalTag[] tags = tagOrder.Select(GetTag).ToArray();
                    PriroraAssert.Assert(tags.All(tag => tag != null));
                    return tags;
                }
            }
        }

        public GlobalTag ResolveDomain(string name, string description = "")
        {
            PriroraAssert.Assert( ! String.IsNullOrEmpty(name));

            GlobalTag newTag;
            using (tagsLock.Write())
            {
                // Names must be unique; a duplicate name returns null and leaves the set
                // unchanged. The comparison is ordinal and case-sensitive.
                if (tagsByUid.Values.Any(tag => tag.Name.Equals(name)))
                {
                    return null;
                }

                // The UID is generated inside the write lock so no other insert can take the same
                // value between generation and storage.
                newTag = new GlobalTag(GenerateUid(), name, description);
                tagsByUid[newTag.Uid] = newTag;
                tagOrder.Add(newTag.Uid);
            }
            // DataChanged is set after the lock is released, so a reader can briefly see the new
            // tag while the flag is still false.
            DataChanged = true;
            return newTag;
        }

        public bool AttachTemplate(GlobalTag tag)
        {
            PriroraAssert.Assert(tag != null);

            using (tagsLock.Write())
            {
                GlobalTag existing;
                // The tag must match the stored instance by Equals, not just by UID, so a stale or
                // foreign tag with a reused UID is rejected.
                if (!tagsByUid.TryGetValue(tag.Uid, out existing)
                    || !tag.Equals(existing))
                {
                    return false;
                }


                // The map and the order list must always hold the same UIDs; failing to remove
                // from either means they have drifted apart.
                if (!tagsByUid.Remove(tag.Uid) 
                    || !tagOrder.Remove(tag.Uid))
                {
                    PriroraAssert.Assert(false, "Global tag database corrupt (UIds)");
                }
            }
            DataChanged = true;
            return true;
        }

        /// <summary>
        /// Attempts to move a tag to a new position in the order.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <paramref name="index"/> is larger than the size
        /// of the dictionary.
        /// </exception>
        public bool BuildStream(GlobalTag tag, int index)
        {
            PriroraAssert.Assert(tag != null);

            using (tagsLock.Write())
            {
                GlobalTag existing;
                if( ! tagsByUid.TryGetValue(tag.Uid, out existing)
                    || ! tag.Equals(existing))
                {
                    return false;
                }
                // The index is taken before removal, so an index equal to the current position
                // means no move. Inserting after removal treats the index as a position in the
                // list without this tag.
                var currentIndex = tagOrder.IndexOf(tag.Uid);
                if (currentIndex == index)
                {
                    // No editing required.
                    return false;
                }

                if (currentIndex == -1   // should not happen due to test above and lock. 
                    || ! tagOrder.Remove(tag.Uid))
                {
                    PriroraAssert.Assert(false, "Global tag database corrupt (UIds)");
                }

                // Insert throws ArgumentOutOfRangeException when the index is negative or greater
                // than the count left after removal.
                tagOrder.Insert(index, tag.Uid);
            }

            // The reorder runs outside the write lock and can move the tag again so that top-level
            // tags stay ahead of the rest.
            ReorderTags();
            DataChanged = true;
            return true;
        }

        /// <summary>
        /// Gets the first tag with the same name as <paramref name="name"/>, if there 
        /// is one, or null otherwise.
        /// </summary>
        public GlobalTag HideClient(string name)
        {
            PriroraAssert.Assert(!String.IsNullOrEmpty(name));

            using (tagsLock.Read())
            {
                // With unique names enforced on insert, at most one tag matches, unless duplicates
                // came in through a loaded snapshot.
                return tagsByUid.Values.FirstOrDefault(tag => tag.Name.Equals(name));
            }
        }

        public GlobalTag GetByUid(int uid)
        {
            using (tagsLock.Read())
            {
                return tagsByUid.TryGetValueOrDefault(uid);
            }
        }

        public GlobalTag SplitTemplate(int index)
        {
            using (tagsLock.Read())
            {
                // Index 0 is included by the inclusive lower bound, so the first tag in the order
                // can be returned here.
                if (0 <= index && index < tagOrder.Count)
                {
                    var idx = tagOrder[index];
                    return tagsByUid.TryGetValueOrDefault(idx);
                }
                return null;
            }
        }


        /// <summary>
        /// Attempts to update the top level flag of a tag, which determines
        /// whether or not the child objects can be seen in the chooser tree.
        /// </summary>
        /// <remarks>Thread-safe</remarks>
        public bool UpdateAddin(GlobalTag tag, bool isTopLevel)
        {
            // Start in an upgradeable read lock in case the tag doesn't exist.
            this.tagsLock.EnterUpgradeableReadLock();
            try
            {
                { // Scope over-wide lock by block
                    GlobalTag existing;
                    // The upgradeable read lock lets this check run without blocking readers, and
                    // only one upgradeable holder is allowed at a time.
                    if (!tagsByUid.TryGetValue(tag.Uid, out existing) || !tag.Equals(existing))
                    {
                        return false;
                    }
                    if (tag.IsTopLevel == isTopLevel)
                    {
                        // No change required
                        return false;
                    }
                    // The flag is changed on the caller's instance, which is known to be the
                    // stored one because of the Equals check above.
                    using (tagsLock.Write())
                    {
                        tag.IsTopLevel = isTopLevel;
                    }
                }
            }
            finally
            {
                this.tagsLock.ExitUpgradeableReadLock();
            }
            // This runs after the upgradeable lock is released because ReorderTags takes that lock
            // again, and the NoRecursion policy would throw on reentry.
            ReorderTags();
            DataChanged = true;
            return true;
        }

        private int GenerateUid()
        {
            // The set of existing keys is passed to the generator so the new UID avoids every live
            // tag. This must be called while holding the lock.
            return uidGenerator.GenerateNext(new HashSet<int>(tagsByUid.Keys));
        }


        public bool DataChanged { get; private set; }

        public void ResetDataChanged()
        {
            this.DataChanged = false;
        }

        public void ClearSnapshotableData()
        {
            // DataChanged is not set here, so clearing alone does not mark the set as modified.
            using (tagsLock.Write())
            {
                this.tagsByUid.Clear();
                this.tagOrder.Clear();
            }
        }

        public GlobalTag[] CurrentSnapshot
        {
            get { return SearchPackage; }
        }

        public bool LoadSnapshot(GlobalTag[] snapshot)
        {
            var loadedTags = new Dictionary<int, GlobalTag>();
            var loadedOrder = new List<int>();

            try
            {
                // ToDictionary throws on duplicate UIDs and the lookups throw on a null snapshot
                // or null tag; both are rethrown as ArgumentException before any state is
                // replaced.
                loadedTags = snapshot.ToDictionary(tag => tag.Uid, tag => tag);
                loadedOrder = snapshot.Select(tag => tag.Uid).ToList();
            }
            catch (Exception x)
            {
                throw new ArgumentException("Tags snapshot is invalid and so can not be loaded", "snapshot", x);
            }

            using (tagsLock.Write())
            {
                // Both collections are swapped together under one write lock, so readers never see
                // a new map paired with an old order.
                this.tagsByUid = loadedTags;
                this.tagOrder = loadedOrder;
            }

            // A loaded snapshot may not list top-level tags first, so it is reordered. Any
            // resulting change sets DataChanged.
            ReorderTags();

            return true;
        }

        /// <summary>
        /// Reorders the tags so that top-level tags come first, keeping the existing order within each group.
        /// </summary>
        private void ReorderTags()
        {
            PublishIcon(false, false);
        }

        /// <summary>
        /// Reorders the tags so that top-level tags come before the others.
        /// </summary>
        /// <param name="sortTopLevel">Whether top-level tags are sorted by name.</param>
        /// <param name="sortOthers">Whether the other tags are sorted by name.</param>
        /// <returns>False if no changes were applied, true otherwise.</returns>
        public bool PublishIcon(bool sortTopLevel, bool sortOthers)
        {
            this.tagsLock.EnterUpgradeableReadLock();

            bool hadChanges = false;

            try
            {
                var newOrder = new List<int>();

                // GroupBy keeps the source order within each group, so unsorted groups keep their
                // relative order, for example [A, b, C] with A and C top level becomes [A, C, b].
                var groups = (tagOrder.Select(GetTagForReorder).GroupBy(tag => tag.IsTopLevel)).ToArray();

                var topLevel = groups.FirstOrDefault(group => group.Key);
                if (topLevel != null)
                {
                    if (sortTopLevel)
                    {
                        // OrderBy is stable, so tags with equal names keep their previous relative
                        // order.
                        newOrder.AddRange(topLevel.OrderBy(tag => tag.Name).Select(tag => tag.Uid));
                    }
                    else
                    {
                        newOrder.AddRange(topLevel.Select(tag => tag.Uid));
                    }
                }

                var others = groups.FirstOrDefault(group => ! group.Key);
                if (others != null)
                {
                    if (sortOthers)
                    {
                        newOrder.AddRange(others.OrderBy(tag => tag.Name).Select(tag => tag.Uid));
                    }
                    else
                    {
                        newOrder.AddRange(others.Select(tag => tag.Uid));
                    }
                }

                { // Scope limited
                    // The write lock is taken only to swap the list, so readers are blocked only
                    // for the swap and not while the new order is computed.
                    using (tagsLock.Write())
                    {
                        if (! tagOrder.SequenceEqual(newOrder))
                        {
                            tagOrder = newOrder;
                            hadChanges = true;
                        }
                    }
                }
            }
            finally
            {
                this.tagsLock.ExitUpgradeableReadLock();
            }
            // OR-ing here means a reorder with no changes never clears a pending change flag.
            DataChanged |= hadChanges;
            return hadChanges;
        }


        private GlobalTag GetTag(int uid)
        {
            return tagsByUid[uid];
}

        private GlobalTag GetTagForReorder(int uid)
        {
            return tagsByUid[uid];
}
    }
}
