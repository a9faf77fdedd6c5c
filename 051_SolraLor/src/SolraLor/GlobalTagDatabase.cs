using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PRIRORA.SolraLor;
using PRIRORA.UtilsLib; 
using PRIRORA.SolraLor.Tagging;

namespace SolraLor
{
    /// <summary>Holds the <see cref="GlobalTag"/>s, looked up by their unique ids, together with the order in which they are shown.
    /// Top-level tags are always kept ahead of the others.</summary>
    internal sealed class GlobalTagDatabase : ISnapshotable<GlobalTag[]>, ISnapshotable, IHasMutableData, ILooksUpGlobalTags
    {
        /// <summary>
        /// Always set by the constructor; when no generator is passed in, a random one is used.
        /// </summary>
        private readonly IGeneratesIntUids intUIdGenerator;

        /// <summary>Guards the tag collections against concurrent access.</summary>
        private readonly ReaderWriterLockSlim dataLock = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);

        /// <summary>All tags, in their current order, with every UId resolved to its <see cref="GlobalTag"/>.</summary>
        public GlobalTag[] OrderedTags
        {
            get
            {
                // This check runs before the read lock is taken, so a concurrent writer can
                // briefly make the counts differ.
                PriroraAssert.Assert(orderedUIds.Count == globalTagsByUid.Count); // Should always be in lists vs dictionaries.

                using (this.dataLock.Read())
                {
                    // Every id in the order must have a dictionary entry, or the indexer throws
                    // KeyNotFoundException.
                    GlobalTag[] result = this.orderedUIds.Select(this.LookUpTag).ToArray();

                    PriroraAssert.Assert(PriroraAssert.ForAll(result, x => x != null));

                    return result;
                }
            }
        }

        /// <summary>
        /// Looks up the GlobalTag objects using their UID.
        /// </summary>
        private Dictionary<int, GlobalTag> globalTagsByUid = new Dictionary<int, GlobalTag>();

        /// <summary>
        /// The UIds of the tags in their display order.
        /// </summary>
        private List<int> orderedUIds = new List<int>();

        public GlobalTagDatabase(IGeneratesGlobalTagUids uidGenerator)
        {
            IGeneratesIntUids generator = uidGenerator;
            // Falls back to a random generator when none is given, so a UId is never left
            // ungenerated.
            this.intUIdGenerator = generator ?? new RandomIntUidGenerator();
        }

        public void ResetDataChanged() { this.DataChanged = false; }

        /// <summary>Uses the UID that's part of <see cref="GlobalTag"/> to get the object</summary>
        /// <param name="uid"></param>
        public GlobalTag GetByUid(int uid) { using (this.dataLock.Read()) return this.globalTagsByUid.TryGetValueOrDefault(uid); }

        /// <summary>Gets the <see cref="GlobalTag"/> at the given position of the display order</summary>
        public GlobalTag GetByIndex(int index)
        {
            // The dictionary is read directly, since this read lock is already held and
            // NoRecursion forbids taking it again.
            using (this.dataLock.Read())
                return index >= 0 && index < this.orderedUIds.Count
                    ? this.globalTagsByUid.TryGetValueOrDefault(this.orderedUIds[index])
                    : null;
        }

        /// <summary>Creates and ADDs a new <see cref="GlobalTag"/> of this name (unless one of this name already exists)</summary>
        public GlobalTag CreateTag(string name, string description = "")
        {
            PriroraAssert.Assert(!string.IsNullOrEmpty(name));

            GlobalTag result;
            using (this.dataLock.Write())
            {
                // Name matching is ordinal and case-sensitive, so "Tag" and "tag" can both exist.
                // Duplicates return null, and DataChanged stays unchanged.
                if (this.globalTagsByUid.Values.Any(x => x.Name.Equals(name))) return null; //Don't add multiple with same name

                // GenerateUid runs under the write lock, so the set of taken ids cannot change
                // before the new tag is stored.
                result = new GlobalTag(this.GenerateUid(), name, description);
                this.globalTagsByUid[result.Uid] = result;
                this.orderedUIds.Add(result.Uid);
            }
            // New tags are appended at the end and are not regrouped, even if they are already top
            // level.
            this.DataChanged = true;
            return result;
        }

        /// <summary>Removes the given tag from the collection</summary>
        public bool DeleteTag(GlobalTag tag)
        {
            PriroraAssert.Assert(tag != null);
            using (this.dataLock.Write())
            {
                // Only the exact instance held for that UId is removed; an equal UId on another
                // object is rejected.
                if (!this.globalTagsByUid.TryGetValue(tag.Uid, out var existing) || !tag.Equals(existing)) return false;

                if (!this.globalTagsByUid.Remove(tag.Uid) || !this.orderedUIds.Remove(tag.Uid))
                    PriroraAssert.Assert(false, "Global tag database corrupt (UIds)");
            }
            this.DataChanged = true;
            return true;
        }

        /// <summary>Finds the tag with the given name, if there is one</summary>
        public GlobalTag GetByName(string name)
        {
            PriroraAssert.Assert(!string.IsNullOrEmpty(name));
            using (this.dataLock.Read())
                return this.globalTagsByUid.Values.FirstOrDefault(x => x.Name.Equals(name));
        }

        /// <summary>Sets whether the given tag is top level, and regroups the tags accordingly.</summary>
        public bool SetTopLevel(GlobalTag tag, bool isTopLevel)
        {
            // An upgradeable read is the only lock mode that can later take the write lock without
            // first releasing the read.
            this.dataLock.EnterUpgradeableReadLock();
            try
            {
                if (!this.globalTagsByUid.TryGetValue(tag.Uid, out var existing) || !tag.Equals(existing)) return false;
                // Returns false when nothing would change, leaving DataChanged untouched.
                if (tag.IsTopLevel == isTopLevel) return false;

                using (this.dataLock.Write())
                    tag.IsTopLevel = isTopLevel;
            }
            finally
            {
                this.dataLock.ExitUpgradeableReadLock();
            }
            // Regrouping happens after the lock is released, so another thread can act in between.
            this.RegroupTags();

            this.DataChanged = true;
            return true;
        }

