using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using PRIRORA.SolraLor;
using PRIRORA.UtilsLib;
using PRIRORA.SolraLor.Tagging;

namespace SolraLor
{
    /// <summary>
    /// A thread-safe, ordered database of <see cref="GlobalTag"/>s,
    /// in which top level global tags always come before the others.
    /// </summary>
    sealed class ConditionList : ISnapshotable<GlobalTag[]>, IHasMutableData, ILooksUpGlobalTags
    {
        /// <summary>
        /// The global tags, keyed by uid.
        /// </summary>
        private Dictionary<int, GlobalTag>  tagsByUid = new Dictionary<int, GlobalTag>();

        /// <summary>
        /// The uids of the global tags, in order.
        /// </summary>
        private List<int> tagOrder = new List<int>();

        /// <summary>
        /// Guards the global tags and their order.
        /// </summary>
        private readonly ReaderWriterLockSlim tagLock = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);

        /// <summary>
        /// Indicates whether the data has changed since it was last reset.
        /// </summary>
        private bool dataChanged;

        /// <summary>
        /// Generates the uids of new global tags.
        /// </summary>
        private readonly IGeneratesIntUids          uidGenerator;

        /// <summary>
        /// Creates an initially empty database.
        /// </summary>
        /// <param name="uidGenerator">
        /// The generator used to create unique uids for global tags;
        /// a random generator is used if null.
        /// </param>
        public ConditionList(IGeneratesGlobalTagUids uidGenerator)
        {
            // A null argument falls through to the random generator; a non-null generator that
            // does not also implement IGeneratesIntUids makes this cast throw
            // InvalidCastException.
            this.uidGenerator = (IGeneratesIntUids)uidGenerator ?? new RandomIntUidGenerator();
        }

        /// <summary>
        /// The <see cref="GlobalTag"/>s in this database, in order.
        ///
        /// This property is thread-safe.
        /// </summary>
        public GlobalTag[] Tags
        {
            get
            {
                PriroraAssert.Assert(tagOrder.Count == tagsByUid.Count);

                using (tagLock.Read())
                {
                    // ToArray copies the order while the read lock is held, so callers get a fixed
                    // array; the GlobalTag objects in it are still the stored instances.
                    GlobalTag[] result = tagOrder.Select(GetStoredTag).ToArray();

                    PriroraAssert.Assert(PriroraAssert.ForAll(result, tag => tag != null));

                    return result;
                }
            }
        }

        /// <summary>
        /// Attempts to add a global tag to this database.
        ///
        /// This method is thread-safe.
        /// </summary>
        /// <returns>
        /// The new global tag, or null if a global tag with the specified name
        /// is already in the database.
        /// </returns>
        public GlobalTag Add(string name,
                                      string secondaryName = "")
        {
            PriroraAssert.Assert(!String.IsNullOrEmpty(name));

            GlobalTag result;

            using (tagLock.Write())
            {
                // Names are compared with ordinal, case-sensitive string equality; a duplicate
                // returns null and leaves DataChanged as it was.
                if (tagsByUid.Values.Any(tag => tag.Name.Equals(name)))
                {
                    return null;
                }

                // The uid is generated under the same write lock as the insert, so no other thread
                // can take it in between.
                result = new GlobalTag(GenerateUid(), name, secondaryName);
                tagsByUid[result.Uid] = result;
                tagOrder.Add(result.Uid);
            }
            
            DataChanged = true;

            return result;
        }

        /// <summary>
        /// Attempts to remove a global tag from this database.
        ///
        /// This method is thread-safe.
        /// </summary>
        /// <returns>
        /// Whether or not the specified global tag was removed from this database.
        /// </returns>
        public bool Remove(GlobalTag tag)
        {
            PriroraAssert.Assert(tag != null);
            
            using (tagLock.Write())
            {
                GlobalTag globalTag;
                // The Equals check stops a different object that happens to share a stored uid
                // from removing the stored tag.
                if (!tagsByUid.TryGetValue(tag.Uid, out globalTag) ||
                    !tag.Equals(globalTag))
                {
                    // Global tag to remove doesn't exist
                    return false;
                }

                if (!tagsByUid.Remove(tag.Uid) ||
                    !tagOrder.Remove(tag.Uid))
                {
                    PriroraAssert.Assert(false, "Global tag database corrupt (UIds)");
                }
            }
            
            DataChanged = true;

            return true;
        }

