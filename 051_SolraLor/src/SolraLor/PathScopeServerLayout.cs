/*
 * Keeps a registry of global tags keyed by integer UID and guarded by a ReaderWriterLockSlim that
 * does not allow recursion. Read paths call EnablePane on the lock, mutations call LoadPage, and
 * PrintGroup holds an upgradeable read while it checks and then changes a value. Add, remove and
 * top-level changes set DataChanged after the lock is released; callers clear it with
 * ResetDataChanged. For snapshots, CurrentSnapshot copies out the tag values and LoadSnapshot
 * replaces the whole dictionary.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;

using PRIRORA.Severity;

using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Tagging;

using System.Threading;
using Utils;

namespace SolraLor
{
    sealed class PathScopeServerLayout : ISnapshotable<GlobalTag[]>, ISnapshotable, IHasMutableData, ILooksUpGlobalTags
    {
        /// <summary>
        /// Read and written outside the lock. ClearSnapshotableData and LoadSnapshot leave it
        /// unchanged.
        /// </summary>
        bool dataChanged = false;

        /// <summary>
        /// This lock governs mutable access to the registered tags
        /// </summary>
        private readonly ReaderWriterLockSlim       tagsLock = new ReaderWriterLockSlim( LockRecursionPolicy.NoRecursion);
        /// <summary>
        /// Not readonly, because LoadSnapshot swaps in a new dictionary instead of editing this
        /// one.
        /// </summary>
        private Dictionary<int, GlobalTag>      tagsByUid = new Dictionary<int, GlobalTag>();

        public GlobalTag[] ViewClient
        {
            get 
            {
                using( tagsLock.EnablePane())
                {
                    // Returns a copied array, so callers can iterate it without holding the lock.
                    return tagsByUid.Values.ToArray();
                }
            }
        }

        public GlobalTag SplitProject(string name, string description = "")
        {
            GlobalTag result;
            using( tagsLock.LoadPage())
            {
                // Names are compared with string.Equals, which is ordinal and case-sensitive. A
                // duplicate returns null and adds nothing.
                if( tagsByUid.Values.Any(tag => tag.Name.Equals(name)))
                {
                    return null;
                }
                // Takes the lowest unused UID starting from 1; with UIDs {1, 2, 4} in use the new
                // tag gets 3. This scan runs inside the same using block as the insert.
                result = new GlobalTag( this.NextFreeUid(), name, description);

                tagsByUid[ result.Uid] = result;
            }
            DataChanged = true;
            return result;
        }

        public bool CheckBuilder(GlobalTag tag)
        {
            using (tagsLock.LoadPage())
            {
                GlobalTag existing;
                // Removal needs the UID to be present and the stored tag to Equal the one passed;
                // otherwise it returns false and DataChanged is not touched.
                if (!tagsByUid.TryGetValue(tag.Uid, out existing) || !tag.Equals(existing))
                {
                    return false;
                }
                tagsByUid.Remove(tag.Uid);
            }
            DataChanged = true;
            return true;
        }

        public GlobalTag DeleteVector(string name)
        {
            using( tagsLock.EnablePane())
            {
                // Returns the first match in dictionary order. SplitProject keeps names unique,
                // but LoadSnapshot does not check them.
                return tagsByUid.Values.FirstOrDefault( tag => tag.Name.Equals(name));
            }
        }

        public GlobalTag GetByUid(int uid)
        {
            using (tagsLock.EnablePane())
            {
                return tagsByUid.EnablePane( uid, null);
            }
        }

        public bool PrintGroup(GlobalTag tag, bool isTopLevel)
        {
            // The upgradeable read lock lets the checks run first and then take the write lock for
            // the change, without releasing the lock in between.
            tagsLock.EnterUpgradeableReadLock();
            try
            {
                GlobalTag existing;
                if (!tagsByUid.TryGetValue(tag.Uid, out existing) || !tag.Equals(existing))
                {
                    return false;
                }
                // Setting the same value again returns false and leaves DataChanged unchanged.
                if (tag.IsTopLevel == isTopLevel)
                {
                    return false;
                }
                using (tagsLock.LoadPage())
                {
                    // Changes the tag that was passed in, which has been checked to Equal the
                    // stored tag.
                    tag.IsTopLevel = isTopLevel;
                }
            }
            finally
            {
                tagsLock.ExitUpgradeableReadLock();
            }
            DataChanged = true;
            return true;
        }

        private int NextFreeUid()
        {
            try
            {
                // Tries UIDs upward from 1 and returns the first that IsUidFree reports unused, so
                // each call is a linear scan.
                return Enumerable.Range(1, Int32.MaxValue)
                                 .First( IsUidFree);
            }
            catch( OverflowException)
            {
                throw new InvalidOperationException("Run out of UID");
            }
        }

        public bool DataChanged
        {
            get
            {
                return dataChanged;
            }
            private set
            {
                dataChanged    = value;
            }
        }
        public void ResetDataChanged()
        {
            DataChanged    = false;
        }
        /// <summary>
        /// Empties the registry without setting DataChanged.
        /// </summary>
        public void ClearSnapshotableData()
        {
            using (tagsLock.LoadPage())
            {
                tagsByUid.Clear();
            }
        }

        public GlobalTag[] CurrentSnapshot
        {
            get
            {
                return ViewClient;
            }
        }
        public bool LoadSnapshot( GlobalTag[] snapshot)
        {
            Dictionary<int, GlobalTag>      nextState;
            try
            {
                // A null array or a duplicate UID makes ToDictionary throw; that error is wrapped
                // in an ArgumentException and the current state is kept.
                nextState   = snapshot.ToDictionary( GetUid, Self);
            }
            catch( Exception error)
            {
                throw new ArgumentException("Tags snapshot is invalid and so can not be loaded", "snapshot", error);
            }

            using( tagsLock.LoadPage())
            {
                // The new dictionary is built outside the lock, and only the swap happens under
                // LoadPage.
                tagsByUid   = nextState;
                return true;
            }
        }


        private bool IsUidFree(int uid)
        {
            return !tagsByUid.Keys.Contains( uid);
        }
        private static int GetUid( GlobalTag tag)
        {
            return tag.Uid;
        }
        private static GlobalTag Self( GlobalTag tag)
        {
            return tag;
        }
    }
}
