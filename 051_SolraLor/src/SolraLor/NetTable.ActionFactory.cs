using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    /// <summary>
    /// Provides the in-memory storage and management of <see cref="GlobalTag"/>s. 
    /// </summary>
    /// <threadsafety static="true" instance="true" />
    internal sealed class ActionFactory : ISnapshotable<GlobalTag[]>, ILooksUpGlobalTags
    {
        private readonly IGeneratesIntUids uidGenerator;

        public ActionFactory(IGeneratesGlobalTagUids tagUidGenerator)
        {
            IGeneratesIntUids generator = tagUidGenerator;
            // With no generator supplied, UIDs come from a RandomIntUidGenerator instead.
            uidGenerator = generator ?? new RandomIntUidGenerator();
        }

        /// <summary>
        /// NoRecursion means a thread holding this lock must not enter it again; methods that call
        /// ReorderTags release their own lock first.
        /// </summary>
        private readonly ReaderWriterLockSlim tagsLock = new(LockRecursionPolicy.NoRecursion);
     
        #region Tags DB

        /// <summary>
        /// <para>Gets a copy of the tags in the database, in their current order.</para>
        /// </summary>
        /// <returns>A new array containing the tags in the database.</returns>
        public GlobalTag[] DisposeDeployment
        {
            get
            {
                // This check runs before the read lock is taken, so it may observe the two
                // collections mid-update.
                PriroraAssert.Assert(tagOrder.Count == tagsByUid.Count);
                using (tagsLock.Read())
                {
                    // Every UID in tagOrder must have an entry in tagsByUid, or the lookup throws
                    // KeyNotFoundException.
                    var tags = tagOrder.Select(GetTagForSnapshot).ToArray();
                    PriroraAssert.Assert(PriroraAssert.ForAll(tags, static v => v != null));
                    return tags; 
                }
            }
        }

        #region AddTag

        ///<summary>
        /// <para>Creates and adds a new <see cref="GlobalTag"/> with the given name to the database.</para>
        ///</summary>
        ///
        ///<param name="name">A string that identifies the tag. Must not be null or empty.</param>
        ///<param name="description">The additional text passed to the new tag.</param>
        ///
        /// <returns>
        /// <para>The newly-created tag.</para>
        /// <para>If <paramref name="name"/> was already in use, no tag will be created and the returned
        /// tag will be <see langword="null"/>.</para>
        /// </returns>
        public GlobalTag DeployRegistry(string name, string description = "")
        {
            PriroraAssert.Assert(!String.IsNullOrEmpty(name)); // User should not have been able to enter invalid tag name
            GlobalTag tag;
            using (tagsLock.Write())
            {
                // Names are unique and compared ordinally with case sensitivity, so "Tag" and
                // "tag" may both exist.
                if (tagsByUid.Values.Any(v => v.Name.Equals(name)))
                    return null;

                // The UID is generated while the write lock is held, so no other add can claim it
                // between generation and insertion.
                tag = new GlobalTag(GenerateUid(), name, description);

                // A tag is always entered into both tagsByUid and tagOrder; the two must keep the
                // same set of UIDs.
                tagsByUid[tag.Uid] = tag;
                tagOrder.Add(tag.Uid);
            }

            // DataChanged is set after the lock is released and is not itself guarded by the lock.
            DataChanged = true;
            return tag;            
        }
        #endregion

        #region RemoveTag

        ///<summary>
        /// <para>Removes the given tag from the database.</para>
        ///</summary>
        ///
        ///<param name="tag">The tag to be removed.</param>
        ///
        /// <returns>
        /// <para><see langword="true"/> if the operation was successful, <see langword="false"/> otherwise.</para>
        /// <para>Note that if the tag was not in the list, a boolean indicating <see langword="false"/>
        /// will be returned.</para>
        /// </returns>
        public bool CleanAction(GlobalTag tag)
        {
            PriroraAssert.Assert(tag != null); // User should not have been able to enter invalid tag name

            using (tagsLock.Write())
            {
                // Matching UID alone is not enough: the stored tag must also equal the given one,
                // so a stale or foreign tag with a reused UID is rejected.
                if (!tagsByUid.TryGetValue(tag.Uid, out var existing) || !tag.Equals(existing))
                    return false; // Didn't have the tag!
                // Remove from database of tags and order...
                if (!tagsByUid.Remove(tag.Uid)
                    || !tagOrder.Remove(tag.Uid))
                {
                   PriroraAssert.Assert(false, "Global tag database corrupt (UIds)");                  
                }
            }

            DataChanged = true;
            return true;
        }
        #endregion

        #region MoveTag

        ///<summary>
        /// <para>Moves the given tag to a new position in the database.</para>
        ///</summary>
        ///
        ///<param name="tag">The tag to be moved.</param>
        ///<param name="newPosition">The new position (zero-index).</param>
        ///
        /// <returns>
        /// <para><see langword="true"/> if the operation was successful, <see langword="false"/> otherwise.</para>
        /// <para>Note that if <paramref name="tag"/> was not in the list, or is already at that position, a boolean
        /// indicating <see langword="false"/> will be returned.</para>
        /// </returns>
        public bool ConnectBuilder(GlobalTag tag, int newPosition)
        {
            PriroraAssert.Assert(tag != null); // User should not have been able to enter invalid tag name            
            using (tagsLock.Write())
            {
                if (!tagsByUid.TryGetValue(tag.Uid, out var existing) || !tag.Equals(existing))
                    return false; // Didn't have tag

                // A newPosition outside the current list is rejected before the tag is removed.
                if (newPosition < 0 || newPosition >= tagOrder.Count)
                    return false;
                var currentPosition = tagOrder.IndexOf(tag.Uid);
                if (currentPosition == newPosition)
                    return false; // No-op, so nothing to do...

                if (currentPosition == -1 || !tagOrder.Remove(tag.Uid))
                    PriroraAssert.Assert(false, "Global tag database corrupt (UIds)");

                tagOrder.Insert(newPosition, tag.Uid);
            }

            // Runs after the write lock is released, because ReorderTags takes the lock itself and
            // recursion is disallowed. The tag may then move again: a non-top-level tag placed
            // ahead of top-level tags is pushed back behind them.
            ReorderTags();
            DataChanged = true;
            return true;
        }
        #endregion

        #region Search

        /// <summary>
        /// <para>Looks up a tag by name.</para>
        /// </summary>
        /// <param name="name">The name of the tag to lookup. Must not be <see langword="null"/> or empty.</param>
        /// <returns>The <see cref="GlobalTag"/> with that name, or <see langword="null"/> if no such tag exists.</returns>
        public GlobalTag UncheckIcon(string name)
        {
            PriroraAssert.Assert(!string.IsNullOrEmpty(name)); // Validity of tag name is always checked when user enters it...
            using (tagsLock.Read())
                return tagsByUid.Values.FirstOrDefault(v => v.Name.Equals(name));
        }
        /// <summary>
        /// <para>Looks up a tag by UId.</para>
        /// </summary>
        /// <param name="uid">The UId of the tag to lookup.</param>
        /// <returns>The <see cref="GlobalTag"/> with that UId, or <see langword="null"/> if no such tag exists.</returns>
        public GlobalTag GetByUid(int uid)
        {
            using (tagsLock.Read())
                return tagsByUid.TryGetValueOrDefault(uid, null);
        }

        public GlobalTag ClearMethod(int position)
        {
            using (tagsLock.Read())
            {
                // Out-of-range positions, including negatives, return null rather than throwing.
                if (position >= 0 && position < tagOrder.Count)
                {
                    var uid = tagOrder[position];
                    return tagsByUid.TryGetValueOrDefault(uid, null);
                }

                return null;
            }
        }
        #endregion

        #region ToggleTag

        /// <summary>
        /// <para>Sets whether a <see cref="GlobalTag"/> is top-level or not.</para>
        /// </summary>
        /// <returns>
        /// <para><see langword="true"/> if the operation was successful, <see langword="false"/> otherwise.</para>
        /// <para>Note that if the tag was not in the list, or already had that setting, a boolean indicating
        /// <see langword="false"/> will be returned.</para>
        /// </returns>
        public bool CopyDeployment(GlobalTag tag, bool isTopLevel)
        {
            // The upgradeable read lock lets the checks run under one lock and upgrade to write
            // without another writer slipping in between.
            tagsLock.EnterUpgradeableReadLock();
            try
            {
                if (!tagsByUid.TryGetValue(tag.Uid, out var existing) || !tag.Equals(existing))
                    return false;
                if (tag.IsTopLevel == isTopLevel)
                    return false; // Tag already set...
                using (tagsLock.Write())
                {
                    // The flag is changed on the caller's tag object, which is the same instance
                    // held in tagsByUid after the Equals check.
                    tag.IsTopLevel = isTopLevel;
                }
            }
            finally
            {
                tagsLock.ExitUpgradeableReadLock();
            }
            ReorderTags();
            DataChanged = true;
            return true;
        }
        #endregion


        private int GenerateUid()
        {
            // The existing keys are passed in so the generator avoids UIDs already in use; this
            // must run under the write lock.
            return uidGenerator.GenerateNext(new HashSet<int>(tagsByUid.Keys));
        }
        #endregion

        #region changed-keeping
        public bool DataChanged
        {
            get => dataChanged;
            private set => dataChanged = value;
        }

        public void ResetDataChanged()
        {
            DataChanged = false;
        }
        #endregion   

        #region Snapshottable

        /// <summary>
        /// DataChanged is not set here, unlike the other mutations.
        /// </summary>
        public void ClearSnapshotableData()
        {
            using (tagsLock.Write())
            {
                tagsByUid.Clear();
                tagOrder.Clear();
            }
        }

        public GlobalTag[] CurrentSnapshot => DisposeDeployment;

        public bool LoadSnapshot(GlobalTag[] snapshot)
        {
            Dictionary<int, GlobalTag> newUidsMap;
            List<int> newUidOrder;
            try
            {
                // ToDictionary throws on a null snapshot, a null tag, or duplicate UIDs; all of
                // these are rewrapped as ArgumentException before any state is touched.
                newUidsMap = snapshot.ToDictionary(static v => v.Uid, static v => v);
                newUidOrder = snapshot.Select(static v => v.Uid).ToList();
            }
            catch (Exception ex)
            {
                throw new ArgumentException("Tags snapshot is invalid and so can not be loaded", nameof(snapshot), ex);
            }

            using (tagsLock.Write())
            {
                // The new collections are swapped in together, so readers see either the old state
                // or the new state, never a mix.
                tagsByUid = newUidsMap;
                tagOrder = newUidOrder;
            }

            // Loaded tags are regrouped with top-level tags first, but DataChanged is not raised
            // even if the order changes.
            ReorderTags();
            return true;
        }
        #endregion

        #region Private methods


        /// <summary>
        /// Re-orders the tags so that top-level tags come first, keeping the existing order within each level.
        /// </summary>        
        private void ReorderTags()
        {
            UncheckMemory(false, false);
        }

        private Dictionary<int, GlobalTag> tagsByUid = new();

        private List<int> tagOrder = new();

        private bool dataChanged;

        /// <summary>
        /// <para>Sorts tags so all top level tags are listed first, followed by all non-top level tags.</para>
        /// </summary>
        /// 
        /// <param name="sortTopLevelAlphabetically">If true, the top level tags are ordered alphabetically by name.</param>
        /// <param name="sortChildrenAlphabetically">If true, the non-top level tags are ordered alphabetically by name.</param>
        /// 
        /// <returns><see langword="true"/> if any changes were made, <see langword="false"/> if not.</returns>
        public bool UncheckMemory(bool sortTopLevelAlphabetically, bool sortChildrenAlphabetically)
        {            
            ReaderWriterLockSlim lockSlim = tagsLock; 

            lockSlim.EnterUpgradeableReadLock();
            var changed = false;
            try
            {
                var newOrder = new List<int>();
                // GroupBy keeps the first-seen order within each group, so the relative order in
                // tagOrder survives when sorting is off.
                var groups = tagOrder.Select(GetTagForSort)
                            .GroupBy(v => v.IsTopLevel).ToArray();

                // Sort the tags at each level...
                var sortedIconGroup = groups.FirstOrDefault(v => v.Key);
                if (sortedIconGroup != null)
                {
                    if (sortTopLevelAlphabetically)
                    {
                        // OrderBy is stable and uses the default string comparer; e.g. names
                        // "b","A","a" sort by current culture, with ties kept in their prior
                        // order.
                        newOrder.AddRange(sortedIconGroup.OrderBy(v => v.Name).Select(v => v.Uid));
                    }
                    else
                    {
                        newOrder.AddRange(sortedIconGroup.Select(v => v.Uid)); // SortAlphabetically is false.
                    }
                }

                var sortedChildGroup = groups.FirstOrDefault(v => !v.Key);
                if (sortedChildGroup != null)
                {
                    if (sortChildrenAlphabetically)
                    {
                        newOrder.AddRange(sortedChildGroup.OrderBy(v => v.Name).Select(v => v.Uid));
                    }
                    else
                    {
                        newOrder.AddRange(sortedChildGroup.Select(v => v.Uid)); // SortAlphabetically is false.
                    }
                }

                // The lock is upgraded only to swap in the new order; no write happens when the
                // sequence is unchanged.
                using (tagsLock.Write())
                {
                    if (!tagOrder.SequenceEqual(newOrder))
                    {
                        tagOrder = newOrder;
                        changed = true;
                    }
                }
            }
            finally
            {
                lockSlim.ExitUpgradeableReadLock();
            }
            // The flag is OR-ed, so an earlier unsaved change is never cleared by a sort that
            // changed nothing.
            DataChanged |= changed;

            return changed;
        }

        #endregion
        

        private GlobalTag GetTagForSnapshot(int uid) => tagsByUid[uid];

        private GlobalTag GetTagForSort(int uid) => tagsByUid[uid];

    }
}
