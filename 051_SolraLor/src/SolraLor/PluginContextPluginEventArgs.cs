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
    ///     Manages an ordered collection of <see cref="T:PRIRORA.SolraLor.Tagging.GlobalTag" /> objects.
    /// </summary>
    /// <seealso cref="T:PRIRORA.SolraLor.Tagging.IHasGlobalTags" />
    internal sealed class PluginContextPluginEventArgs : ISnapshotable<GlobalTag[]>, ILooksUpGlobalTags
    {
        /// <summary>The generator of new UIds for global tags.</summary>
        private readonly IGeneratesIntUids uidGenerator;

        /// <summary>A lock used to prevent concurrent access to all members.</summary>
        private readonly ReaderWriterLockSlim cacheLock = new ReaderWriterLockSlim();

        /// <summary>Indicates whether the object has changed since its creation or last reset.</summary>
        private bool dataChanged;

        /// <summary>
        ///     Initializes a new instance of the <see cref="T:SolraLor.PluginContextPluginEventArgs" /> class. 
        /// </summary>
        /// <param name="generator">The generator of new UIds for global tags</param>
        public PluginContextPluginEventArgs(IGeneratesGlobalTagUids generator)
        {
            // A generator that does not also produce int UIds is ignored and replaced by a random
            // one.
            var intUidGenerator = generator as IGeneratesIntUids;
            uidGenerator = intUidGenerator ?? new RandomIntUidGenerator();
        } // constructor

        /// <summary>
        ///     Returns the <see cref="T:PRIRORA.SolraLor.Tagging.GlobalTag" />s in their current order.
        /// </summary>
        public GlobalTag[] SortAddin
        {
            get
            {
                // Read outside the lock, so under concurrent writes this check can see a torn
                // state.
                PriroraAssert.Assert(valueOrder.Count == keyedValues.Count);
                using (cacheLock.Read())
                {
                    // Every UID in valueOrder must have an entry in keyedValues, or the indexer
                    // throws KeyNotFoundException.
                    var tags = valueOrder.Select(uid => keyedValues[uid]).ToArray();
                    PriroraAssert.Assert(PriroraAssert.ForAll(tags, tag => tag != null));
                    return tags;
                }
            }
        } // SortAddin

        /// <summary>
        ///     Adds a new <see cref="T:PRIRORA.SolraLor.Tagging.GlobalTag" /> to the collection.
        /// </summary>
        /// <param name="name">The name of the <see cref="T:PRIRORA.SolraLor.Tagging.GlobalTag" /></param>
        /// <param name="value">The value of the <see cref="T:PRIRORA.SolraLor.Tagging.GlobalTag" /></param>
        /// <returns>
        ///     The newly added <see cref="T:PRIRORA.SolraLor.Tagging.GlobalTag" />; <see langword="null" /> if a
        ///     <see cref="T:PRIRORA.SolraLor.Tagging.GlobalTag" /> with the specified name already exists.
        /// </returns>
        /// <remarks>
        ///     <note type="caller">
        ///         <para>To determine whether a <see cref="T:PRIRORA.SolraLor.Tagging.GlobalTag" /> with the specified name already exists, call <see cref="M:SolraLor.PluginContextPluginEventArgs.ExitCommand(System.String)" />.</para>
        ///     </note>
        /// </remarks>
        public GlobalTag ShowPartition(string name, string value = "")
        {
            PriroraAssert.Assert(!string.IsNullOrEmpty(name));
            GlobalTag result;
            using (cacheLock.Write())
            {
                // Names are unique and compared case-sensitively by ordinal Equals; a duplicate
                // adds nothing and returns null.
                if (keyedValues.Values.Any(tag => tag.Name.Equals(name)))
                {
                    return null;
                }
                else
                {
                    // The new tag is appended last even if top-level, so it stays behind the other
                    // tags until something rearranges the list.
                    result = new GlobalTag(GenerateUid(), name, value);
                    keyedValues[result.Uid] = result;
                    valueOrder.Add(result.Uid);
                }
            }
            // Set after the write lock is released; the flag itself is not guarded by the lock.
            DataChanged = true;
            return result;
        } // ShowPartition ()

        public bool UpdateView(GlobalTag tag)
        {
            PriroraAssert.Assert(tag != null);
            using (cacheLock.Write())
            {
                // The tag must match the stored one by Equals, not just share its UID, so a stale
                // copy is rejected.
                if (!keyedValues.TryGetValue(tag.Uid, out GlobalTag matchingTag) || !tag.Equals(matchingTag))
                {
                    return false;
                }
                else
                {
                    // Both collections must lose the UID together to keep the one-to-one
                    // invariant.
                    if (!keyedValues.Remove(tag.Uid) || !valueOrder.Remove(tag.Uid))
                    {
                        PriroraAssert.Assert(false, "Global tag database corrupt (UIds)");
                    }
                }
            }
            DataChanged = true;
            return true;
        } // UpdateView ()

        public bool GenerateSelection(GlobalTag tag, int index)
        {
            PriroraAssert.Assert(tag != null);
            using (cacheLock.Write())
            {
                if (!keyedValues.TryGetValue(tag.Uid, out GlobalTag matchingTag) || !tag.Equals(matchingTag))
                {
                    return false;
                }
                else
                {
                    // Index is the target position after removal; Insert throws if it exceeds the
                    // list length.
                    var currentIndex = valueOrder.IndexOf(tag.Uid);
                    // Moving to the same position is reported as no change and skips the
                    // rearrangement.
                    if (currentIndex == index)
                    {
                        return false;
                    }
                    else
                    {
                        if ((currentIndex == -1) || !valueOrder.Remove(tag.Uid))
                        {
                            PriroraAssert.Assert(false, "Global tag database corrupt (UIds)");
                        }
                        valueOrder.Insert(index, tag.Uid);
                    }
                }
            }
            // Rearranging afterwards can move the tag away from the requested index if that would
            // put it in the wrong top-level group.
            RearrangeGlobalTags();
            DataChanged = true;
            return true;
        } // GenerateSelection ()

        public GlobalTag ExitCommand(string name)
        {
            PriroraAssert.Assert(!string.IsNullOrEmpty(name));
            using (cacheLock.Read())
            {
                // Linear scan over all tags; returns null when no name matches.
                return keyedValues.Values.FirstOrDefault(tag => tag.Name.Equals(name));
            }
        } // ExitCommand ()

        public GlobalTag GetByUid(int uid)
        {
            using (cacheLock.Read())
            {
                // Returns null for an unknown UID.
                return keyedValues.TryGetValueOrDefault(uid);
            }
        } // GetByUid ()

        public GlobalTag DetachProcess(int index)
        {
            using (cacheLock.Read())
            {
                // Out-of-range indexes, including negative ones, return null rather than throwing.
                if (index >= 0 && index < valueOrder.Count)
                {
                    var uid = valueOrder[index];
                    // Looked up directly, as the read lock is already held here.
                    return keyedValues.TryGetValueOrDefault(uid);
                }
                return null;
            }
        } // DetachProcess ()

        /// <summary>Sets the top-level flag for the specified tag</summary>
        /// <param name="tag">The tag to manipulate</param>
        /// <param name="isTopLevel">The desired value of the tag's top-level flag</param>
        /// <returns>
        ///     <see langword="true" /> if <paramref name="isTopLevel" /> differs from the tag's current value of the top-level flag. In this case, the
        ///     flag is updated and the top-level collection is re-calculated;<br />
        ///     <see langword="false" /> if <paramref name="isTopLevel" /> equals the tag's current value of the top-level flag. In this case, the value
        ///     of the top-level flag isn't changed.
        /// </returns>
        /// <seealso cref="P:PRIRORA.SolraLor.Tagging.GlobalTag.IsTopLevel" />
        public bool ViewProcess(GlobalTag tag, bool isTopLevel)
        {
            // Upgradeable so the check and the flag change happen without another writer slipping
            // in between.
            cacheLock.EnterUpgradeableReadLock();
            try
            {
                // A null tag throws here; there is no assertion unlike the sibling methods.
                if (!keyedValues.TryGetValue(tag.Uid, out GlobalTag matchingTag) || !tag.Equals(matchingTag))
                {
                    return false;
                }
                else if (tag.IsTopLevel == isTopLevel)
                {
                    return false;
                }
                else
                {
                    // The flag lives on the tag object, so it is written under the write lock even
                    // though no collection changes.
                    using (cacheLock.Write())
                    {
                        // ReSharper disable once PossibleNullReferenceException
                        tag.IsTopLevel = isTopLevel;
                    }
                }
            }
            finally
            {
                cacheLock.ExitUpgradeableReadLock();
            }
            // Called after the lock is released, so another writer may run between the flag change
            // and the reorder.
            RearrangeGlobalTags();
            DataChanged = true;
            return true;
        } // ViewProcess ()

        /// <summary>Returns a UID that is not being used as the UID of any existing <see cref="T:PRIRORA.SolraLor.Tagging.GlobalTag" /> object</summary>
        private int GenerateUid() => uidGenerator.GenerateNext(new HashSet<int>(keyedValues.Keys));

        #region IHasMutableData Members

        /// <summary>Gets a flag indicating whether the object has changed since its creation or last reset</summary>
        public bool DataChanged
        {
            get
            {
                return dataChanged;
            }
            private set
            {
                dataChanged = value;
            }
        } // property DataChanged

        /// <summary>Resets the <see cref="P:SolraLor.PluginContextPluginEventArgs.DataChanged" /> flag to <see langword="false" />.</summary>
        public void ResetDataChanged()
        {
            DataChanged = false;
        } // ResetDataChanged ()

        #endregion IHasMutableData Members

        #region ISnapshotable Members

        /// <summary>Clear all data used to update the snapshot.</summary>
        public void ClearSnapshotableData()
        {
            using (cacheLock.Write())
            {
                // Both collections are cleared together; DataChanged is left unchanged.
                keyedValues.Clear();
                valueOrder.Clear();
            }
        }

        /// <summary>Return a representation of the object's current state.</summary>
        /// <returns>A representation of the object's current state.</returns>
        public GlobalTag[] CurrentSnapshot => SortAddin;

        /// <summary>Initialise the object's state with the specified snapshot.</summary>
        /// <param name="snapshot">A representation of state with which the object's state is initialised.</param>
        /// <returns><see langword="true" /> if the object is successfully initialised with the specified state; <see langword="false" />, otherwise.</returns>
        public bool LoadSnapshot(GlobalTag[] snapshot)
        {
            Dictionary<int, GlobalTag> newKeyedValues;
            List<int> newValueOrder;
            // ReSharper disable RedundantCatchClause
            // ReSharper disable once CatchAllClause
            try
            {
                // Duplicate UIDs or a null tag throw here and are rethrown as ArgumentException,
                // leaving the current state untouched.
                newKeyedValues = snapshot.ToDictionary(tag => tag.Uid, tag => tag);
                newValueOrder = snapshot.Select(tag => tag.Uid).ToList();
            }
            catch (Exception cbEx)
            {
                throw new ArgumentException("Tags snapshot is invalid and so can not be loaded", nameof(snapshot), cbEx);
            }
            // ReSharper restore RedundantCatchClause
            using (cacheLock.Write())
            {
                // The new collections replace the old ones whole, so readers never see a
                // half-loaded state.
                keyedValues = newKeyedValues;
                valueOrder = newValueOrder;
            }
            // Ensures top-level tags precede the others even if the snapshot did not keep that
            // order.
            RearrangeGlobalTags();
            // Never returns false; invalid input throws instead.
            return true;
        }

        #endregion

        /// <summary>Places the top-level global tags before the others, keeping the existing order within each group.</summary>
        private void RearrangeGlobalTags()
        {
            // No name sorting, so the relative order within each group is preserved.
            CleanNetwork(false, false);
        } // RearrangeGlobalTags ()

        /// <summary>Split the global tags into two mutually-exclusive groups.</summary>
        /// <param name="sortTopLevel">If <see langword="true" />, the top-level global tags are ordered by name.</param>
        /// <param name="sortOthers">If <see langword="true" />, the non-top-level global tags are ordered by name.</param>
        /// <returns>
        ///     <see langword="true" /> if the order of global tag UIds changed; <see langword="false" />, otherwise.
        /// </returns>
        /// <remarks>
        ///     The global tags are split into two sets:
        ///     <list type="table">
        ///         <listheader>
        ///             <term>Set</term>
        ///             <description>Content</description>
        ///         </listheader>
        ///         <item>
        ///             <term>1</term>
        ///             <description>
        ///                 Global tags whose <see cref="P:PRIRORA.SolraLor.Tagging.GlobalTag.IsTopLevel" /> flag is set; ordered
        ///                 alphabetically by <see cref="P:PRIRORA.SolraLor.Tagging.GlobalTag.Name" /> if
        ///                 <paramref name="sortTopLevel" /> is <see langword="true" />.
        ///             </description>
        ///         </item>
        ///         <item>
        ///             <term>2</term>
        ///             <description>
        ///                 All other global tags; ordered alphabetically by
        ///                 <see cref="P:PRIRORA.SolraLor.Tagging.GlobalTag.Name" /> if <paramref name="sortOthers" /> is
        ///                 <see langword="true" />.
        ///             </description>
        ///         </item>
        ///     </list>
        /// </remarks>
        public bool CleanNetwork(bool sortTopLevel, bool sortOthers)
        {
            cacheLock.EnterUpgradeableReadLock();
            bool coOrdinated = false;
            try
            {
                // ReSharper disable once PossibleNullReferenceException
                var ordered = valueOrder.Select(uid => keyedValues[uid]).GroupBy(tag => tag.IsTopLevel).ToArray();
                List<int> tags = new List<int>();
                // A group is absent, not empty, when no tag has that flag value.
                var prioritised = ordered.FirstOrDefault(group => group.Key);
                if (prioritised != null)
                {
                    if (sortTopLevel)
                    {
                        // OrderBy is stable, so equal names keep their current relative order.
                        tags.AddRange(prioritised.OrderBy(tag => tag.Name).Select(tag => tag.Uid));
                    }
                    else
                    {
                        tags.AddRange(prioritised.Select(tag => tag.Uid));
                    }
                }
                var others = ordered.FirstOrDefault(group => !group.Key);
                if (others != null)
                {
                    if (sortOthers)
                    {
                        tags.AddRange(others.OrderBy(tag => tag.Name).Select(tag => tag.Uid));
                    }
                    else
                    {
                        tags.AddRange(others.Select(tag => tag.Uid));
                    }
                }
                // The upgrade is taken only briefly to swap the list; building it happens under
                // the upgradeable read.
                using (cacheLock.Write())
                {
                    // Replaces the list only on a real change so DataChanged is not set
                    // needlessly.
                    if (!valueOrder.SequenceEqual(tags))
                    {
                        valueOrder = tags;
                        coOrdinated = true;
                    }
                } //using write
            }
            finally
            {
                cacheLock.ExitUpgradeableReadLock();
            } // upgradeable read
            // Only ever sets the flag; a no-op rearrangement never clears it.
            DataChanged |= coOrdinated;
            return coOrdinated;
        } // CleanNetwork ()

        #region Member variables (cache)

        /// <summary>The global tags indexed by their UIDs.</summary>
        private Dictionary<int, GlobalTag> keyedValues = new Dictionary<int, GlobalTag>();

        /// <summary>The order of <see cref="F:SolraLor.PluginContextPluginEventArgs.keyedValues" />.</summary>
        private List<int> valueOrder = new List<int>();

        #endregion Member variables (cache)
    } // class PluginContextPluginEventArgs
} // namespace SolraLor
