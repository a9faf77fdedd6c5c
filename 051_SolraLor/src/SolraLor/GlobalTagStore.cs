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
    /// Represents the common data structures across the app
    /// </summary>
    internal sealed class GlobalTagStore : ISnapshotable<GlobalTag[]>, ILooksUpGlobalTags
    {
        /// <summary>
        /// Lock used to protect access to the protected set
        /// </summary>
        private readonly ReaderWriterLockSlim tagsLock =
            new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);

        /// <summary>
        /// Random generator for new tag UIds
        /// </summary>
        private readonly IGeneratesIntUids uidGenerator;

        /// <summary>
        /// Maps a GlobalTag UId to the respective GlobalTag
        /// </summary>
        private Dictionary<int, GlobalTag> tagsByUid = new Dictionary<int, GlobalTag>();

        /// <summary>
        /// Contains a list of GlobalTag UIds sorted primarily in topmost-first order
        /// </summary>
        private List<int> sortedUids = new List<int>();

        /// <summary>
        /// Creates an empty GlobalTagStore
        /// </summary>
        /// <param name="uidGenerator">Random Uid generator</param>
        public GlobalTagStore(IGeneratesGlobalTagUids uidGenerator)
        {
            // A null generator falls back to a random generator, so callers may pass null.
            IGeneratesIntUids iGeneratesIntUids = uidGenerator;
            this.uidGenerator = ((iGeneratesIntUids != null) ? iGeneratesIntUids : new RandomIntUidGenerator());
        }

        /// <summary>
        /// Tag list sorted primarily with topmost tags at the beginning of the list
        /// </summary>
        public GlobalTag[] SortedTags
        {
            get
            {
                // This check reads both collections before the read lock is taken.
                PriroraAssert.Assert(this.sortedUids.Count == this.tagsByUid.Count);

                using (this.tagsLock.Read())
                {
                    // ResolveTag indexes the dictionary directly, so a uid in the order list with
                    // no matching tag throws KeyNotFoundException instead of yielding null.
                    GlobalTag[] array = this.sortedUids.Select(new Func<int, GlobalTag>(this.ResolveTag)).ToArray<GlobalTag>();
                    PriroraAssert.Assert(PriroraAssert.ForAll(array, (GlobalTag tag) => tag != null));
                    return array;
                }
            }
        }

        /// <summary>
        /// Creates a new tag unless a tag with the same name already exists
        /// </summary>
        /// <param name="name">Tag name</param>
        /// <param name="value">Optional tag value</param>
        /// <returns>Created tag, or null if the name is already in use</returns>
        public GlobalTag CreateTag(string name, string value = "")
        {
            // Names are compared with string.Equals, which is ordinal and case-sensitive, so "Foo"
            // and "foo" can both exist.
            Func<GlobalTag, bool> predicate = (GlobalTag tag) => tag.Name.Equals(name);
            PriroraAssert.Assert(!string.IsNullOrEmpty(name));

            GlobalTag globalTag;
            using (this.tagsLock.Write())
            {
                // The duplicate check and the insert happen under the same write lock, so two
                // callers cannot both create the same name.
                bool flag = this.tagsByUid.Values.Any(predicate);

                if (flag)
                {
                    return null;
                }

                // The lookup and the order list must always hold the same uids; new tags go to the
                // end of the order, even after pinned tags, until the next reorder.
                int num = this.GenerateUid();
                globalTag = new GlobalTag(num, name, value);
                this.tagsByUid[globalTag.Uid] = globalTag;
                this.sortedUids.Add(globalTag.Uid);
            }
            // DataChanged is set outside the lock, after the tag is visible to readers.
            this.DataChanged = true;
            return globalTag;
        }

        /// <summary>
        /// Deletes a global tag
        /// </summary>
        /// <param name="tag">The tag to delete</param>
        /// <returns>True if the tag has been deleted, false otherwise</returns>
        public bool DeleteTag(GlobalTag tag)
        {
            PriroraAssert.Assert(tag != null);

            using (this.tagsLock.Write())
            {
                GlobalTag globalTag;

                // It may not be present
                if (!this.tagsByUid.TryGetValue(tag.Uid, out globalTag) ||
                    !tag.Equals(globalTag))
                {
                    return false;
                }

                // Remove all occurrences of the globalTag from the data structures
                if (!this.tagsByUid.Remove(tag.Uid) || !this.sortedUids.Remove(tag.Uid))
                {
                    PriroraAssert.Assert(false, "Global tag database corrupt (UIds)");
                }
            }
            this.DataChanged = true;
            return true;
        }

        /// <summary>
        /// Moves a tag to a new index in the topmost sorting. The order is then restored
        /// so that pinned tags stay ahead of the others.
        /// </summary>
        /// <param name="tag">Tag to move</param>
        /// <param name="index">New topmost position to set</param>
        /// <returns>True if the tag has been moved, false otherwise</returns>
        public bool MoveTag(GlobalTag tag, int index)
        {
            PriroraAssert.Assert(tag != null);

            using (this.tagsLock.Write())
            {
                GlobalTag globalTag;

                // It may not be present
                if (!this.tagsByUid.TryGetValue(tag.Uid, out globalTag) ||
                    !tag.Equals(globalTag))
                {
                    return false;
                }

                int num = this.sortedUids.IndexOf(tag.Uid);
                // Moving to the current index is reported as no change and leaves the flags
                // untouched.
                if (num == index)
                {
                    return false;
                }
                if (num == -1 || !this.sortedUids.Remove(tag.Uid))
                {
                    PriroraAssert.Assert(false, "Global tag database corrupt (UIds)");
                }
                // The index applies to the list after removal. Insert throws
                // ArgumentOutOfRangeException if the index is below zero or above the remaining
                // count, and the write lock is still released.
                this.sortedUids.Insert(index, tag.Uid);
            }
            // The requested position may not last: RestoreOrder moves all pinned tags ahead of the
            // others. For example, an unpinned tag moved to index 0 ends up just after the last
            // pinned tag.
            this.RestoreOrder();
            this.DataChanged = true;
            return true;
        }

        /// <summary>
        /// Finds and returns a Tag with a certain name
        /// </summary>
        /// <param name="name">Tag name</param>
        /// <returns>Found Tag or null</returns>
        public GlobalTag FindByName(string name)
        {
            Func<GlobalTag, bool> predicate = (GlobalTag tag) => tag.Name.Equals(name);
            PriroraAssert.Assert(!string.IsNullOrEmpty(name));
            GlobalTag result;
            using (this.tagsLock.Read())
            {
                // If names ever repeated, this would return whichever match the dictionary yields
                // first, not the first in display order.
                result = this.tagsByUid.Values.FirstOrDefault(predicate);
            }
            return result;
        }

        /// <summary>Retrieves a {GlobalTag} by UiD.</summary>
        /// <param name="uid">UiD of the tag to be retrieved.</param>
        /// <returns>
        /// The requested tag or null if the UiD is invalid.
        /// </returns>
        public GlobalTag GetByUid(int uid)
        {
            GlobalTag result;
            using (this.tagsLock.Read())
            {
                // An unknown uid yields null instead of throwing.
                result = this.tagsByUid.TryGetValueOrDefault(uid, null);
            }
            return result;
        }

        /// <summary>Retrieves a {GlobalTag} by its UI position.</summary>
        /// <param name="index">UI index of the tag to be retrieved.</param>
        /// <returns>
        /// The requested tag or null if the index is invalid.
        /// </returns>
        public GlobalTag GetByIndex(int index)
        {
            GlobalTag byUid;

            using (this.tagsLock.Read())
            {
                if (index >= 0 && index < this.sortedUids.Count)
                {
                    int uid = this.sortedUids[index];
                    // The lookup is done directly because the read lock is already held and the
                    // lock uses NoRecursion.
                    byUid = this.tagsByUid.TryGetValueOrDefault(uid, null);
                }
                else
                {
                    byUid = null;
                }
            }

            return byUid;
        }

        /// <summary>
        /// Pins or un-pins a tag.
        /// </summary>
        /// <param name="tag">Tag to be modified</param>
        /// <param name="isTopLevel">New pin state</param>
        /// <returns>True if the pin state has been changed, false otherwise</returns>
        public bool SetTopLevel(GlobalTag tag, bool isTopLevel)
        {
            // The upgradeable lock keeps the presence check and the flag change atomic, while
            // still letting plain readers in until the write.
            this.tagsLock.EnterUpgradeableReadLock();
            try
            {
                GlobalTag globalTag;

                // It may not be present
                if (!this.tagsByUid.TryGetValue(tag.Uid, out globalTag) || !tag.Equals(globalTag))
                {
                    return false;
                }

                if (tag.IsTopLevel == isTopLevel)
                {
                    return false;
                }

                using (this.tagsLock.Write())
                {
                    // The flag is changed on the caller's instance. This is the stored instance
                    // only because the Equals check above passed.
                    tag.IsTopLevel = isTopLevel;
                }
            }
            finally
            {
                this.tagsLock.ExitUpgradeableReadLock();
            }

            // The reorder runs after the lock is released, so another writer can act in between;
            // ReorderTags rebuilds the order from the current state.
            this.RestoreOrder();

            this.DataChanged = true;
            return true;
        }

        /// <summary>
        /// Generates a Uid that is not used by any stored tag.
        /// </summary>
        /// <returns>A generated unique Uid</returns>
        private int GenerateUid()
        {
            // The set of current keys is passed so the generator can avoid uids already in use.
            return this.uidGenerator.GenerateNext(new HashSet<int>(this.tagsByUid.Keys));
        }

        #region Implementation of ISnapshotable<out GlobalTag[]>

        /// <summary>
        /// Gets a value indicating whether the data has changed since last check
        /// </summary>
        public bool DataChanged
        {
            get; private set;
        }

        /// <summary>
        /// Resets DataChanged flag
        /// </summary>
        public void ResetDataChanged()
        {
            this.DataChanged = false;
        }

        /// <summary>
        /// Clears internal data
        /// </summary>
        public void ClearSnapshotableData()
        {
            // DataChanged is not set here, so a clear on its own is not reported as a change.
            using (this.tagsLock.Write())
            {
                this.tagsByUid.Clear();
                this.sortedUids.Clear();
            }
        }

        /// <summary>
        /// Gets a readonly reference to all tags
        /// </summary>
        public GlobalTag[] CurrentSnapshot
        {
            get { return this.SortedTags; }
        }

        /// <summary>
        /// Loads a collection of tags
        /// </summary>
        /// <param name="snapshot">A reference to the snapshot</param>
        /// <returns>True if the snapshot has been loaded, false otherwise</returns>
        public bool LoadSnapshot(GlobalTag[] snapshot)
        {
            Dictionary<int, GlobalTag> dictionary;
            List<int> values;
            try
            {
                // ToDictionary throws on a duplicate uid, and a null snapshot or null entry throws
                // as well. Any of these becomes an ArgumentException, and the current data stays
                // untouched.
                dictionary = snapshot.ToDictionary((GlobalTag tag) => tag.Uid, (GlobalTag tag) => tag);
                values = snapshot.Select(new Func<GlobalTag, int>(tag => tag.Uid)).ToList<int>();
            }
            catch (Exception innerException)
            {
                throw new ArgumentException("Tags snapshot is invalid and so can not be loaded", "snapshot", innerException);
            }
            using (this.tagsLock.Write())
            {
                // Both collections are replaced together, so readers never see one new and one
                // old.
                this.tagsByUid = dictionary;
                this.sortedUids = values;
            }

            // The loaded order is kept except that pinned tags are moved ahead. DataChanged is
            // raised only if that reorder changes the order.
            this.RestoreOrder();

            return true;
        }

        #endregion

        /// <summary>
        /// Restores the order so that pinned tags come before the others
        /// </summary>
        private void RestoreOrder()
        {
            this.ReorderTags(false, false);
        }

        /// <summary>
        /// Puts pinned tags ahead of the others and stores the new order if it differs
        /// from the current one
        /// </summary>
        /// <param name="sortTopLevelByName">True to sort the pinned tags by name</param>
        /// <param name="sortOthersByName">True to sort the un-pinned tags by name</param>
        /// <returns>True if an ordering change was detected, false otherwise</returns>
        public bool ReorderTags(bool sortTopLevelByName, bool sortOthersByName)
        {
            this.tagsLock.EnterUpgradeableReadLock();
            bool flag = false;
            try
            {
                List<int> list = new List<int>();
                // GroupBy keeps the original relative order inside each group, so an unsorted
                // group keeps the user's order.
                IGrouping<bool, GlobalTag>[] array = (from uid in this.sortedUids
                                                      select this.ResolveTagForOrdering(uid) into tag
                                                      group tag by tag.IsTopLevel).ToArray<IGrouping<bool, GlobalTag>>();
                IGrouping<bool, GlobalTag> grouping = array.FirstOrDefault((IGrouping<bool, GlobalTag> group) => group.Key);
                if (grouping != null)
                {
                    if (sortTopLevelByName)
                    {
                        list.AddRange(from tag in from tag in grouping
                                      orderby tag.Name
                                      select tag
                                      select tag.Uid);
                    }
                    else
                    {
                        list.AddRange(from tag in grouping
                                      select tag.Uid);
                    }
                }
                IGrouping<bool, GlobalTag> grouping2 = array.FirstOrDefault((IGrouping<bool, GlobalTag> group) => !group.Key);
                if (grouping2 != null)
                {
                    if (sortOthersByName)
                    {
                        list.AddRange(from tag in from tag in grouping2
                                      orderby tag.Name
                                      select tag
                                      select tag.Uid);
                    }
                    else
                    {
                        list.AddRange(from tag in grouping2
                                      select tag.Uid);
                    }
                }

                // The upgrade to a write lock happens only here. Rebuilding the list under the
                // upgradeable lock lets readers continue meanwhile.
                using (this.tagsLock.Write())
                {
                    // The list is replaced only when the order actually differs, so a reorder that
                    // changes nothing does not set DataChanged.
                    if (!this.sortedUids.SequenceEqual(list))
                    {
                        this.sortedUids = list;
                        flag = true;
                    }
                }
            }
            finally
            {
                this.tagsLock.ExitUpgradeableReadLock();
            }

            this.DataChanged |= flag;

            return flag;
        }

        private GlobalTag ResolveTag(int uid)
        {
            return this.tagsByUid[uid];
        }

        private GlobalTag ResolveTagForOrdering(int uid)
        {
            return this.tagsByUid[uid];
        }
    }
}