        /// <summary>
        /// Attempts to move a global tag in this database to a new position in the order.
        ///
        /// This method is thread-safe.
        /// </summary>
        /// <returns>
        /// Whether or not the specified global tag is successfully moved.
        /// </returns>
        public bool Move(GlobalTag  tag, int position)
        {
            PriroraAssert.Assert(tag != null);

            using (tagLock.Write())
            {
                GlobalTag globalTag;
                if (!tagsByUid.TryGetValue(tag.Uid, out globalTag) ||
                    !tag.Equals(globalTag))
                {
                    // Global tag to move doesn't exist
                    return false;
                }

                int oldPosition = tagOrder.IndexOf(tag.Uid);
                // Asking for the current position is reported as no move and leaves DataChanged
                // untouched.
                if (oldPosition == position)
                {
                    // Global tag already in the specified order
                    return false;
                }

                // Position indexes the list after removal, so with 3 tags the valid range is 0 to
                // 2; anything outside is refused before the order changes.
                if (position < 0 || position >= tagOrder.Count)
                {
                    return false;
                }

                if (oldPosition == -1 || !tagOrder.Remove(tag.Uid))
                {
                    PriroraAssert.Assert(false, "Global tag database corrupt (UIds)");
                }
                tagOrder.Insert(position, tag.Uid);
            }

            // Normalising can pull the tag back inside its own group, e.g. a non-top-level tag
            // moved to 0 ends up behind every top-level tag, yet Move still returns true.
            NormaliseOrder();
            DataChanged = true;
            return true;
        }

        /// <summary>
        /// Gets the global tag in this database with the specified name.
        /// </summary>
        /// <returns>
        /// The global tag with the specified name, or null if it doesn't exist.
        /// </returns>
        public GlobalTag GetByName(string name)
        {
            PriroraAssert.Assert(!String.IsNullOrEmpty(name));

            using (tagLock.Read())
            {
                return tagsByUid.Values.FirstOrDefault(tag => tag.Name.Equals(name));
            }
        }

        /// <summary>
        /// Gets the global tag with the specified uid.
        /// </summary>
        /// <returns>
        /// The global tag with the specified uid, or null if it doesn't exist.
        /// </returns>
        public GlobalTag GetByUid(int uid)
        {
            using (tagLock.Read())
            {
                return tagsByUid.TryGetValueOrDefault(uid, (GlobalTag)null);
            }
        }

        /// <summary>
        /// Gets the global tag at the specified position in the order.
        /// </summary>
        /// <returns>
        /// The global tag at the specified position,
        /// or null if the position is out of range.
        /// </returns>
        public GlobalTag GetAt(int position)
        {
            using (tagLock.Read())
            {
                return ((0 <= position) && (position < tagOrder.Count))
                    ? tagsByUid.TryGetValueOrDefault(tagOrder[position], (GlobalTag)null)
                    : null;
            }
        }

        /// <summary>
        /// Sets whether or not the specified global tag is a top level global tag.
        /// </summary>
        public bool SetTopLevel(GlobalTag tag, bool isTopLevel)
        {
            // The upgradeable lock lets the checks run without blocking readers, then upgrade to
            // write only when a change is needed; the NoRecursion policy allows this upgrade.
            tagLock.EnterUpgradeableReadLock();
            try
            {
                GlobalTag globalTag;
                if (!tagsByUid.TryGetValue(tag.Uid, out globalTag) ||
                    !tag.Equals(globalTag))
                {
                    // Global tag doesn't exist.
                    return false;
                }

                if (tag.IsTopLevel == isTopLevel)
                {
                    // Global tag is already in the requested state.
                    return false;
                }

                using (tagLock.Write())
                {
                    // The passed tag equals the stored one, so setting its flag is what changes
                    // the stored state.
                    tag.IsTopLevel = isTopLevel;
                }
            }
            finally
            {
                tagLock.ExitUpgradeableReadLock();
            }

            // The order is fixed after all locks are released; NormaliseOrder takes its own locks.
            NormaliseOrder();
            DataChanged = true;
            return true;
        }

        /// <summary>
        /// Gets a uid that is not used by any global tag currently in the database.
        /// </summary>
        private int GenerateUid()
        {
            // Reads the keys without taking the lock, so callers must already hold the write lock.
            return uidGenerator.GenerateNext(new HashSet<int>(tagsByUid.Keys));
        }

        ///<summary>
        ///DataChanged property.
        ///</summary>
        public bool DataChanged
        {
            get { return dataChanged; }
            private set { dataChanged = value; }
        }

        /// <summary>
        /// Resets the data changed flag.
        /// </summary>
        public void ResetDataChanged()
        {
            DataChanged = false;
        }

        /// <summary>
        /// Clears all global tags from this database.
        /// </summary>
        public void ClearSnapshotableData()
        {
            // Clearing does not set DataChanged.
            using (tagLock.Write())
            {
                tagsByUid.Clear();
                tagOrder.Clear();
            }
        }

        /// <summary>
        /// The current snapshot of the global tags in this database.
        /// </summary>
        public GlobalTag[] CurrentSnapshot
        {
            get { return Tags; }
        }

