/*
 * Keeps the set of global tags in memory, indexed by Uid, together with a separate list of Uids
 * that fixes their display order, and guards both with one reader-writer lock. Add, remove, move
 * and top-level changes each update the map and the order list together, then set DataChanged.
 * Every change to order or top-level status ends with a regrouping pass that puts top-level tags
 * before the others. The current state can be read out as an ordered array and replaced wholesale
 * from one. Because the lock allows no recursion, the regrouping pass always runs after the
 * caller's own lock has been released.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.UtilsLib;

#endregion

namespace SolraLor
{
    /// <summary>
    /// Service for <see cref="GlobalTag"/> entities, which are also snapshotable.
    /// </summary>
    internal sealed class MenuItemService : ISnapshotable<GlobalTag[]>, ILooksUpGlobalTags
    {
        #region Fields

        /// <summary>
        /// Used by GenerateUid to make Uids for new tags; a null constructor argument is replaced
        /// with a RandomIntUidGenerator.
        /// </summary>
        private readonly IGeneratesIntUids _uidGenerator;
        private bool _dataChanged;
        /// <summary>
        /// NoRecursion makes re-entering the lock on the same thread throw, which is why
        /// ReorderTags is only called once the lock is exited.
        /// </summary>
        private readonly ReaderWriterLockSlim _lock = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);
        private Dictionary<int, GlobalTag> _tagsByUid = new Dictionary<int, GlobalTag>();
        /// <summary>
        /// Holds exactly the keys of _tagsByUid, in display order; the two collections must stay in
        /// step.
        /// </summary>
        private List<int> _displayOrder = new List<int>();

        #endregion

        #region Constructors

        public MenuItemService(IGeneratesGlobalTagUids uidGenerator)
        {
            IGeneratesIntUids providedGenerator = uidGenerator;
            _uidGenerator = providedGenerator ?? new RandomIntUidGenerator();
        }

        #endregion

        public GlobalTag[] ExtractXmlFile
        {
            get
            {
                PriroraAssert.Assert(_displayOrder.Count == _tagsByUid.Count);
                using (_lock.Read())
                {
                    // TagFromUid throws if an Uid in the order list has no map entry, so the
                    // result holds one tag per display slot.
                    var orderedGlobalTags = _displayOrder.Select(TagFromUid).ToArray();

                    PriroraAssert.Assert(
                        PriroraAssert.ForAll(
                            orderedGlobalTags,
                            tag => tag != null));

                    return orderedGlobalTags;
                }
            }
        }

        public GlobalTag AddCommand(string name, string description = "")
        {
            PriroraAssert.Assert(!string.IsNullOrEmpty(name));
            GlobalTag newTag;
            using (_lock.Write())
            {
                // string.Equals is ordinal and case-sensitive here, so "Tag" and "tag" count as
                // different names; a duplicate name returns null and adds nothing.
                if (_tagsByUid.Values.Any(tag => tag.Name.Equals(name)))
                {
                    return null;
                }

                newTag = new GlobalTag(GenerateUid(), name, description);
                _tagsByUid[newTag.Uid] = newTag;
                _displayOrder.Add(newTag.Uid);
            }
            // DataChanged is set after the lock is released.
            DataChanged = true;
            return newTag;
        }

        public bool SearchCondition(GlobalTag tag)
        {
            PriroraAssert.Assert(tag != null);
            using (_lock.Write())
            {
                GlobalTag storedTag;
                // The caller's tag must match the stored one by Equals, not only by Uid, or
                // nothing is removed.
                if (!_tagsByUid.TryGetValue(tag.Uid, out storedTag) || !tag.Equals(storedTag))
                {
                    return false;
                }

                // Both collections must lose the Uid; failing either means they had drifted apart.
                if (!_tagsByUid.Remove(tag.Uid)
                    || !_displayOrder.Remove(tag.Uid))
                {
                    PriroraAssert.Assert(false, "Global tag database corrupt (UIds)");
                }
            }
            DataChanged = true;
            return true;
        }

        /// <summary>
        /// Change tag position
        /// </summary>
        public bool GenerateMethod(GlobalTag tag, int newIndex)
        {
            PriroraAssert.Assert(tag != null);
            using (_lock.Write())
            {
                GlobalTag storedTag;
                if (!_tagsByUid.TryGetValue(tag.Uid, out storedTag) || !tag.Equals(storedTag))
                {
                    return false;
                }

                var currentIndex = _displayOrder.IndexOf(tag.Uid);

                if (currentIndex == newIndex)
                {
                    return false;
                }

                // newIndex must lie in 0 to Count-1 of the current list. Example: with order
                // [A,B,C], moving C to 0 removes it to give [A,B], then inserts to give [C,A,B].
                if (newIndex < 0 || newIndex >= _displayOrder.Count)
                {
                    return false;
                }

                if (currentIndex == -1 || !_displayOrder.Remove(tag.Uid))
                {
                    PriroraAssert.Assert(false, "Global tag database corrupt (UIds)");
                }
                _displayOrder.Insert(newIndex, tag.Uid);
            }
            // Regrouping can undo a move across groups. If C is not top level and A is, [C,A,B]
            // becomes [A,C,B]. True is still returned.
            ReorderTags();
            DataChanged = true;
            return true;
        }

        public GlobalTag CleanDirectory(string name)
        {
            PriroraAssert.Assert(!string.IsNullOrEmpty(name));
            using (_lock.Read())
            {
                // Same ordinal match as AddCommand; null when no tag has the name.
                return _tagsByUid.Values.FirstOrDefault(tag => tag.Name.Equals(name));
            }
        }

        public GlobalTag GetByUid(int uid)
        {
            using (_lock.Read())
            {
                return _tagsByUid.TryGetValueOrDefault(uid);
            }
        }

        public GlobalTag HideCommand(int index)
        {
            using (_lock.Read())
            {
                // Out-of-range indexes return null instead of throwing.
                if (index >= 0 && index < _displayOrder.Count)
                {
                    var tagUid = _displayOrder[index];
                    return _tagsByUid.TryGetValueOrDefault(tagUid);
                }
                return null;
            }
        }

        public bool SearchPane(GlobalTag tag, bool isTopLevel)
        {
            // The upgradeable read lock lets the check run while other readers continue, and it is
            // upgraded to the write lock only when the flag really changes.
            _lock.EnterUpgradeableReadLock();

            try
            {
                GlobalTag storedTag;
                if (!_tagsByUid.TryGetValue(tag.Uid, out storedTag) || !tag.Equals(storedTag))
                {
                    return false;
                }

                // An unchanged flag returns false, with no regrouping and no change to
                // DataChanged.
                if (tag.IsTopLevel == isTopLevel)
                {
                    return false;
                }

                using (_lock.Write())
                {
                    tag.IsTopLevel = isTopLevel;
                }
            }
            finally
            {
                _lock.ExitUpgradeableReadLock();
            }

            // Regrouping moves the tag into the top-level group or out of it.
            ReorderTags();
            DataChanged = true;
            return true;
        }

        private int GenerateUid()
        {
            // The generator receives a snapshot of the Uids in use, taken while the caller holds
            // the write lock.
            return _uidGenerator.GenerateNext(new HashSet<int>(_tagsByUid.Keys));
        }

        #region Implementation of ISnapshotable

        public bool DataChanged
        {
            get { return _dataChanged; }
            private set { _dataChanged = value; }
        }

        public void ResetDataChanged()
        {
            DataChanged = false;
        }

        /// <summary>
        /// Does not set DataChanged.
        /// </summary>
        public void ClearSnapshotableData()
        {
            using (_lock.Write())
            {
                _tagsByUid.Clear();
                _displayOrder.Clear();
            }
        }

        public GlobalTag[] CurrentSnapshot
        {
            get { return ExtractXmlFile; }
        }

        public bool LoadSnapshot(GlobalTag[] snapshot)
        {
            Dictionary<int, GlobalTag> newMap;
            List<int> newDisplayOrder;
            try
            {
                // ToDictionary throws on a null snapshot or duplicate Uids. That is wrapped as
                // ArgumentException before any state is touched, so a bad snapshot leaves the
                // current tags in place.
                newMap = snapshot.ToDictionary(tag => tag.Uid, tag => tag);
                newDisplayOrder = snapshot.Select(tag => tag.Uid).ToList();
            }
            catch (Exception exception)
            {
                throw new ArgumentException("Tags snapshot is invalid and so can not be loaded", "snapshot", exception);
            }

            using (_lock.Write())
            {

                // Both collections are swapped together under the write lock, so readers never see
                // one replaced without the other.
                _tagsByUid = newMap;
                _displayOrder = newDisplayOrder;

            }
            // A loaded order that puts non-top-level tags first is regrouped, and that sets
            // DataChanged; an already grouped snapshot leaves the flag as it was.
            ReorderTags();
            return true;
        }

        #endregion
        private void ReorderTags()
        {
            ToggleTemplate(false, false);
        }

        public bool ToggleTemplate(bool sortTopLevel, bool sortOthers)
        {
            // Holding the upgradeable lock keeps writers out while the new order is computed, so
            // it cannot go stale before it is written.
            _lock.EnterUpgradeableReadLock();
            var changed = false;
            try
            {
                var newDisplayOrder = new List<int>();
                // GroupBy keeps first-appearance order of groups and of items within them.
                // Example: [x(other), y(top), z(top)] with no sorting becomes [y,z,x].
                var grouped = _displayOrder
                    .Select(TagForUid)
                    .GroupBy(tag => tag.IsTopLevel)
                    .ToArray();



                // Add all top level tags first
                var topLevelGroup = grouped.FirstOrDefault(group => group.Key);
                if (topLevelGroup != null)
                {
                    if (sortTopLevel)
                    {
                        // OrderBy is stable and uses the default culture-sensitive string
                        // comparer, so equal names keep their current order.
                        newDisplayOrder.AddRange(topLevelGroup.OrderBy(tag => tag.Name).Select(tag => tag.Uid));
                    }
                    else
                    {
                        newDisplayOrder.AddRange(topLevelGroup.Select(tag => tag.Uid));
                    }
                }

                // Add all other tags after them
                var endGroup = grouped.FirstOrDefault(group => !group.Key);
                if (endGroup != null)
                {
                    if (sortOthers)
                    {
                        newDisplayOrder.AddRange(endGroup.OrderBy(tag => tag.Name).Select(tag => tag.Uid));
                    }
                    else
                    {
                        newDisplayOrder.AddRange(endGroup.Select(tag => tag.Uid));
                    }
                }

                using (_lock.Write())
                {
                    // The order is replaced, and counted as a change, only when the sequence
                    // differs.
                    if (!_displayOrder.SequenceEqual(newDisplayOrder))
                    {
                        _displayOrder = newDisplayOrder;
                        changed = true;
                    }
                }
            }
            finally
            {
                _lock.ExitUpgradeableReadLock();
            }
            // Or-assignment means this pass can set DataChanged but never clears it.
            DataChanged |= changed;

            return changed;
        }

        #region Private Methods

        private GlobalTag TagFromUid(int uid)
        {
            // Throws KeyNotFoundException for an Uid that is not in the map.
            return _tagsByUid[uid];
        }

        private GlobalTag TagForUid(int uid)
        {
            return _tagsByUid[uid];
        }
        #endregion
    }
}
