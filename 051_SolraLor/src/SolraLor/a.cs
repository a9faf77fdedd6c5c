using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    /// <summary>
    /// Manages the registry of global tags, the UIDs assigned to them and their display ordering.
    /// </summary>
    internal sealed class GlobalTagManager : ISnapshotable<GlobalTag[]>, ISnapshotable, IHasMutableData, ILooksUpGlobalTags
    {
        /// <summary>
        /// Handles generation of UIDs as required.
        /// </summary>
        private readonly IGeneratesIntUids uidGenerator;

        /// <summary>
        /// True if the configuration has changed and needs saving.
        /// </summary>
        bool dataChanged;

        /// <summary>
        /// Lock-object for this instance
        /// </summary>
        private readonly ReaderWriterLockSlim tagLock = new ReaderWriterLockSlim();

        /// <summary>
        /// All global tags indexed by their assigned UIDs
        /// </summary>
        private Dictionary<int, GlobalTag> tagsByUid = new Dictionary<int, GlobalTag>();

        /// <summary>
        /// List of all tag UIDs in their display order
        /// </summary>
        private List<int> orderedUids = new List<int>();

        /// <summary>
        /// Initialises a new instance of the <see cref="GlobalTagManager"/> class.
        /// </summary>
        /// <param name="uidGenerator"> Generator for new tag UIDs. If <c>null</c>, a random generator is used.</param>
        public GlobalTagManager(IGeneratesGlobalTagUids uidGenerator)
        {
            IGeneratesIntUids generator = uidGenerator;
            // A null generator falls back to random UIDs, so uniqueness then rests on the
            // generator checking the used-UID set.
            this.uidGenerator = generator ?? new RandomIntUidGenerator();
        }

        #region ISnapshotable implementation

        /// <summary>
        /// Get an array snapshot of the current state of the data
        /// </summary>
        public GlobalTag[] OrderedTags
        {
            get
            {
                PriroraAssert.Assert(orderedUids.Count == tagsByUid.Count);

                using (tagLock.Read())
                {
                    // TagFromUid indexes the dictionary directly and throws KeyNotFoundException
                    // if the ordering holds a UID with no tag.
                    GlobalTag[] tags = orderedUids.Select(TagFromUid).ToArray();
                    PriroraAssert.Assert(PriroraAssert.ForAll(tags, d => d != null));

                    return tags;
                }
            }
        }

        /// <summary>
        /// Load a new state from a snapshot
        /// </summary>
        /// <param name="snapshot"> Snapshot of GlobalTags to restore the Tag Manager to. May not be <c>null</c>. May not contain
        /// <c>null</c> elements.
        /// </param>
        /// <returns> <c>true</c> if the snapshot is loaded, otherwise false; </returns>
        public bool LoadSnapshot(GlobalTag[] snapshot)
        {
            Dictionary<int, GlobalTag> newTagsByUid;
            List<int> newOrderedUids;
            try
            {
                // Both collections are built before the lock is taken, so an invalid snapshot
                // leaves the current state untouched. A null snapshot, a null element or a
                // duplicate Uid (ToDictionary throws) all end in the ArgumentException below.
                newTagsByUid = snapshot.ToDictionary(d => d.Uid, st => st);
                newOrderedUids = snapshot.Select(r => r.Uid).ToList();
            }
            catch (Exception ex)
            {
                throw new ArgumentException("Tags snapshot is invalid and so can not be loaded", "snapshot", ex);
            }

            // Both fields are swapped together under the write lock, so readers never see one
            // collection from the old state and one from the new.
            using (tagLock.Write())
            {
                tagsByUid = newTagsByUid;
                orderedUids = newOrderedUids;
            }

            // Called after the write lock is released, because it takes the lock itself. It moves
            // top-level tags ahead of child tags and raises DataChanged only if that reorders the
            // snapshot.
            UpdateTagOrdering();

            return true;
        }

        #endregion ISnapshotable implementation

        /// <summary>
        /// Adds a new fixed tagging to the configuration.
        /// </summary>
        /// <param name="name"> Name of the new fixed tagging. If this name already exists in the configuration, this function will fail. May not be <c>null</c> or empty.</param>
        /// <param name="userData"> Optional user defined data to be associated with the fixed tagging. This value may be any string the user likes, it is used as a way to provide and extra level of uniqueness. May not be <c>null</c>.</param>
        /// <returns>
        /// A reference to the new serialising global tag if it was created, otherwise <c>null</c>
        /// </returns>
        public GlobalTag AddTag(string name, string userData = "")
        {
            // Verify parameters
            PriroraAssert.Assert(!string.IsNullOrEmpty(name));

            GlobalTag tag;
            using (tagLock.Write())
            {
                // Ensure the name doesn't already exist
                if (tagsByUid.Values.Any(d => d.Name.Equals(name)))
                {
                    return null;
                }

                // The UID is generated while the write lock is held, so the set of used UIDs
                // cannot change before the new tag is stored.
                tag = new GlobalTag(GenerateUid(), name, userData);
                tagsByUid[tag.Uid] = tag;
                orderedUids.Add(tag.Uid);
            }

            // The flag is set outside the lock, after the tag is stored.
            DataChanged = true;

            return tag;
        }

        /// <summary>
        /// Attempts to remove an existing fixed tagging from the configuration.
        /// </summary>
        /// <param name="tag"> Reference to the tag to be removed. May not be <c>null</c>.</param>
        /// <returns> <c>true</c> if the fixed tagging was removed, <c>false</c> if the fixed tagging was not present in
        /// the configuration. </returns>
        public bool RemoveTag(GlobalTag tag)
        {
            PriroraAssert.Assert(tag != null);
            using (tagLock.Write())
            {
                GlobalTag existing;
                // Both the UID and Equals must match, so a different tag object that happens to
                // share a UID is treated as not present.
                if (!tagsByUid.TryGetValue(tag.Uid, out existing) || !tag.Equals(existing))
                {
                    return false;
                }

                // Both collections must hold the UID exactly once. A failure here means they have
                // drifted apart.
                if (!tagsByUid.Remove(tag.Uid) || !orderedUids.Remove(tag.Uid))
                {
                    PriroraAssert.Assert(false, "Global tag database corrupt (UIds)");
                }
            }

            DataChanged = true;

            return true;
        }

        /// <summary>
        /// Changes the order in the registry of the fixed tagging to the specified value.
        /// </summary>
        /// <param name="tag"> Reference to the fixed tagging being moved. May not be <c>null</c>.</param>
        /// <param name="index"> Registry index to associate this tag with. Indexes greater than the current tag
        /// count will cause failure. Negative indexes are invalid.</param>
        /// <returns> <c>true</c> if the fixed tagging was moved, <c>false</c> if the fixed tagging is not present in the
        /// configuration or is already at that index. </returns>
        public bool SetTagOrdering(GlobalTag tag, int index)
        {
            PriroraAssert.Assert(tag != null);
            using (tagLock.Write())
            {
                GlobalTag existing;
                if (!tagsByUid.TryGetValue(tag.Uid, out existing) || !tag.Equals(existing))
                {
                    return false;
                }

                // The position is taken before removal, and IndexOf returns -1 when the UID is
                // missing from the ordering.
                int currentIndex = orderedUids.IndexOf(tag.Uid);
                // Asking for the current position is a no-op and returns false without raising
                // DataChanged.
                if (currentIndex == index)
                {
                    return false;
                }

                if (index < 0 || index >= orderedUids.Count)
                {
                    return false;
                }

                if (currentIndex == -1 || !orderedUids.Remove(tag.Uid))
                {
                    PriroraAssert.Assert(false, "Global tag database corrupt (UIds)");
                }

                // The index is applied after the tag has been removed, so it counts positions
                // among the remaining tags. List.Insert throws ArgumentOutOfRangeException for a
                // negative index or one above the remaining count.
                orderedUids.Insert(index, tag.Uid);

            }

            // Re-evaluate method ownership
            UpdateTagOrdering();

            DataChanged = true;

            return true;
        }

        /// <summary>
        /// Gets a reference to an existing tag by name.
        /// </summary>
        /// <param name="name"> The name of the tag to find. May not be <c>null</c> or empty.</param>
        /// <returns> A reference to the tag if found, otherwise <c>null</c>. </returns>
        public GlobalTag GetTagFromName(string name)
        {
            PriroraAssert.Assert(!string.IsNullOrEmpty(name));

            using (tagLock.Read())
            {
                return tagsByUid.Values.FirstOrDefault(d => d.Name.Equals(name));
            }
        }

        /// <summary>
        /// Gets a reference to an existing tag by UID.
        /// </summary>
        /// <param name="uid"> The UID of the tag to find. May not be a negative number.</param>
        /// <returns> A reference to the tag if found, otherwise <c>null</c>. </returns>
        public GlobalTag GetByUid(int uid)
        {
            using (tagLock.Read())
            {
                return tagsByUid.TryGetValueOrDefault(uid, null);
            }
        }

        /// <summary>
        /// Attempts to get a tag at the specified index.
        /// </summary>
        /// <param name="index"> The tag index to find. May not be a negative number.</param>
        /// <returns> A reference to the tag at the specified index, or <c>null</c> if no
        /// valid tag is at that index. </returns>
        public GlobalTag GetTagFromIndex(int index)
        {
            using (tagLock.Read())
            {
                // An out-of-range index returns null instead of throwing.
                if (index >= 0 && index < orderedUids.Count)
                {
                    int uid = orderedUids[index];
                    return tagsByUid.TryGetValueOrDefault(uid, null);
                }

                return null;
            }
        }

        /// <summary>
        /// Attempts to set or clear a tag as 'top-level'
        /// </summary>
        /// <param name="tag"> The tag to be updated. May not be <c>null</c> and must exist in the tag registry.</param>
        /// <param name="topLevel"> <c>true</c> to make the tag top-level, <c>false</c> to make the tag a child node. </param>
        /// <returns> <c>true</c> if the tag was updated, <c>false</c> if the tag does not exist in the registry or
        /// already has that setting. </returns>
        public bool SetTagTopLevel(GlobalTag tag, bool topLevel)
        {
            // The upgradeable read lock lets the checks run while other readers continue, and it
            // can be raised to a write lock below without being released. Only one thread holds it
            // at a time, so concurrent top-level changes and reorderings run one after another.
            tagLock.EnterUpgradeableReadLock();
            try
            {
                GlobalTag existing;
                if (!tagsByUid.TryGetValue(tag.Uid, out existing) || !tag.Equals(existing))
                {
                    return false;
                }

                if (tag.IsTopLevel == topLevel)
                {
                    return false;
                }

                using (tagLock.Write())
                {
                    // This changes the tag object itself, so anyone holding this instance sees the
                    // new value at once. The ordering is only brought into line by the call below.
                    tag.IsTopLevel = topLevel;
                }
            }
            finally
            {
                tagLock.ExitUpgradeableReadLock();
            }

            // Re-evaluate method ownership
            UpdateTagOrdering();

            DataChanged = true;

            return true;
        }

        /// <summary>
        /// Gets a new unique UID value for a new tag.
        /// </summary>
        /// <returns> A new unique UID value for a new tag. </returns>
        int GenerateUid()
        {
            // The keys are copied so the generator gets a set it can check against. Callers must
            // hold the write lock so the set stays current.
            return uidGenerator.GenerateNext(new HashSet<int>(tagsByUid.Keys));
        }

        /// <summary>
        /// Updates the ordering of tag IDs so that top-level tags come before child tags. If changed,
        /// this also raises the data changed flag.
        /// </summary>
        void UpdateTagOrdering()
        {
            UpdateTagDisplayDescriptors(false, false);
        }

        /// <summary>
        /// Updates the ordering of tag IDs so that top-level tags come before child tags. If changed,
        /// this also raises the data changed flag.
        /// </summary>
        /// <param name="orderTopLevel"> Indicates if top-level tags are to be ordered by name </param>
        /// <param name="orderChildren"> Indicates if child tags are to be ordered by name </param>
        /// <returns> <c>true</c> if the ordering changed, otherwise <c>false</c>. </returns>
        public bool UpdateTagDisplayDescriptors(bool orderTopLevel, bool orderChildren)
        {
            bool changed = false;

            tagLock.EnterUpgradeableReadLock();

            try
            {
                List<int> newOrder = new List<int>();
                // GroupBy keeps both the groups and their elements in first-appearance order.
                // Without name sorting, each group keeps its current relative order. For example,
                // [A child, B top, C child] becomes [B, A, C].
                var groups = (from tag in orderedUids.Select(UidToTag) group tag by tag.IsTopLevel into g select g).ToArray();

                // First find top-level tags.
                var topLevelTags = groups.FirstOrDefault(g => g.Key);
                if (topLevelTags != null)
                {
                    // Optionally order them
                    if (orderTopLevel)
                    {
                        // OrderBy is stable and uses the culture-sensitive default string
                        // comparer, so tags with equal names keep their current order.
                        newOrder.AddRange(topLevelTags.OrderBy(o => o.Name).Select(o => o.Uid));
                    }
                    else
                    {
                        newOrder.AddRange(topLevelTags.Select(o => o.Uid));
                    }
                }

                // Second find child tags.
                var childTags = groups.FirstOrDefault(g => !g.Key);
                if (childTags != null)
                {
                    // Optionally order them
                    if (orderChildren)
                    {
                        newOrder.AddRange(childTags.OrderBy(o => o.Name).Select(o => o.Uid));
                    }
                    else
                    {
                        newOrder.AddRange(childTags.Select(o => o.Uid));
                    }
                }

                using (tagLock.Write())
                {
                    // The list is only replaced when the order really differs, so "changed"
                    // reports an actual reordering.
                    if (!orderedUids.SequenceEqual(newOrder))
                    {
                        orderedUids = newOrder;
                        changed = true;
                    }
                }
            }
            finally
            {
                tagLock.ExitUpgradeableReadLock();
            }

            // The flag is OR-ed so that this call never clears a change already recorded by the
            // caller or an earlier edit.
            DataChanged |= changed;

            return changed;
        }

        /// <summary>
        /// Convert an ID to a tag
        /// </summary>
        /// <param name="uid"> The ID to convert. Must exist in the list of known IDs</param>
        /// <returns> The relevant tag </returns>
        GlobalTag TagFromUid(int uid)
        {
            return tagsByUid[uid];
        }

        /// <summary>
        /// Convert an ID to a tag
        /// </summary>
        /// <param name="uid"> The ID to convert. Must exist in the list of known IDs</param>
        /// <returns> The relevant tag </returns>
        GlobalTag UidToTag(int uid)
        {
            return tagsByUid[uid];
        }

        #region IHasMutableData implementation

        /// <summary>
        /// Gets a value indicating whether is data changed.
        /// </summary>
        public bool DataChanged
        {
            get { return dataChanged; }
            private set { dataChanged = value; }
        }

        /// <summary>
        /// Reset the data changed flag
        /// </summary>
        public void ResetDataChanged()
        {
            DataChanged = false;
        }

        #endregion IHasMutableData implementation

        #region IClearableData implementation

        /// <summary>
        /// Clears all collections of GlobalTags so that they are empty.
        /// </summary>
        public void ClearSnapshotableData()
        {
            using (tagLock.Write())
            {
                // Clearing does not raise DataChanged.
                tagsByUid.Clear();
                orderedUids.Clear();
            }
        }

        #endregion IClearableData implementation

        #region ISnapshotable implementation

        /// <summary>
        /// Get an array snapshot of the current state of the data
        /// </summary>
        public GlobalTag[] CurrentSnapshot
        {
            get { return OrderedTags; }
        }

        #endregion ISnapshotable implementation
    }

    /// <summary>
    /// Class that is used to lookup global tags by their UIDs.
    /// </summary>
    internal class TagIndex : DisposableObject, ILooksUpGlobalTags
    {
        /// <summary>
        /// Dictionary that stores all global tags by their UIDs.
        /// </summary>
        private readonly Dictionary<int, GlobalTag> tagsByUid;

        /// <summary>
        /// Initialises a new instance of the TagIndex class.
        /// </summary>
        /// <param name="tags"> The collection of tags to use to initialise the tag index. May not be <c>null</c> but may be empty.</param>
        public TagIndex(IEnumerable<GlobalTag> tags)
        {
            // ToDictionary throws ArgumentException if two tags share a UID.
            tagsByUid = tags.ToDictionary(tag => tag.Uid, tag => tag);
        }

        #region ILooksUpGlobalTags implementation

        /// <summary>
        /// See <see cref="ILooksUpGlobalTags.GetByUid"/>
        /// </summary>
        GlobalTag ILooksUpGlobalTags.GetByUid(int uid)
        {
            return tagsByUid.TryGetValueOrDefault(uid, null);
        }

        #endregion ILooksUpGlobalTags implementation

        #region DisposableObject overrides

        /// <summary>
        /// Dispose of the resources held by this <see cref="TagIndex"/>.
        /// </summary>
        /// <param name="canDisposeManagedResources"> Indicates whether the managed resources are to be disposed.</param>
        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                if (canDisposeManagedResources)
                {
                    tagsByUid.Clear();
                }
            }
            finally
            {
                base.Dispose(canDisposeManagedResources);
            }
        }

        #endregion DisposableObject overrides
    }

    /// <summary>
    /// Saves and restores tag snapshots to and from file.
    /// </summary>
    internal static class SnapshotFile
    {
        /// <summary>
        /// SeverityTraceSource instance for this class
        /// </summary>
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("SolraLor.AddinMethodTree", SourceLevels.Information);

        /// <summary>
        /// Creates the serialiser used for snapshots.
        /// </summary>
        /// <returns> A serialiser for <see cref="Snapshot"/> instances </returns>
        private static XmlObjectSerializer CreateSerializer()
        {
            return new DataContractSerializer(typeof(Snapshot));
        }

        /// <summary>
        /// Writes a snapshot to file.
        /// </summary>
        /// <param name="snapshot"> The snapshot to write.</param>
        /// <param name="path"> The file to write to.</param>
        /// <param name="overwrite"> <c>true</c> to overwrite an existing file, <c>false</c> to fail if the file exists.</param>
        /// <returns> <c>true</c> once the snapshot is saved </returns>
        public static bool Save(Snapshot snapshot, string path, bool overwrite = false)
        {
            XmlObjectSerializer serializer = CreateSerializer();

            // FileMode.CreateNew makes File.Open throw IOException when the file already exists.
            // FileMode.Create truncates it instead.
            FileMode mode = overwrite ? FileMode.Create : FileMode.CreateNew;
            // FileShare.None keeps other readers and writers out while the snapshot is written.
            using (FileStream stream = File.Open(path, mode, FileAccess.Write, FileShare.None))
            {
                serializer.WriteObject(stream, snapshot);
            }

            return true;
        }

        /// <summary>
        /// Loads a snapshot from file
        /// </summary>
        /// <returns> The snapshot read from file, or null </returns>
        public static Snapshot Load(string path)
        {
            // A missing file is reported as null rather than as an exception.
            if (!File.Exists(path))
            {
                return null;
            }

            Snapshot snapshot;
            XmlObjectSerializer serializer = CreateSerializer();
            using (FileStream stream = File.Open(path, FileMode.Open, FileAccess.Read))
            {
                try
                {
                    snapshot = (Snapshot)serializer.ReadObject(stream);
                }
                catch (SerializationException ex)
                {
                    trace.TraceEvent(TraceEventType.Error, 0, "Failed to deserialise SolraLor snapshot from file: {0}.", ex.Message);
                    // The bare throw keeps the original stack trace after the error is logged.
                    throw;
                }
            }

            // ReadObject can return null when the file's root element is marked nil. The caller
            // gets null in that case, as with a missing file.
            if (snapshot == null)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "No SolraLor snapshot defined in file {0}.", path);
            }

            return snapshot;
        }
    }
}
