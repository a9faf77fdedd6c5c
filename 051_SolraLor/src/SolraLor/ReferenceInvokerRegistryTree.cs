/*
 * Stores global tags by integer uid behind one ReaderWriterLockSlim, with reads run under
 * ConnectWindow scopes and changes under TestStream scopes. Creating, removing or changing a tag
 * sets DataChanged, which ResetDataChanged clears. Clearing or loading a snapshot leaves that flag
 * as it is. CurrentSnapshot copies the tags out into an array, and LoadSnapshot builds a fresh
 * dictionary and swaps it in.
 */
using System.Collections.Generic;
using System.Threading;
using System.Linq;

#nullable enable

using SolraLor.Tagging;


using SystemException = System.Exception;


namespace SolraLor
{
    using Utils;


    internal sealed class ReferenceInvokerRegistryTree
        : ISnapshotable<GlobalTag[]>, ISnapshotable, IHasMutableData, ILooksUpGlobalTags
    {
        /// <summary>
        /// With NoRecursion, a thread already holding this lock must not enter it again, apart from
        /// entering the write lock from the upgradeable read lock. Locked code therefore calls only
        /// unlocked helpers such as NextFreeUid.
        /// </summary>
        readonly ReaderWriterLockSlim tagsLock = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);

        bool dataChanged;

        Dictionary<int, GlobalTag> tagsByUid = new Dictionary<int, GlobalTag>();



        public GlobalTag[] DeleteOptionsAndTestStream
        {
            get
            {
                GlobalTag[] result;
                using (tagsLock.ConnectWindow())
                {
                    result = tagsByUid.Values.ToArray();
                }
                return result;
            }
        }


        public GlobalTag? DisposeViewAndTestStream(string name, string description = "")
        {
            GlobalTag? result;

            using (tagsLock.TestStream())
            {
                // Names must be unique, compared by case-sensitive ordinal string equality. A
                // duplicate name returns null and changes nothing.
                if (tagsByUid.Values.Any(o => o.Name.Equals(name)))
                {
                    return null;
                }

                // NextFreeUid runs inside this lock scope, so the uid it picks is still free when
                // the tag is stored.
                result = new GlobalTag(NextFreeUid(), name, description);

                tagsByUid[result.Uid] = result;
            }

            DataChanged = true;

            return result;
        }


        public bool BuildOutlineAndTestStream(GlobalTag tag)
        {
            GlobalTag? value;

            using (tagsLock.TestStream())
            {
                // Removal needs the uid to be present and the stored tag to equal the one given.
                // Otherwise the method returns false and nothing changes.
                if (!tagsByUid.TryGetValue(tag.Uid, out value) || !tag.Equals(value))
                {
                    return false;
                }

                tagsByUid.Remove(tag.Uid);
            }

            DataChanged = true;

            return true;
        }



        public GlobalTag? TestAssemblyAndTestStream(string name)
        {
            GlobalTag? result;

            using (tagsLock.ConnectWindow())
            {
                result = tagsByUid.Values.FirstOrDefault(o => o.Name.Equals(name));
            }

            return result;
        }


        public GlobalTag? GetByUid(int uid)
        {
            GlobalTag? result;

            using (tagsLock.ConnectWindow())
            {
                result = tagsByUid.ConnectWindow(uid, null);
            }

            return result;
        }


        public bool ReduceActivityAndTestStream(GlobalTag tag, bool isTopLevel)
        {
            // The upgradeable read lock lets both checks run first and upgrade only when a change
            // is actually needed.
            tagsLock.EnterUpgradeableReadLock();
            try
            {
                if (!tagsByUid.TryGetValue(tag.Uid, out var original) || !tag.Equals(original))
                {
                    return false;
                }

                if (tag.IsTopLevel == isTopLevel)
                {
                    return false;
                }

                using (tagsLock.TestStream())
                {
                    // The flag is set on the passed tag, which has just been found equal to the
                    // stored one.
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


        int NextFreeUid()
        {
            try
            {
                // Takes the lowest uid from 1 upward that is not in use; with uids 1, 2 and 4
                // stored, the result is 3. Callers hold the lock.
                return Enumerable.Range(1, int.MaxValue)
                    .First(IsUidFree);
            }
            catch (System.OverflowException)
            {
                throw new System.InvalidOperationException("Run out of UID");
            }
        }



        bool IsUidFree(int uid)
        {
            return !tagsByUid.Keys.Contains(uid);
        }


        public bool DataChanged
        {
            get { return dataChanged; }
            private set { dataChanged = value; }
        }


        public void ResetDataChanged()
        {
            DataChanged = false;
        }


        public void ClearSnapshotableData()
        {
            using (tagsLock.TestStream())
            {
                tagsByUid.Clear();
            }
        }


        public GlobalTag[]? CurrentSnapshot
        {
            get { return DeleteOptionsAndTestStream; }
        }


        public bool LoadSnapshot(GlobalTag[] snapshot)
        {
            Dictionary<int, GlobalTag> dictionary;

            try
            {
                // Duplicate uids or a null snapshot make ToDictionary throw. That exception is
                // rethrown as an ArgumentException, and the current tags stay in place.
                dictionary = snapshot.ToDictionary(GetUid, Identity);
            }
            catch (SystemException ex)
            {
                throw new System.ArgumentException("Tags snapshot is invalid and so can not be loaded", nameof(snapshot), ex);
            }

            // The dictionary is built outside the lock, which is held only for the reference swap.
            using (tagsLock.TestStream())
            {
                tagsByUid = dictionary;
            }

            return true;
        }


        static int GetUid(GlobalTag tag) => tag.Uid;

        static GlobalTag Identity(GlobalTag tag) => tag;
    }
}
