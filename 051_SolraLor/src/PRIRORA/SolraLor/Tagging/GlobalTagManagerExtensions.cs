using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PRIRORA.SolraLor.Groups;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor.Tagging
{
    /// <summary>
    /// Holds tags by UID plus a separate display order of the same UIDs; every UID in one must be
    /// in the other, and top-level tags always come first in the order.
    /// </summary>
    internal sealed class GlobalTagManagerExtensions : ISnapshotable<GlobalTag[]>, ISnapshotable, IHasMutableData, ILooksUpGlobalTags
    {
        private readonly IGeneratesIntUids m_UidGenerator;
        private bool m_DataChanged;
        private readonly ReaderWriterLockSlim m_RWLock = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);
        private Dictionary<int, GlobalTag> m_GlobalTags = new Dictionary<int, GlobalTag>();
        private List<int> m_GlobalDisplayOrder = new List<int>();

        /// <summary>
        /// A null generator falls back to a random UID generator.
        /// </summary>
        public GlobalTagManagerExtensions(IGeneratesGlobalTagUids uidGenerator)
        {
            IGeneratesIntUids randomGenerator = uidGenerator;
            m_UidGenerator = randomGenerator ?? new RandomIntUidGenerator();
        }

        /// <summary>   Gets the current state as an array of global tags. </summary>
        ///
        /// <value> An array of global tags. </value>
        ///
        public GlobalTag[] CurrentState
        {
            get
            {
                // This count check runs before the read lock is taken, so a concurrent writer can
                // make it see the two collections mid-update.
                PriroraAssert.Assert(m_GlobalDisplayOrder.Count == m_GlobalTags.Count); // Both should be the same length
                using (m_RWLock.Read())
                {
                    // The array follows the display order, so top-level tags come first.
                    GlobalTag[] currentState = m_GlobalDisplayOrder.Select(GetStateTag).ToArray();
                    PriroraAssert.Assert(PriroraAssert.ForAll(currentState, gt => gt != null));         // The state as defined by the ordered list should not have any null values
                    return currentState;
                } // End lock
            }
        }

        /// <summary> Creates and adds a global tag. </summary>
        /// <param name="tagString"> The tag string. </param>
        /// <param name="uniqueId">  The unique identifier given to the tag. </param>
        /// <returns> A GlobalTag, or <c>null</c> if a tag with this name already exists. </returns>
        public GlobalTag CreateTag(string tagString, string uniqueId = "")
        {
            PriroraAssert.Assert(!String.IsNullOrEmpty(tagString));

            GlobalTag tag;
            using (m_RWLock.Write())
            {
                // Check if a tag with this name already exists
                if (m_GlobalTags.Values.Any(gt => gt.Name.Equals(tagString)))
                {
                    return null;
                }
                // The UID is generated inside the write lock so the set of taken UIDs cannot
                // change before the tag is stored.
                tag = new GlobalTag(GenerateUid(), tagString, uniqueId);
                m_GlobalTags[tag.Uid] = tag;
                m_GlobalDisplayOrder.Add(tag.Uid);
            } //End lock
            // The flag is set outside the lock, so another thread may briefly see the new tag
            // before DataChanged is true.
            DataChanged = true;
            return tag;
        }

        /// <summary> Removes the given tag from the database. </summary>
        /// <param name="tag"> The tag to remove. </param>
        /// <returns> True if the tag is removed. False if the tag does not exist. </returns>
        ///
        public bool RemoveTag(GlobalTag tag)
        {
            PriroraAssert.Assert(tag != null);
            using (m_RWLock.Write())
            {
                GlobalTag databaseTag;
                // The stored tag must also equal the one passed in, so a stale or foreign tag that
                // reuses a UID is not removed.
                if (!m_GlobalTags.TryGetValue(tag.Uid, out databaseTag) || !tag.Equals(databaseTag))
                    return false; // Removal not required as tag does not exist with these parameters
                if (!m_GlobalTags.Remove(tag.Uid) || !m_GlobalDisplayOrder.Remove(tag.Uid))
                {
                    PriroraAssert.Assert(false, "Global tag database corrupt (UIds)");  // Programming error?  This should not happen.
                }
            } //End lock
            DataChanged = true;
            return true;
        }

        /// <summary> Moves the given tag to the newIndex. </summary>
        /// <param name="tag">      The tag to move. </param>
        /// <param name="newIndex"> The new index. </param>
        /// <returns> True if moved to requested position. False otherwise. </returns>
        ///
        public bool MoveTag(GlobalTag tag, int newIndex)
        {
            PriroraAssert.Assert(tag != null);
            using (m_RWLock.Write())
            {
                GlobalTag databaseTag;
                // The stored tag must also equal the one passed in, as in RemoveTag.
                if (!m_GlobalTags.TryGetValue(tag.Uid, out databaseTag) || !tag.Equals(databaseTag))
                    return false; // Move not required as tag does not exist with these parameters
                int currentIndex = m_GlobalDisplayOrder.IndexOf(tag.Uid);
                // An equal index returns false, the same result as a failed move.
                if (currentIndex == newIndex)
                    return false; // Move not required
                // The index is taken after the removal, so it counts positions without the tag; a
                // negative index or one at or past the current count is refused before the removal.
                if (newIndex < 0 || newIndex >= m_GlobalDisplayOrder.Count)
                    return false;
                if (currentIndex == -1 || !m_GlobalDisplayOrder.Remove(tag.Uid))
                {
                    PriroraAssert.Assert(false, "Global tag database corrupt (UIds)");  // Programming error?  This should not happen.
                }
                m_GlobalDisplayOrder.Insert(newIndex, tag.Uid);
            } //End lock
            // Re-sorting runs after the write lock is released, because CheckOptions takes its own
            // upgradeable lock. Top-level tags are pulled back to the front, so the tag may not
            // stay at newIndex even when true is returned.
            SortDisplayOrder();
            DataChanged = true;
            return true;
        }


        /// <summary> Finds the matching tag in the database and returns it, if any. </summary>
        /// <param name="tagEnteredString"> The string to search for. </param>
        /// <returns> A GlobalTag or <c>null</c> if no global tag found with the given name. </returns>
        ///
        public GlobalTag GetTagByName(string tagEnteredString)
        {
            PriroraAssert.Assert(!String.IsNullOrEmpty(tagEnteredString));
            using (m_RWLock.Read())
            {
                return m_GlobalTags.Values.FirstOrDefault(gt => gt.Name.Equals(tagEnteredString));
            } //End lock
        }

        /// <summary> Returns the matching tag in the database by UID, if any. </summary>
        /// <param name="uid"> The UID to search for. </param>
        /// <returns> A GlobalTag or <c>null</c> if no global tag found with the given UID. </returns>

        public GlobalTag GetByUid(int uid)
        {
            using (m_RWLock.Read())
            {
                return m_GlobalTags.TryGetValueOrDefault(uid, null);
            } //End lock
        }
        
        /// <summary> Return the GlobalTag at the given location in the ordered display list. </summary>
        /// <param name="locationIndex"> The index in the globally ordered list to search at. </param>
        /// <returns> A GlobalTag or <c>null</c> if no global tag found at the given index. </returns>
        ///
        public GlobalTag GetTag(int locationIndex)
        {
            using (m_RWLock.Read())
            {
                if (locationIndex >= 0 && locationIndex < m_GlobalDisplayOrder.Count)
                {
                    int uid = m_GlobalDisplayOrder[locationIndex];
                    // The lock allows no recursion, so the lookup is done directly under the read
                    // lock already held.
                    return m_GlobalTags.TryGetValueOrDefault(uid, null);
                }
                return null;
            } //End lock
        }

        /// <summary>
        /// Sets whether a tag is top level and then re-sorts so top-level tags lead. Returns false
        /// if the tag is unknown or already has that state.
        /// </summary>
        public bool ToggleGlobal(GlobalTag tag, bool global)
        {
            // An upgradeable lock lets the lookup run alongside readers and be upgraded to a write
            // lock only when a change is needed.
            m_RWLock.EnterUpgradeableReadLock();
            try
            {
                GlobalTag databaseTag;
                if (!m_GlobalTags.TryGetValue(tag.Uid, out databaseTag) || !tag.Equals(databaseTag))
                    return false; // Toggle not required as tag does not exist with these parameters
                if (tag.IsTopLevel == global)
                    return false; // Toggle not required
                using (m_RWLock.Write())
                {
                    // This changes the caller's tag object, which is the stored instance after the
                    // Equals check.
                    tag.IsTopLevel = global;
                } //End inner lock
            }
            finally { m_RWLock.ExitUpgradeableReadLock(); }

            SortDisplayOrder();
            DataChanged = true;
            return true;
        }

        private int GenerateUid()
        {
            // Passes every UID in use so the generator can avoid duplicates. The caller must
            // already hold the lock.
            return m_UidGenerator.GenerateNext(new HashSet<int>(m_GlobalTags.Keys));
        }

        #region Snapshot
        public bool DataChanged
        {
            get { return m_DataChanged; }
            private set { m_DataChanged = value; }
        }

        public void ResetDataChanged()
        {
            DataChanged = false;
        }

        /// <summary> Clear snapshotable data. </summary>
        public void ClearSnapshotableData()
        {
            // DataChanged is not set here.
            using(m_RWLock.Write())
            {
                m_GlobalTags.Clear();
                m_GlobalDisplayOrder.Clear();
            }
        }
        
        public GlobalTag[] CurrentSnapshot
        {
            get { return CurrentState; }
        }


        public bool LoadSnapshot(GlobalTag[] snapshot)
        {
            Dictionary<int, GlobalTag> newGlobalTagDB;
            List<int> newGlobalDisplayOrder;

            try
            {
                // ToDictionary throws on a duplicate UID and on a null tag, and a null snapshot
                // throws too. Each of these is rethrown as ArgumentException and nothing is
                // changed.
                newGlobalTagDB = snapshot.ToDictionary(tag => tag.Uid, tag => tag);
                newGlobalDisplayOrder = snapshot.Select(tag => tag.Uid).ToList();
            }
            catch(Exception ex)
            {
                throw new ArgumentException("Tags snapshot is invalid and so can not be loaded", nameof(snapshot), ex);
            }

            // Set local variables and sort the display order
            using (m_RWLock.Write())
            {
                // Both collections are swapped in one write lock so readers never see a mixed
                // state. DataChanged is left as it was except for any reordering done by the sort.
                m_GlobalTags = newGlobalTagDB;
                m_GlobalDisplayOrder = newGlobalDisplayOrder;
            }
            SortDisplayOrder();
            return true;
        }
        #endregion Snapshot
        private void SortDisplayOrder()
        {
            CheckOptions(false, false);
        }
        /// <summary>
        /// Rebuilds the display order with top-level tags first. For example, order [A, b, C] with
        /// only C top level becomes [C, A, b]. Without name sorting, each group keeps its relative
        /// order. Returns true only if the order changed.
        /// </summary>
        public bool CheckOptions(bool sortTopLevelByName, bool sortOthersByName)
        {
            m_RWLock.EnterUpgradeableReadLock();
            bool orderChanged = false;

            try
            {
                List<int> newDisplayOrder = new List<int>();
                // Grouping is done under the upgradeable read lock, so no writer can change the
                // order between building the new list and swapping it in.
                IGrouping<bool, GlobalTag>[] tagVisibilityGroupings = m_GlobalDisplayOrder.Select(GetSortTag)
                                                                                          .GroupBy(gt => gt.IsTopLevel)
                                                                                          .ToArray();

                // Top level (global) first
                IGrouping<bool, GlobalTag> topLevelTags = tagVisibilityGroupings.FirstOrDefault(gg => gg.Key);
                if (topLevelTags != null)
                {
                    if (sortTopLevelByName)
                        newDisplayOrder.AddRange(topLevelTags.OrderBy(gt => gt.Name).Select(gt => gt.Uid));
                    else
                        newDisplayOrder.AddRange(topLevelTags.Select(gt => gt.Uid));
                }

                // Then the tags that are not top level
                IGrouping<bool, GlobalTag> otherTags = tagVisibilityGroupings.FirstOrDefault(gg => !gg.Key);
                if (otherTags != null)
                {
                    if(sortOthersByName)
                        newDisplayOrder.AddRange(otherTags.OrderBy(gt => gt.Name).Select(gt => gt.Uid));
                    else
                        newDisplayOrder.AddRange(otherTags.Select(gt => gt.Uid));
                }

                // Change the display order
                using (m_RWLock.Write())
                {
                    // Only a real change replaces the list and marks the data changed.
                    if (!m_GlobalDisplayOrder.SequenceEqual(newDisplayOrder))
                    {
                        m_GlobalDisplayOrder = newDisplayOrder;
                        orderChanged = true;
                    }
                } //End write lock
                DataChanged |= orderChanged;
            }
            finally { m_RWLock.ExitUpgradeableReadLock(); }

            return orderChanged;
        }

        private GlobalTag GetStateTag(int uid)
        {
            return m_GlobalTags[uid];
        }

        /// <summary>
        /// Throws KeyNotFoundException if the order holds a UID missing from the dictionary.
        /// </summary>
        private GlobalTag GetSortTag(int uid)
        {
            return m_GlobalTags[uid];
        }
    }
}