        /// <summary>Moves the given tag to the given position of the display order.</summary>
        public bool MoveTag(GlobalTag tag, int index)
        {
            PriroraAssert.Assert(tag != null);
            using (this.dataLock.Write())
            {
                if (!this.globalTagsByUid.TryGetValue(tag.Uid, out var existing) || !tag.Equals(existing)) return false;
                // Both the check and the move run under one write lock, so the position found is
                // still current at the Insert.
                var p = this.orderedUIds.IndexOf(tag.Uid);
                // Moving to the current position is a no-op. Any other index must be within the
                // list once the tag is removed, or Insert throws.
                if (p == index) return false;

                if (p == -1 || !this.orderedUIds.Remove(tag.Uid))
                    PriroraAssert.Assert(false, "Global tag database corrupt (UIds)");

                this.orderedUIds.Insert(index, tag.Uid);
            }
            // The move can be undone here: a tag placed on the wrong side of the top-level
            // boundary is pushed back into its group.
            this.RegroupTags();

            this.DataChanged = true;
            return true;
        }

        /// <summary>Creates a unique UId (across the current database, else this wouldn't have any meaningful use in streaming files)</summary>
        private int GenerateUid() => this.intUIdGenerator.GenerateNext(new HashSet<int>(this.globalTagsByUid.Keys));

        #region ISnapshotable implementation
        /// <summary>Implementation of <see cref="ISnapshotable{TSnapshotType}.DataChanged"/></summary>
        public bool DataChanged { get; private set; }

        public void ClearSnapshotableData() { using (this.dataLock.Write()) { this.globalTagsByUid.Clear(); this.orderedUIds.Clear(); } }
        /// <summary>
        /// Returns a new array each time, so callers never hold the live list.
        /// </summary>
        public GlobalTag[] CurrentSnapshot => OrderedTags;

        public bool LoadSnapshot(GlobalTag[] snapshot)
        {
            Dictionary<int, GlobalTag> newGlobalTagsLookup;
            List<int> newOrderedUIds;

            try
            {
                // A duplicate UId or a null element throws, which is reported as an
                // ArgumentException. A null snapshot is also rejected, with an
                // ArgumentNullException thrown directly.
                newGlobalTagsLookup = snapshot
                    .ToDictionary(x => x.Uid, x => x);
                newOrderedUIds = snapshot.Select(x => x.Uid).ToList();
            }
            catch (Exception ex)
            {
                throw new ArgumentException("Tags snapshot is invalid and so can not be loaded", nameof(snapshot), ex);
            }

            // The new collections are built before the lock is taken, so a bad snapshot leaves the
            // current data untouched.
            using (this.dataLock.Write())
            {
                this.globalTagsByUid = newGlobalTagsLookup;
                this.orderedUIds = newOrderedUIds;
            }
            // DataChanged is only set if regrouping reorders the tags. A loaded snapshot otherwise
            // counts as unchanged.
            this.RegroupTags();
            return true;
        }

        #endregion ISnapshotable Members

        private void RegroupTags() { this.SortTags(false, false); }

        /// <summary>
        /// Puts the top-level tags ahead of the others, optionally sorting either group by name.
        /// </summary>
        /// <param name="sortTopLevel">Whether to sort the top-level tags by name.</param>
        /// <param name="sortOthers">Whether to sort the other tags by name.</param>
        /// <returns>
        /// Whether the order changed.
        /// </returns>
        public bool SortTags(bool sortTopLevel, bool sortOthers)
            {
                this.dataLock.EnterUpgradeableReadLock();
                bool changed = false;
                try
                {
                    var rootUIds = new List<int>();
                    // GroupBy keeps each tag's existing relative order, so an unsorted group keeps
                    // the user's order.
                    var byType = this.orderedUIds.Select(this.LookUpTagForGrouping).GroupBy(x => x.IsTopLevel).ToArray();
                    var roots = byType.FirstOrDefault(x => x.Key);
                    if (roots != null)
                    {
                        if (sortTopLevel) rootUIds.AddRange(roots.OrderBy(x => x.Name).Select(x => x.Uid));
                        else rootUIds.AddRange(roots.Select(x => x.Uid));
                    }

                    var notRoots = byType.FirstOrDefault(x => !x.Key);
                    if (notRoots != null)
                    {
                        if (sortOthers) rootUIds.AddRange(notRoots.OrderBy(x => x.Name).Select(x => x.Uid));
                        else rootUIds.AddRange(notRoots.Select(x => x.Uid));
                    }

                    // The write lock is needed only for the swap; the new order is built while
                    // holding just the upgradeable read.
                    using (this.dataLock.Write()) // Locked to ensure mutation by this object is single-threaded.
                    {
                        if (!this.orderedUIds.SequenceEqual(rootUIds))
                        {
                            this.orderedUIds = rootUIds;
                            changed = true;
                        }
                    }
                }
                finally
                {
                    this.dataLock.ExitUpgradeableReadLock();
                }
                // Uses OR, so a false result never clears an earlier unsaved change.
                this.DataChanged |= changed;
                return changed;
            }

        private GlobalTag LookUpTag(int uid) { return this.globalTagsByUid[uid]; }

        private GlobalTag LookUpTagForGrouping(int uid) { return this.globalTagsByUid[uid]; }

    }
}
