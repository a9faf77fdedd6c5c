using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor
{
    [DataContract]
    [KnownType(typeof(Io))]
    [KnownType(typeof(Slot))]
    [KnownType(typeof(Component))]
    [KnownType(typeof(NetEntity<ConnectionID>))]
    [KnownType(typeof(ConnectionID))]
    [KnownType(typeof(NetEntity<Address>))]
    [KnownType(typeof(Address))]
    [KnownType(typeof(Domain))]
    [KnownType(typeof(SubHost))]
    [KnownType(typeof(Host))]
    [KnownType(typeof(GlobalTagReference))]
    [KnownType(typeof(Connection))]
    [KnownType(typeof(Tag))]
    public abstract class NetEntity : IDisposable
    {
        private List<ITag> m_tags;
        private object m_lock = new object();

        [DataMember(Name = "NetworkStatus")]
        private NetworkStatus m_netStatus;

        [DataMember(Name = "Layers")]
        private Layers m_layers = DefaultLayers;
        public const Layers DefaultLayers = Layers.Automatic | Layers.Operator;

        protected NetEntity()
        {
        }

        /// <summary>
        /// Copies the tag list into a new list, so tag changes on the copy do not affect the source
        /// entity; the tag objects themselves are shared.
        /// </summary>
        protected NetEntity(NetEntity other)
        {
            PriroraAssert.Assert(other != null);
            var t = other.Tags;
            m_tags = t == null ? null : t.ToList();
            m_netStatus = other.NetStatus;
            m_layers = other.Layers;
        }

        /// <summary>
        /// The serializer does not run constructors or field initializers, so the lock would be
        /// null without this; layers are reset to the default before the stored value, if present,
        /// is read in.
        /// </summary>
        [OnDeserializing]
        void InitFields(StreamingContext c)
        {
            m_lock = new object();
            m_layers = DefaultLayers;
        }

        /// <summary>
        /// Gets or sets the entity net status.
        /// </summary>
        /// <value>
        /// The entity net status.
        /// </value>
        public NetworkStatus NetStatus
        {
            get
            {
                return m_netStatus;
            }
            set
            {
                // The change handler runs outside the lock, so event subscribers can read or set
                // properties of this entity without deadlocking on it.
                lock (m_lock)
                {
                    // Setting the same value again raises no change event.
                    if (m_netStatus == value)
                    {
                        return;
                    }

                    m_netStatus = value;
                }

                HandleNetStatusChanged();
            }
        }

        public Layers Layers
        {
            get
            {
                return m_layers;
            }
            set
            {
                lock (m_lock)
                {
                    if (m_layers == value)
                    {
                        return;
                    }

                    m_layers = value;
                }

                HandleLayersChanged();
            }
        }

        /// <summary>
        /// Gets or sets whether the entity is connected, i.e. not on the disconnected layer.
        /// </summary>
        /// <value>
        /// True if the entity is connected; otherwise false.
        /// </value>
        public bool IsConnected
        {
            get
            {
                return !this.Layers.HasBitFlag(Layers.Disconnected);
            }
            set
            {
                // Only the Disconnected bit is changed; the other layer bits are kept, and the
                // Layers setter raises the event if the value changed.
                if (value)
                {
                    this.Layers &= ~Layers.Disconnected;
                }
                else
                {
                    this.Layers |= Layers.Disconnected;
                }
            }
        }

        /// <summary>
        /// Retrieves tags for the entity.
        /// </summary>
        public ITag[] Tags
        {
            get
            {
                lock (m_lock)
                {
                    // Returns a snapshot array, or null when there are no tags, never an empty
                    // array.
                    return (m_tags != null) ? m_tags.ToArray() : null;
                }
            }
        }

        /// <summary>
        /// Retrieves tags for the entity.
        /// </summary>
        [DataMember(Name = "MetadataTags")]
        private ITag[] TagsForSerialization
        {
            get
            {
                lock (m_lock)
                {
                    return (m_tags != null) ? m_tags.ToArray() : null;
                }
            }
            set
            {
                // Treat empty tags as no tags.
                m_tags = (value != null && value.Length > 0) ? value.ToList() : null;
            }
        }

        /// <summary>
        /// Determines whether entity has tag named <paramref name="tagName"/>.
        /// </summary>
        /// <param name="tagName">Name of the tag to check for.</param>
        public bool HasTag(string tagName)
        {
            PriroraAssert.Assert(tagName != null);
            lock (m_lock)
            {
                return m_tags != null && m_tags.Any(tag => tag.Name == tagName);
            }
        }

        public bool HasTags(IEnumerable<string> tagNames)
        {
            PriroraAssert.Assert(tagNames != null && tagNames.ForAll(t => t != null));
            lock (m_lock)
            {
                // Return true if all provided tags names were found.
                return m_tags != null && tagNames.All(tagName => m_tags.Any(tag => tag.Name == tagName));
            }
        }

        /// <summary>
        /// Returns value of specified tag.
        /// </summary>
        /// <param name="tagName">Name of tag.</param>
        public string GetTagValue(string tagName)
        {
            PriroraAssert.Assert(tagName != null);
            lock (m_lock)
            {
                if (m_tags == null)
                {
                    return null;
                }

                var tag = m_tags.FirstOrDefault(t => t.Name == tagName);
                return tag != null ? tag.Value : null;
            }
        }

        /// <summary>
        /// Replaces existing tags with new tag values.
        /// </summary>
        /// <param name="tagsToSet">Tags to set. <see cref="GlobalTagReference"/> objects and <see cref="GlobalTag"/> objects are both accepted.</param>
        /// <returns>
        /// True if the tags were successfully set; otherwise false.
        /// </returns>
        /// <exception cref="System.ArgumentException">Thrown if one or more of the tags has an empty or null description or a name that is not globally unique.</exception>
        public bool ReplaceTags(params ITag[] tagsToSet)
        {
            bool modified = false;

            // The remove and the add happen under one lock, so other threads never see the entity
            // partway through the replacement.
            lock (m_lock)
            {
                // Clear and updates tags
                if (m_tags != null)
                {
                    // Removal goes by name, which drops every current tag including global
                    // references.
                    modified |= RemoveTagsInternal(m_tags.Select(t => t.Name).ToArray());
                }

                // Sets the tags
                if (tagsToSet != null)
                {
                    modified |= SetOrAddTagsInternal(tagsToSet);
                }
            }

            // Only one change event is raised for the whole replacement, and only if something
            // actually changed.
            if (modified)
            {
                HandleTagsChanged();
            }

            return modified;
        }

        /// <summary>
        /// Sets the tags to the values provided.
        /// </summary>
        /// <param name="tagsToAdd">All of the tags to set. <see cref="GlobalTagReference"/> objects and <see cref="GlobalTag"/> objects are both accepted.</param>
        /// <returns>
        /// True if any tags were successfully set; otherwise false.
        /// </returns>
        /// <exception cref="System.ArgumentException">Thrown if one or more of the tags has an empty or null description or a name that is not globally unique.</exception>
        public bool SetOrAddTags(params ITag[] tagsToAdd)
        {
            var result = SetOrAddTagsInternal(tagsToAdd);
            if (result)
            {
                HandleTagsChanged();
            }
            return result;
        }


        /// <summary>
        /// Sets the global tags ensuring that there are no duplicates.
        /// </summary>
        /// <returns>True if any tags were successfully set; otherwise false.</returns>
        /// <param name="tagsToSet">The tags to set.</param>
        /// <exception cref="System.ArgumentException">Thrown if one or more of the tags has an empty or null description or a name that is not globally unique.</exception>
        private bool SetOrAddTagsInternal(params ITag[] tagsToSet)
        {
            PriroraAssert.Assert(tagsToSet != null && tagsToSet.ForAll(tag => tag != null));

            // An empty array leaves the tags untouched and reports no change.
            if (tagsToSet.Length == 0)
            {
                // Nothing to set
                return false;
            }

            var modified = false;

            lock (m_lock)
            {
                // The lock is reentrant, so this is also valid when called from ReplaceTags while
                // it already holds the lock.
                if (m_tags == null)
                {
                    m_tags = new List<ITag>(tagsToSet.Length);
                }

                PriroraAssert.Assert(m_tags.OfType<GlobalTagReference>().All(tag => tag.IsReferenceResolved));

                // Tag each element
                foreach (var tag in tagsToSet)
                {
                    var gTag = tag as GlobalTag;
                    if (gTag != null)
                    {
                        // Verify existing tag
                        if (m_tags.OfType<GlobalTagReference>().Any(t => t.ReferencedTag.Equals(gTag)))
                            continue;

                        // Global tags are stored wrapped in a reference rather than as the tag
                        // object itself.
                        m_tags.Add(new GlobalTagReference(gTag));
                    }

                    else
                    {
                        // Tags are matched by name, so a tag with a known name replaces the old
                        // one in its place and keeps the list order.
                        var existingEntry = m_tags.FirstOrDefault(tExisting => tExisting.Name == tag.Name);
                        if (existingEntry != null)
                        {
                            // if the tag already exists, no need to update
                            if (existingEntry.Equals(tag))
                                continue;

                            var index = m_tags.IndexOf(existingEntry);
                            m_tags[index] = tag;
                        }
                        else
                        {
                            m_tags.Add(tag);
                        }
                    }

                    modified = true;
                }
            }
            return modified;
        }

        /// <summary>
        /// Removes the specified tags from the list.
        /// </summary>
        /// <param name="namesOfTagsToRemove">name(s) of the tags to remove</param>
        /// <returns>True if the tag was successfully removed; otherwise false.</returns>
        public bool RemoveTags(params string[] namesOfTagsToRemove)
        {
            var modified = RemoveTagsInternal(namesOfTagsToRemove);
            if (modified)
            {
                HandleTagsChanged();
            }
            return modified;
        }

        /// <summary>
        /// Removes the specified tags from the list.
        /// </summary>
        /// <param name="namesOfTagsToRemove">name(s) of the tags to remove</param>
        /// <returns>True if the tag was successfully removed; otherwise false.</returns>
        private bool RemoveTagsInternal(params string[] namesOfTagsToRemove)
        {
            PriroraAssert.Assert(namesOfTagsToRemove != null && namesOfTagsToRemove.ForAll(t => t != null));
            bool modified;
            lock (m_lock)
            {
                if (m_tags == null)
                {
                    return false;
                }

                // Names with no matching tag are dropped, and each name removes only its first
                // match.
                var tagsToRemove = namesOfTagsToRemove.Select(s => m_tags.FirstOrDefault(t => t.Name == s)).WhereNotNull().ToArray();
              
                // current sits after the Remove call, so every tag is removed even after the first
                // success.
                modified = tagsToRemove.Aggregate(false, (current, tag) => m_tags.Remove(tag) || current);

                // Avoid wasting memory on an empty list.
                if (m_tags.Count == 0)
                {
                    m_tags = null;
                }
            }
            return modified;
        }

        /// <summary>
        /// Gets a string representation of the tags contained within this tag collection.
        /// </summary>
        /// <value>
        /// The string representation of the tags contained within this tag collection.
        /// </value>
        public string TagsString
        {
            get
            {
                lock (m_lock)
                {
                    // No tags gives an empty string rather than null, so callers can append the
                    // value directly.
                    var value = m_tags != null
                        ? m_tags.AsString(
                            includeBraces: false,
                            quoteValues: true,
                            separator: " ")
                        : string.Empty;

                    PriroraAssert.Assert(value != null);
                    return value;
                }
            }
        }

        /// <summary>
        /// Accepts a member named Tags when reading serialized data but always discards it, and
        /// never writes it because the value is null and defaults are not emitted.
        /// </summary>
        [DataMember(EmitDefaultValue = false, Name = "Tags")]
        private Tag[] LegacyTags
        {
            get { return null; }
            set { }
        }

        protected virtual void HandleNetStatusChanged()
        {
            OnSerializedDataChanged();
        }

        protected virtual void HandleTagsChanged()
        {
            OnSerializedDataChanged();
        }

        protected virtual void HandleLayersChanged()
        {
            OnSerializedDataChanged();
        }

        internal event EventHandler SerializedDataChanged;
        /// <summary>
        /// The handler is copied to a local first, so an unsubscribe on another thread between the
        /// check and the call cannot cause a null call.
        /// </summary>
        protected void OnSerializedDataChanged()
        {
            EventHandler handler = SerializedDataChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Dropping subscribers lets the entity be collected even while handler owners are
                // still alive.
                SerializedDataChanged = null;
            }
        }
    }
}
