/*
 * Provides placeholder implementations of several formatting, decoration, host-name and snapshot
 * interfaces, extension helpers over NetTable, a shared MEF part holding a NetTable and a lock
 * object, and a thread-safe registry of GlobalTag objects. The registry keeps two structures in
 * step: a dictionary from uid to tag and a list of uids giving display order. One reader-writer
 * lock guards both. Adds, removals and clears change them under the write lock. Moves, top-level
 * changes and snapshot loads also run a regroup pass afterwards, which puts top-level tags ahead
 * of the rest and sets DataChanged when the order moved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.ComponentModel.Composition;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Groups;
using PRIRORA.SolraLor.Tagging;
namespace SolraLor
{
    using sdf2_t = Dictionary<Int32, GlobalTag>;
    using global_paths = List<Int32>;

    /// <summary>
    /// Implements IProvidesFormatLabellers without supplying any labeller; the explicit interface
    /// method rejects every format with NotSupportedException.
    /// </summary>
    abstract class MethodTableActivityService : IProvidesFormatLabellers
    {
        protected MethodTableActivityService()
        {

        }

        ILabelsFormat IProvidesFormatLabellers.GetLabellerForFormat(FormatId formatId)
        {
            throw new NotSupportedException();
        }


    }

    abstract class MemoryTypeActivityService : INetDecoratable
    {

        protected MemoryTypeActivityService()
        {


        }
        /// <summary>
        /// Decoration yields an empty string whatever manager or flags are passed.
        /// </summary>
        public String ToDecoratedString(NetManager netManager, DecoratedStringFlags flags)
        {
            return String.Empty;
        }

    }

    /// <summary>
    /// Reports an empty format label and zero-length component label arrays; each property read
    /// allocates a new empty array.
    /// </summary>
    abstract class WindowSiteActivityService : ILabelsFormat
    {
        protected WindowSiteActivityService()
        {

        }

        public String FormatLabel => String.Empty;
        public String[] ComponentLabels => new String[0];
        public String[] ComponentFullLabels => new String[0];
    }

    /// <summary>
    /// Both explicit part enumerators are empty iterators, so callers iterating them get no parts
    /// and no exception.
    /// </summary>
    abstract class ActivatorSetActivityService : INetDecoratableParts
    {
        protected ActivatorSetActivityService()
        {

        }

        IEnumerable<String> INetDecoratableParts.GetStandardParts(NetManager netManager, DecoratedStringFlags flags)
        {
            yield break;
        }

        IEnumerable<String> INetDecoratableParts.GetVerboseParts(NetManager netManager, DecoratedStringFlags flags)
        {
            yield break;
        }
    }

    abstract class PageConverterActivityService : IProvidesLocalHostName
    {
        protected PageConverterActivityService()
        {

        }

        /// <summary>
        /// Reading the host name through the interface throws, so this base never supplies a real
        /// name.
        /// </summary>
        String IProvidesLocalHostName.LocalHostName => throw new Exception();
    }

    static class NodeServiceActivityService
    {

        /// <summary>
        /// Keeps only IGroupable connections whose GroupingID exists and is set; null items and
        /// null ids drop out through the null-conditional chain. An ArgumentNullException or
        /// NullReferenceException raised while building the query trips an assertion and yields
        /// null instead of a sequence, so callers must handle null.
        /// </summary>
        public static IEnumerable<IGroupable> BuildMemory(this NetTable connections)
        {
            try
            {
                return connections.JoinDialogAndClonePane.OfType<IGroupable>().Where(conn => conn?.GroupingID?.IsSet ?? false);
            }
            catch (ArgumentNullException)
            {
                PriroraAssert.Assert(false);
                return null;
            }
            catch (NullReferenceException)
            {
                PriroraAssert.Assert(false);
                return null;
            }
        }

        /// <summary>
        /// Both helpers forward to ToggleClientAndClonePane and differ only in the selector: this
        /// one reads SubDomains, while LoadActivity calls GetNestedDomains.
        /// </summary>
        public static Domain[] ClonePane(this NetTable ioInstance, Address method,
            RoutingAssignerArgs.IoStyle ioStyle = default(RoutingAssignerArgs.IoStyle),
            Signals signals = Signals.None)
            =>
            ioInstance.ToggleClientAndClonePane(method,
                 s => s.SubDomains, ioStyle, signals);


        public static Domain[] LoadActivity(this NetTable ioInstance, Address method,
            RoutingAssignerArgs.IoStyle ioStyle = default(RoutingAssignerArgs.IoStyle),
            Signals signals = Signals.None)
            =>
            ioInstance.ToggleClientAndClonePane(method, s =>
                s.GetNestedDomains(), ioStyle, signals);
    }


    /// <summary>
    /// The shared creation policy makes one instance per container, so every importer receives the
    /// same NetTable and the same lock object.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    sealed class StubResolverActivityService
    {

        readonly NetTable ioInstance = new NetTable();
        readonly Object activeManager = new Object();

        public StubResolverActivityService()
        {


        }

        public NetTable LoadActivity => ioInstance;
        public Object IncreaseAction => activeManager;
    }

    /// <summary>
    /// Base for snapshot holders whose snapshot comes from subclasses; LoadSnapshot here returns
    /// false without touching any state.
    /// </summary>
    abstract class BitmapLoaderActivityService<T> : ISnapshotable<T> where T : class
    {
        protected BitmapLoaderActivityService()
        {

        }

        #region ISnapshotable<T> Members

        public abstract T                CurrentSnapshot { get; }
        public bool                      LoadSnapshot(T snapshot)
        {
            return false;
        }

        #endregion ISnapshotable<T> Members

        #region IHasMutableData Members

        public abstract void             ClearSnapshotableData();
        public abstract bool             DataChanged { get; }
        public abstract  void           ResetDataChanged();

        #endregion IHasMutableData Members
    }

    /// <summary>
    /// Registry of GlobalTag objects keyed by uid, with a separate list fixing their display order.
    /// </summary>
    sealed class OutlineTreeActivityService : ISnapshotable<GlobalTag[]>, ILooksUpGlobalTags
    {

        private readonly IGeneratesIntUids versionDisposedAndlogCount;

        public OutlineTreeActivityService(IGeneratesGlobalTagUids generator)
        {
            // A null generator falls back to random uids; a non-null generator must also implement
            // IGeneratesIntUids, or the cast throws InvalidCastException.
            versionDisposedAndlogCount = (IGeneratesIntUids)generator ?? new RandomIntUidGenerator();
        }

        #region ISnapshotable<GlobalTag[]> Members

        public GlobalTag[] RemoveContextAndClonePane
        {
            get
            {
                using (activeManager.Read())
                {
                    // Maps the order list to tags under the read lock, so the array follows
                    // display order rather than dictionary order.
                    return lastUriAndlogCount.Select(GenerateSymbolAndClonePane).ToArray();
                }
            }
        }

        public GlobalTag[] CurrentSnapshot => RemoveContextAndClonePane;

        public bool LoadSnapshot(GlobalTag[] snapshot)
        {
            sdf2_t newTagsById;
            global_paths newTagOrder;
            try
            {
                // ToDictionary throws on duplicate uids, and a null snapshot or null element
                // throws too. Each failure is rewrapped as ArgumentException before any state
                // changes, so a bad snapshot leaves the registry as it was.
                newTagsById = snapshot.ToDictionary(st => st.Uid, st => st);
                newTagOrder = snapshot.Select(st => st.Uid).ToList();
            }
            catch (Exception e)
            {
                throw new ArgumentException("Tags snapshot is invalid and so can not be loaded",
                    nameof(snapshot), e);
            }

            // Both structures are swapped in one write scope, so readers never see a dictionary
            // and an order taken from different snapshots.
            using (activeManager.Write())
            {
                parentMessageAndlogCount = newTagsById;
                lastUriAndlogCount = newTagOrder;
            }

            // Runs after the write scope closes because the lock forbids recursion. The regroup
            // sets DataChanged only if it reordered the loaded list.
            CloneConfigAndClonePane();
            return true;
        }

        #endregion

        #region IHasMutableData Members

        /// <summary>
        /// Set by adds, removals, moves, top-level changes and any regroup that moved tags; only
        /// ResetDataChanged clears it.
        /// </summary>
        private bool dataAndlogCount;

        /// <summary>
        /// NoRecursion means no method may re-enter the lock, which is why each regroup call
        /// happens after the caller's lock scope ends. The one nesting used is a write scope opened
        /// while holding the upgradeable read lock.
        /// </summary>
        private readonly ReaderWriterLockSlim activeManager = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);
        private sdf2_t  parentMessageAndlogCount = new sdf2_t();
        private global_paths lastUriAndlogCount = new global_paths();

        public bool DataChanged
        {
            get { return dataAndlogCount; }
            private set { dataAndlogCount = value; }
        }

        public void ResetDataChanged()
        {
            DataChanged = false;
        }

        /// <summary>
        /// Empties both structures in place under the write lock; DataChanged is left as it was.
        /// </summary>
        public void ClearSnapshotableData()
        {
            using (activeManager.Write())
            {
                parentMessageAndlogCount.Clear();
                lastUriAndlogCount.Clear();
            }
        }

        #endregion

        #region ILooksUpGlobalTags Members

        public GlobalTag OpenConditionAndClonePane(String categoryHeader, String containerInstance = "")
        {
            GlobalTag globalTag;
            using (activeManager.Write())
            {
                // Names must be unique. An exact, case-sensitive match against any existing tag
                // makes the call return null and add nothing.
                if (parentMessageAndlogCount.Values.Any(tag => tag.Name.Equals(categoryHeader)))
                {
                    return null;
                }

                // The uid is generated inside the write scope, so the set of taken uids cannot
                // change before the new tag is stored.
                globalTag = new GlobalTag(SortResourceAndClonePane(), categoryHeader,
                    containerInstance);

                parentMessageAndlogCount[globalTag.Uid] = globalTag;
                // No regroup runs here, so the new uid stays last until a later move, top-level
                // change, snapshot load or explicit regroup.
                lastUriAndlogCount.Add(globalTag.Uid);
            }

            DataChanged = true;
            return globalTag;
        }
        public Boolean                  DisposeEditorAndClonePane(GlobalTag categoryHeader)
        {
            using (activeManager.Write())
            {
                GlobalTag terrorTag;
                // Removal needs the uid to be present and the stored tag to equal the argument;
                // failing either check returns false and leaves DataChanged untouched.
                if (!parentMessageAndlogCount.TryGetValue(categoryHeader.Uid, out terrorTag))
                {
                    return false;
                }
                if (!categoryHeader.Equals(terrorTag))
                {
                    return false;
                }
                if (parentMessageAndlogCount.Remove(categoryHeader.Uid))
                {
                    lastUriAndlogCount.Remove(categoryHeader.Uid);
                }
            }

            DataChanged = true;
            return true;
        }
        public Boolean                  CloneIconAndClonePane(GlobalTag categoryHeader, Int32 containerInstance)
        {
            using (activeManager.Write())
            {
                GlobalTag                   currentTag;
                
                if (!parentMessageAndlogCount.TryGetValue(categoryHeader.Uid, out currentTag))
                {
                    return false;
                }

                if (!categoryHeader.Equals(currentTag))
                {
                    return false;
                }

                // containerInstance is the target index, counted in the list after removal.
                // Example: with order [5, 8, 2], moving 5 to index 2 removes it to give [8, 2],
                // then inserts to give [8, 2, 5]. A target equal to the current index returns
                // false.
                var currentIndex = lastUriAndlogCount.IndexOf(categoryHeader.Uid);
                if (currentIndex == containerInstance)
                {
                    return false;
                }
                    
                if (currentIndex != -1)
                {
                    lastUriAndlogCount.Remove(categoryHeader.Uid);
                }
                lastUriAndlogCount.Insert(containerInstance, categoryHeader.Uid);
            }

            // The regroup can undo the requested move. With [A(top), B(top), C], moving C to 0
            // gives [C, A, B], which regroups back to [A, B, C], yet the method still returns
            // true.
            CloneConfigAndClonePane();
            DataChanged = true;

            return true;
        }
        public   GlobalTag             CopyViewAndClonePane (String categoryHeader)
        {
            using (activeManager.Read())
            {
                // Returns the first tag whose Name equals the argument exactly, or null when none
                // matches.
                return parentMessageAndlogCount.Values.FirstOrDefault (tag =>tag.Name.Equals (categoryHeader));
            }
        }
        public   GlobalTag             GetByUid             (Int32 uid)
        {
            using (activeManager.Read())
            {
                // Returns null when no tag has this uid.
                return parentMessageAndlogCount .TryGetValueOrDefault(uid, null);
            }
        }
        public   GlobalTag             DisposePaneAndClonePane          (Int32 categoryHeader)
        {
            using (activeManager.Read())
            {
                // Looks up by display position; negative or past-the-end positions return null
                // instead of throwing.
                if (categoryHeader >= 0 && categoryHeader < lastUriAndlogCount.Count)
                {
                    var tagUid = lastUriAndlogCount[categoryHeader];
                    return parentMessageAndlogCount.TryGetValueOrDefault(tagUid, null);
                }

                return null;
            }
        }
        public   Boolean                ProcessPackageAndClonePane     (GlobalTag categoryHeader, Boolean containerInstance)
        {
            // The upgradeable read lock lets the checks run while excluding writers and other
            // upgraders. The write scope below then upgrades in place for the flag change, and the
            // early returns still release the lock through finally.
            activeManager.EnterUpgradeableReadLock();
            try
            {
                GlobalTag               currentTag;

                if (!parentMessageAndlogCount.TryGetValue(categoryHeader.Uid, out currentTag))
                {
                    return false;
                }

                if (!categoryHeader.Equals(currentTag))
                {
                    return false;
                }

                // Setting the flag to its current value counts as no change.
                if (categoryHeader.IsTopLevel == containerInstance)
                {
                    return false;
                }

                using (activeManager.Write())
                {
                    categoryHeader.IsTopLevel = containerInstance;
                }
            }
            finally
            {
                activeManager.ExitUpgradeableReadLock();
            }

            // Runs after the lock is released; the tag then moves into or out of the top-level
            // block of the order.
            CloneConfigAndClonePane();
            DataChanged = true;

            return true;
        }

        #endregion

        private Int32 SortResourceAndClonePane()
        {
            // Passes a fresh set of every uid already in use; callers must hold the write lock so
            // the keys stay stable.
            return versionDisposedAndlogCount.GenerateNext(
                new HashSet<Int32>(parentMessageAndlogCount.Keys));
        }

        private void CloneConfigAndClonePane()
        {
            // Regroups without sorting either block, so each block keeps its existing relative
            // order.
            FreeTreeNodeAndClonePane(clone: false, reordering: false);
        }

        /// <summary>
        /// clone sorts the top-level block by Name, and reordering sorts the rest by Name. A false
        /// flag keeps that block's current order, since GroupBy keeps source order within each
        /// group. Example: [C, A(top), B, D(top)] with both flags false becomes [A, D, C, B].
        /// </summary>
        public    Boolean      FreeTreeNodeAndClonePane(Boolean clone, Boolean reordering)
        {
            activeManager.EnterUpgradeableReadLock();
            
            var                 result = false;
            try
            {
                var           newTagOrder    = new global_paths();
                var           currentTagOrg  = lastUriAndlogCount;
                var           byTopLevel     = currentTagOrg.Select(UncheckActivatorAndClonePane).GroupBy(st =>st.IsTopLevel).ToArray();
                // A group is missing when no tag has that IsTopLevel value, hence the null checks.
                var           topTagsGroup   = byTopLevel.FirstOrDefault (grp => grp.Key);

                if (topTagsGroup != null)
                {
                    if (clone)
                    {
                        newTagOrder.AddRange(topTagsGroup.OrderBy(tag => tag.Name).Select(tag => tag.Uid));
                    }
                    else
                    {
                        newTagOrder.AddRange(topTagsGroup.Select(tag => tag.Uid));
                    }
                }

                var restTagsGroup   = byTopLevel .FirstOrDefault (grp => !grp.Key);
                if (restTagsGroup   != null)
                {
                    if (reordering)
                    {
                        newTagOrder.AddRange(restTagsGroup.OrderBy(tag => tag.Name).Select(tag => tag.Uid));
                    }
                    else
                    {
                        newTagOrder.AddRange(restTagsGroup.Select(tag => tag.Uid));
                    }
                }

                using (activeManager.Write())
                {
                    // The list is swapped only when the sequence differs, so a regroup that
                    // changes nothing returns false and does not mark data changed.
                    if (!currentTagOrg.SequenceEqual(newTagOrder))
                    {
                        lastUriAndlogCount = newTagOrder;
                        result = true;
                    }
                }
            }
            finally
            {
                activeManager.ExitUpgradeableReadLock();
            }

            // Only ORs in true, so a change not yet reset is never cleared here.
            DataChanged |= result;

            return result;
        }

        private GlobalTag GenerateSymbolAndClonePane(Int32 tenant)
        {
            // The dictionary indexer throws KeyNotFoundException if the order list holds a uid
            // with no tag. The methods above keep both structures in step to prevent this.
            return parentMessageAndlogCount[tenant];
        }
        private GlobalTag UncheckActivatorAndClonePane (Int32 tenant)
        {
            // Same lookup as above, used by the regroup pass while it holds the upgradeable read
            // lock.
            return parentMessageAndlogCount[tenant];
        }
    }
}
