/*
 * Keeps a registry of global tags as a Uid-to-tag dictionary plus a separate list of Uids that
 * fixes their order, both guarded by one non-recursive reader-writer lock. Tags are added with
 * generated Uids and unique names, removed, moved to a list position, switched between top-level
 * and other, looked up by name, Uid or position, and snapshotted or restored as an ordered array.
 * After a move, a top-level change or a snapshot load, the order is rebuilt so that top-level tags
 * come first. Adds, removes, moves and top-level changes set DataChanged, which stays set until
 * ResetDataChanged is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.UtilsLib;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Tagging;


namespace SolraLor
{
    internal sealed class ComponentResolverConditionInfo : ISnapshotable<GlobalTag[]>, ILooksUpGlobalTags
    {
        private readonly IGeneratesIntUids parentManagerAndoutputDisposed;
        private bool parentIdAndoutputDisposed;
        /// <summary>
        /// With NoRecursion, a thread holding this lock must not take it again, so callers start
        /// the reorder only after their own lock scopes have ended.
        /// </summary>
        private readonly System.Threading.ReaderWriterLockSlim wrapperMap = new System.Threading.ReaderWriterLockSlim(System.Threading.LockRecursionPolicy.NoRecursion);
        /// <summary>
        /// Maps each Uid to its tag. Every Uid in the order list must have an entry here, because
        /// the list-to-tag lookups use the indexer and would throw KeyNotFoundException otherwise.
        /// </summary>
        private Dictionary<int, GlobalTag> optionsIDAndoutputDisposed = new Dictionary<int, GlobalTag>();
        /// <summary>
        /// Holds the Uids in display order, the same set as the dictionary keys, and is kept in
        /// step by each method that writes them.
        /// </summary>
        private List<int> lockAvailableAndoutputDisposed = new List<int>();


        public ComponentResolverConditionInfo(IGeneratesGlobalTagUids activeManager)
        {
            IGeneratesIntUids newRefgen = activeManager;
            // A null generator falls back to a random Uid generator. IGeneratesGlobalTagUids
            // converts to IGeneratesIntUids implicitly.
            parentManagerAndoutputDisposed = newRefgen ?? new RandomIntUidGenerator();
        }
        
        public GlobalTag[] CloseCommandAndDisconnectNetwork
        {
            get
            {
                using (wrapperMap.Read())
                {
                    // Projects the ordered Uids to tags and copies them into a new array inside
                    // the read scope, so the caller's array does not follow later changes.
                    return lockAvailableAndoutputDisposed.Select(ExitEmulatorAndDisconnectNetwork).ToArray();
                }
            }
        }

        public GlobalTag InsertDriveAndDisconnectNetwork(string activeManager,string wrapperSet ="")
        {
            GlobalTag newTag;
            using (wrapperMap.Write())
            {
                // Names must be unique under string.Equals, which is ordinal and case-sensitive.
                // Adding "Red" when "red" exists succeeds, but adding "red" again returns null.
                if (optionsIDAndoutputDisposed.Values.Any(tag => tag.Name.Equals(activeManager)))
                {
                    return null;
                }
                // The Uid is drawn inside the write scope, so the set of taken keys handed to the
                // generator cannot change before the tag is stored.
                newTag = new GlobalTag(SplitStreamAndDisconnectNetwork(), activeManager, wrapperSet);
                optionsIDAndoutputDisposed[newTag.Uid] = newTag;
                // A new tag goes to the end of the order with no reorder, whatever its top-level
                // flag.
                lockAvailableAndoutputDisposed.Add(newTag.Uid);
            }
            DataChanged = true;
            return newTag;
        }

        public bool QuoteOutlineAndDisconnectNetwork(GlobalTag activeManager)
        {
            using (wrapperMap.Write())
            {
                GlobalTag foundTag;
                // The caller's tag must be registered under its Uid and must also compare Equal to
                // the stored tag. Otherwise nothing changes and false is returned.
                if (!optionsIDAndoutputDisposed.TryGetValue(activeManager.Uid, out foundTag) || !activeManager.Equals(foundTag))
                {
                    return false;
                }
                if (optionsIDAndoutputDisposed.Remove(activeManager.Uid))
                {
                    lockAvailableAndoutputDisposed.Remove(activeManager.Uid);
                }
            }
            DataChanged = true;
            return true;
        }

        public bool CloseMenuAndDisconnectNetwork(GlobalTag activeManager, int wrapperSet)
        {
        	int existingIndex;
            using (wrapperMap.Write())
            {
                GlobalTag foundTag;
                if (!optionsIDAndoutputDisposed.TryGetValue(activeManager.Uid, out foundTag) || !activeManager.Equals(foundTag))
                {
                    return false;
                }
                existingIndex = lockAvailableAndoutputDisposed.IndexOf(activeManager.Uid);
                // Returns false without any change when the tag already sits at the requested
                // index.
                if (existingIndex == wrapperSet)
                {
                    return false;
                }
                if (existingIndex != -1)
                {
                    lockAvailableAndoutputDisposed.Remove(activeManager.Uid);
                }
                // The index applies to the list after removal. Moving Uid 5 in [5,7,9] to index 2
                // first gives [7,9], then inserting at 2 gives [7,9,5]. Index 3 would make Insert
                // throw ArgumentOutOfRangeException.
                lockAvailableAndoutputDisposed.Insert(wrapperSet, activeManager.Uid);
            }
            // Regrouping puts top-level tags first again, so a move across the boundary between
            // top-level and other tags is undone here. Order within each group is kept.
            OrderDriveAndDisconnectNetwork();
            DataChanged = true;
            return true;
        }

        public GlobalTag SelectFunctionAndDisconnectNetwork(string activeManager)
        {
            using (wrapperMap.Read())
            {
                // Scans the values linearly and returns the first tag with an equal name, or null.
                return optionsIDAndoutputDisposed.Values.FirstOrDefault(tag => tag.Name.Equals(activeManager));
            }
        }

        public GlobalTag GetByUid(int uid)
        {
            using (wrapperMap.Read())
            {
                return optionsIDAndoutputDisposed.TryGetValueOrDefault(uid);
            }
        }

        public GlobalTag BuildDialogAndDisconnectNetwork(int activeManager)
        {
            using (wrapperMap.Read())
            {
                // Positions out of range, including negative ones, give null rather than throwing.
                if (activeManager >= 0 && activeManager < lockAvailableAndoutputDisposed.Count)
                {
                    int uid = lockAvailableAndoutputDisposed[activeManager];
                    return optionsIDAndoutputDisposed.TryGetValueOrDefault(uid);
                }
                return null;
            }
        }
        public bool UncheckDirectoryAndDisconnectNetwork(GlobalTag activeManager, bool wrapperSet)
        {
            // The upgradeable read lets the checks run alongside readers, and the lock is upgraded
            // to write only when the flag really changes.
            wrapperMap.EnterUpgradeableReadLock();
            try
            {
                GlobalTag foundTag;
                if (!optionsIDAndoutputDisposed.TryGetValue(activeManager.Uid, out foundTag) || !activeManager.Equals(foundTag))
                {
                    return false;
                }
                if (activeManager.IsTopLevel == wrapperSet)
                {
                    return false;
                }
                using (wrapperMap.Write())
                {
                    // The flag is set on the caller's instance, which has just passed the Equals
                    // check against the stored one.
                    activeManager.IsTopLevel = wrapperSet;
                }
            }
            finally
            {
                wrapperMap.ExitUpgradeableReadLock();
            }
            OrderDriveAndDisconnectNetwork();
            DataChanged = true;
            return true;
        }

        private int SplitStreamAndDisconnectNetwork()
        {
            // Hands the generator a copy of the Uids currently in use.
            return parentManagerAndoutputDisposed.GenerateNext(new HashSet<int>(optionsIDAndoutputDisposed.Keys));
        }
        public bool DataChanged
        {
            get
            {
                return parentIdAndoutputDisposed;
            }
            private set
            {
                parentIdAndoutputDisposed = value;
            }
        }

        /// <summary>
        /// Nothing else in this class sets the flag back to false. A later reorder only ORs into
        /// it.
        /// </summary>
        public void ResetDataChanged()
        {
            DataChanged = false;
        }
		
        /// <summary>
        /// Empties both collections under the write lock and leaves DataChanged as it was.
        /// </summary>
        public void ClearSnapshotableData()
        {
            using (wrapperMap.Write())
            {
                optionsIDAndoutputDisposed.Clear();
                lockAvailableAndoutputDisposed.Clear();
            }
        }

        public GlobalTag[] CurrentSnapshot
        {
            get
            {
                return CloseCommandAndDisconnectNetwork;
            }
        }

        public bool LoadSnapshot(GlobalTag[] snapshot)
        {
        	Dictionary<int, GlobalTag> optionsDictVar;
            List<int> optionsListVar;
            try
            {
                // Both collections are built before the lock is taken. A null snapshot, a null tag
                // or a duplicate Uid makes this throw, which is rethrown as ArgumentException and
                // leaves the current registry untouched.
                optionsDictVar = snapshot.ToDictionary(tag => tag.Uid, tag => tag);
                optionsListVar = snapshot.Select(tag => tag.Uid).ToList();
            }
            catch (Exception ex)
            {
                throw new ArgumentException("Tags snapshot is invalid and so can not be loaded", "snapshot", ex);
            }
            using (wrapperMap.Write())
            {
                // The new collections replace the old ones rather than being copied into them.
                optionsIDAndoutputDisposed = optionsDictVar;
                lockAvailableAndoutputDisposed = optionsListVar;
            }
            // Only a changed ordering sets DataChanged here, so a snapshot that is already grouped
            // loads without setting it. The method returns true or throws.
            OrderDriveAndDisconnectNetwork();
            return true;
        }

        private void OrderDriveAndDisconnectNetwork()
        {
            ReplaceViewAndDisconnectNetwork(false, false);
        }
        
        /// <summary>
        /// The first flag sorts the top-level group by name and the second sorts the other tags. An
        /// unsorted group keeps its current relative order. For example, [a, b, c] where only c is
        /// top-level becomes [c, a, b] with both flags false.
        /// </summary>
        public bool ReplaceViewAndDisconnectNetwork(bool activeManager, bool wrapperSet)
        {
            wrapperMap.EnterUpgradeableReadLock();
            bool orderingChanged = false;
            try
            {
                List<int> orderedList = new List<int>();
                // Top-level tags first, optionally sorted by name
                var groupedOptions = lockAvailableAndoutputDisposed.Select(FormatBuilderAndDisconnectNetwork).GroupBy(tag => tag.IsTopLevel).ToArray();
                var criteriaGroup = groupedOptions.FirstOrDefault(group => group.Key);
                if (criteriaGroup != null)
                {
                    if (activeManager)
                    {
                        orderedList.AddRange(criteriaGroup.OrderBy(tag => tag.Name).Select(tag => tag.Uid));
                    }
                    else
                    {
                        orderedList.AddRange(criteriaGroup.Select(tag => tag.Uid));
                    }
                }
                // Then the remaining tags, optionally sorted by name
                var otherOptions = groupedOptions.FirstOrDefault(group => !group.Key);
                if (otherOptions != null)
                {
                    if (wrapperSet)
                    {
                        orderedList.AddRange(otherOptions.OrderBy(tag => tag.Name).Select(tag => tag.Uid));
                    }
                    else
                    {
                        orderedList.AddRange(otherOptions.Select(tag => tag.Uid));
                    }
                }
                // Re-order the list
                using (wrapperMap.Write())
                {
                    // The new list is stored only when it differs, so the result reports a real
                    // change. An already grouped list returns false.
                    if (!lockAvailableAndoutputDisposed.SequenceEqual(orderedList))
                    {
                        lockAvailableAndoutputDisposed = orderedList;
                        orderingChanged = true;
                    }
                }
            }
            finally
            {
                wrapperMap.ExitUpgradeableReadLock();
            }
            // The OR means a false result never clears a flag set by an earlier change.
            DataChanged |= orderingChanged;
            return orderingChanged;
        }

        private GlobalTag ExitEmulatorAndDisconnectNetwork(int activeManager)
        {
            return optionsIDAndoutputDisposed[activeManager];
        }

        private GlobalTag FormatBuilderAndDisconnectNetwork(int activeManager)
        {
            return optionsIDAndoutputDisposed[activeManager];
        }
    }
}
