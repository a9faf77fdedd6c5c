using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// Manage who owns all the GenericStorageProjectItem objects
    /// </summary>
    public class GenericStorageProjectItemDictionary
    {
        /// <summary>
        /// List of IProjectItem objects.
        /// </summary>
        private readonly Dictionary<GenericStorageProjectItemType, GenericStorageProjectItem> m_genericStorageProjectItemDictionary =
            new Dictionary<GenericStorageProjectItemType, GenericStorageProjectItem>();

        /// <summary>
        /// Communication with agility.
        /// </summary>
        private readonly IProjectClient m_agilityClient;

        /// <summary>
        /// Singleton instance
        /// </summary>
        private static GenericStorageProjectItemDictionary s_instance;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="projectClient">Proclient interface.</param>
        /// <param name="initialItemTypes">Item type to register at startup - makes tidying up shutdown more reliable
        /// when particular item types are not used what so ever.</param>
        public GenericStorageProjectItemDictionary(IProjectClient projectClient, IEnumerable<GenericStorageProjectItemType> initialItemTypes = null)
        {
            m_agilityClient = projectClient;
            // The most recently built instance replaces the previous one in the static accessor.
            s_instance = this;

            if (initialItemTypes != null)
            {
                foreach (var type in initialItemTypes)
                {
                    RegisterNewItemTypeWithClient(type);
                }
            }
        }

        private static SeverityTraceSource trace = new SeverityTraceSource(
            nameof(GenericStorageProjectItemDictionary),
            SourceLevels.Error);

        /// <summary>
        /// Singleton access
        /// </summary>
        public static GenericStorageProjectItemDictionary TheItemDictionary => s_instance;

        /// <summary>
        /// Find the named IProjectItem in the dictionary, or create one of that name if this IProjectItem has not
        /// previously been created.
        /// </summary>
        internal GenericStorageProjectItem FindItemByType(GenericStorageProjectItemType type)
        {
            // The LegacyBeforeLoad item is never stored in the dictionary, so each lookup of it
            // registers another item with the client.
            if (!m_genericStorageProjectItemDictionary.TryGetValue(type, out var currentItemList))
            {
                currentItemList = RegisterNewItemTypeWithClient(type);
            }

            return currentItemList;
        }

        private GenericStorageProjectItem RegisterNewItemTypeWithClient(GenericStorageProjectItemType type)
        {
            trace.TraceEvent(TraceEventType.Information, 0, "RegisterNewItemTypeWithClient called with type {0}", type);

            // Built before the duplicate check, so a second registration throws without adding
            // anything to the client.
            GenericStorageProjectItem proc = new GenericStorageProjectItem(type);

            if (m_genericStorageProjectItemDictionary.ContainsKey(type))
            {
                throw new InvalidOperationException("Cannot register this item twice:-- " + type);
            }

            // LegacyBeforeLoad is left out of the dictionary so it is never returned for storage
            // registration; it exists only to reset the static legacy list when a project loads.
            if (type != GenericStorageProjectItemType.LegacyBeforeLoad)
            {
                m_genericStorageProjectItemDictionary.Add(type, proc);
            }

            bool isLegacy = type == GenericStorageProjectItemType.LegacyBeforeLoad || type == GenericStorageProjectItemType.LegacyLoadOnly;

            m_agilityClient.AddProjectItem(proc, MementoSerializationScheme.DataContractLz4, isLegacy);
            // The memento type is declared as known so the Lz4 data-contract serializer can
            // round-trip GenericStorageMemento.
            m_agilityClient.AddDataContractLz4Serialization(proc, new List<Type> { typeof(GenericStorageMemento) });

            return proc;
        }
    }
}