        /// <summary>
        /// Replaces the global tags in this database with those in the specified snapshot.
        /// </summary>
        /// <exception cref="System.ArgumentException">
        /// Thrown if the specified snapshot is invalid.
        /// </exception>
        public bool LoadSnapshot(GlobalTag[] snapshot)
        {
            Dictionary<int, GlobalTag> newDictionary;
            List<int> newOrder;
            try
            {
                // A null snapshot, a null tag or a repeated uid throws here; it is wrapped in an
                // ArgumentException and the current data is kept.
                newDictionary = snapshot.ToDictionary(tag => tag.Uid, tag => tag);
                newOrder = snapshot.Select(tag => tag.Uid).ToList();
            }
            catch (Exception ex)
            {
                throw new ArgumentException("Tags snapshot is invalid and so can not be loaded",
                                            "snapshot",
                                            ex);
            }

            using (tagLock.Write())
            {
                // Both collections are swapped under one write lock, so readers never see a
                // dictionary and order that disagree.
                tagsByUid = newDictionary;
                tagOrder = newOrder;
            }

            // LoadSnapshot marks the data changed only if normalising alters the loaded order.
            NormaliseOrder();
            return true;
        }

        /// <summary>
        /// Puts the top level global tags in front of the others,
        /// keeping the existing order within each group.
        /// </summary>
        private void NormaliseOrder()
        {
            Reorder(sortTopLevelByName: false, sortOthersByName: false);
        }

        /// <summary>
        /// Puts the top level global tags in front of the others,
        /// optionally sorting each group by name.
        /// </summary>
        /// <returns>Whether or not the order changed.</returns>
        public bool Reorder(bool sortTopLevelByName,
                                     bool sortOthersByName)
        {
            tagLock.EnterUpgradeableReadLock();
            var result = false;

            try
            {
                var newOrder = new List<int>();

                // GroupBy keeps the first-seen order inside each group, e.g. A(other), B(top),
                // C(other) becomes B, A, C.
                var groups = tagOrder.Select(GetOrderedTag).GroupBy(tag => tag.IsTopLevel)
                                                  .ToArray();

                var topLevel = groups.FirstOrDefault(group => group.Key);
                if (topLevel != null)
                {
                    if (sortTopLevelByName)
                    {
                        // OrderBy is stable, so tags with equal names keep their earlier relative
                        // order.
                        newOrder.AddRange(topLevel.OrderBy(tag => tag.Name).Select(tag => tag.Uid));
                    }
                    else
                    {
                        newOrder.AddRange(topLevel.Select(tag => tag.Uid));
                    }
                }

                var others = groups.FirstOrDefault(group => !group.Key);
                if (others != null)
                {
                    if (sortOthersByName)
                    {
                        newOrder.AddRange(others.OrderBy(tag => tag.Name).Select(tag => tag.Uid));
                    }
                    else
                    {
                        newOrder.AddRange(others.Select(tag => tag.Uid));
                    }
                }

                // The write lock is taken only to swap in the new list; readers were allowed while
                // it was built.
                using (tagLock.Write())
                {
                    if (!tagOrder.SequenceEqual(newOrder))
                    {
                        tagOrder = newOrder;
                        result = true;
                    }
                }
            }
            finally
            {
                tagLock.ExitUpgradeableReadLock();
            }

            // The OR keeps a change flag that was already set, so a later no-op reorder cannot
            // clear it.
            DataChanged |= result;
            return result;
        }

        /// <summary>
        /// Gets the global tag with the specified uid from the database.
        ///
        /// This method is not thread-safe.
        /// </summary>
        /// <exception cref="KeyNotFoundException">
        /// Thrown if the uid does not exist in the database dictionary.
        /// </exception>
        private GlobalTag GetStoredTag(int uid)
        {
            return tagsByUid[uid];
        }
		
		/// <summary>
		/// Gets the global tag with the specified uid from the database.
		///
		/// This method is not thread-safe.
		/// </summary>
		/// <exception cref="KeyNotFoundException">
		/// Thrown if the uid does not exist in the database dictionary.
		/// </exception>
		private GlobalTag GetOrderedTag(int uid)
		{
			return tagsByUid[uid];
		}
    }

    /// <summary>
    /// Looks up global tags by uid from a fixed set of global tags.
    /// </summary>
    class DialogService : DisposableObject, ILooksUpGlobalTags
    {
        private readonly Dictionary<int, GlobalTag> category;

        /// <summary>
        /// Initialises a new <see cref="DialogService"/>.
        /// </summary>
        public DialogService(IEnumerable<GlobalTag> tags)
        {
            // A repeated uid among the tags makes ToDictionary throw ArgumentException.
            category = tags.ToDictionary(tag => tag.Uid,
                                                      tag => tag);
        }

        GlobalTag ILooksUpGlobalTags.GetByUid(int uid)
        {
            return category.TryGetValueOrDefault(uid, (GlobalTag)null);
        }

        /// <summary>
        /// Frees any managed resources when the <paramref name="canDisposeManagedResources"/> 
        /// argument is set to <see langword="true"/>.
        /// </summary>
        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                if (canDisposeManagedResources)
                {
                    // Emptying the dictionary after disposal makes every later lookup return null.
                    category.Clear();
                }
            }
            finally
            {
                base.Dispose(canDisposeManagedResources);
            }
        }
    }
}
