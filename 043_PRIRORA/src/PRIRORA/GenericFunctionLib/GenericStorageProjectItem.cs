using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// Implementation of IProjectItem for GenericStorageProjectItems.
    /// </summary>
    public class GenericStorageProjectItem: IProjectItem
    {
        /// <summary>
        /// Current major data version of this IProjectItem.
        /// </summary>
        public const int CurrentIProjectItemMajorVersion = 3;

        /// <summary>
        /// Current minor data version of this IProjectItem.
        /// </summary>
        public const int CurrentIProjectItemMinorVersion = 1;

        /// <summary>
        /// Traceswitch for GenericStorageProjectItem class.
        /// </summary>
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("GenericStorageProjectItem", SourceLevels.Warning);

        /// <summary>
        /// Type of this IProjectItem.
        /// </summary>
        private readonly GenericStorageProjectItemType m_type;

        /// <summary>
        /// Flag indicating that this object contains unsaved changes.
        /// </summary>
        private bool m_unsavedChanges = true;

        /// <summary>
        /// Flag to indicate that no memento has been saved since the last load.
        /// </summary>
        private bool m_cleanMemento = true;

        /// <summary>
        /// Flag indicating that a load-from-memento held back legacy data to be loaded later.
        /// </summary>
        private bool m_legacyDataLoadFailed;

        /// <summary>
        /// List of all the registered full-bandwidth ShowfileStorageGenericStorage objects.
        /// </summary>
        private readonly List<ShowfileStorageGenericStorage> m_fullShowfileStorageGenericStorageList = new List<ShowfileStorageGenericStorage>();

        /// <summary>
        /// List of all the registered ClearOnly ShowfileStorageGenericStorage objects.
        /// </summary>
        private readonly List<ShowfileStorageGenericStorage> m_clearOnlyShowfileStorageGenericStorageList = new List<ShowfileStorageGenericStorage>();

        /// <summary>
        /// List of all the ShowfileStorageGenericStorage objects registered with this item.
        /// </summary>
        private readonly List<ShowfileStorageGenericStorage> m_legacyLoadOnlyShowfileStorageGenericStorageList = new List<ShowfileStorageGenericStorage>();

        /// <summary>
        /// All of the ShowfileStorageGenericStorage objects registered with any item,
        /// including the legacy load-only ones.
        /// </summary>
        private static readonly List<ShowfileStorageGenericStorage> m_allShowfileStorageGenericStorageList = new List<ShowfileStorageGenericStorage>();

        /// <summary>
        /// Dictionary of all of the registered ShowfileStorageGenericStorage objects, by function signature.
        /// </summary>
        private static Dictionary<string, ShowfileStorageGenericStorage> m_allShowfileStorageGenericStorageDictionary;

        /// <summary>
        /// Dictionary of all of the legacy memento data that cannot be applied immediately
        /// due to not knowing whether it has been patched to a new item or loaded to an
        /// existing one.
        /// </summary>
        private static readonly Dictionary<string, ShowfileStorageGenericStorage> m_legacyShowfileStorageGenericStorageDictionary = new Dictionary<string, ShowfileStorageGenericStorage>();

        /// <summary>
        /// Legacy showfile storage values that we have not located items for.
        /// </summary>
        private static readonly List<FuncStore> m_legacyFuncStoreList = new List<FuncStore>();

        /// <summary>
        /// <see cref="IProjectItem.Name"/>
        /// </summary>
        string IProjectItem.Name()
        {
            return m_type.ToString();
        }

        /// <summary>
        /// <see cref="IProjectItem.FileName"/>
        /// </summary>
        string IProjectItem.FileName()
        {
            return m_type.ToString();
        }

        /// <summary>
        /// <see cref="IProjectItem.DataMajorVersion"/>
        /// </summary>
        int IProjectItem.DataMajorVersion()
        {
            return 3;
        }

        /// <summary>
        /// <see cref="IProjectItem.DataMinorVersion"/>
        /// </summary>
        int IProjectItem.DataMinorVersion()
        {
            return 1;
        }

        /// <summary>
        /// <see cref="IProjectItem.Load"/>
        /// </summary>
        void IProjectItem.Load(ProjectItemMemento itemMemento)
        {
            // This item type exists only to be loaded first, so the legacy values held back from a
            // previous load are not applied again.
            if (m_type == GenericStorageProjectItemType.LegacyBeforeLoad)
            {
                // We ignore this. Its only purpose is to ensure our local statics get reset,
                // as the assembly doesn't do it itself.
                m_legacyFuncStoreList.Clear();
                return;
            }

            if (m_type == GenericStorageProjectItemType.LegacyLoadOnly)
            {
                // Legacy values are applied only when this item is loaded, after the items that
                // collected them into the list.
                foreach (var funcStore in m_legacyFuncStoreList)
                {
                    ShowfileStorageGenericStorage storage;
                    if (m_legacyShowfileStorageGenericStorageDictionary.TryGetValue(funcStore.NameKey, out storage))
                    {
                        storage.ApplyLoadedShowfileValue(funcStore.FuncVal, clearing: false);
                    }
                    else
                    {
                        trace.TraceEvent(TraceEventType.Error, 0, "Data found in legacy values list has no function {0}", funcStore.NameKey);
                    }
                }
                return;
            }

            // No memento leaves the unsaved flag unchanged, because the try and finally below are
            // never reached.
            if (itemMemento == null)
            {
                trace.TraceEvent(TraceEventType.Warning, 0, "No project data for project item \"{0}\".", ((IProjectItem)this).Name());
                return;
            }

            try
            {
                // Reset on every load, so the held-back state reflects only this memento.
                m_legacyDataLoadFailed = false;
                m_cleanMemento = true;

                if (itemMemento.Memento == null)
                {
                    throw new ArgumentNullException("itemMemento", "Memento is null.");
                }

                // Built once from the static list, so storages registered after the first load are
                // never found by a later load.
                if (m_allShowfileStorageGenericStorageDictionary == null)
                {
                    DictionariseItemList();
                }

                var genericStorageMemento = itemMemento.Memento as GenericStorageMemento;
                if (genericStorageMemento == null)
                {
                    throw new InvalidCastException(
                        string.Format("Memento is of type {0}, but expected {1}.", itemMemento.Memento.GetType(), typeof(GenericStorageMemento)));
                }

                var isLoadFailure = false;
                foreach (var funcStore in genericStorageMemento.FuncList)
                {
                    if (!LoadFromMementoData(funcStore))
                    {
                        isLoadFailure = true;
                    }
                }

                if (isLoadFailure)
                {
                    trace.TraceEvent(TraceEventType.Warning, 0, "Some functions for project item \"{0}\" were not found.", ((IProjectItem)this).Name());
                }
            }
            finally
            {
                // Runs even when the load throws, so a failed load is not reported as unsaved
                // changes.
                m_unsavedChanges = false;
            }
        }

        /// <summary>
        /// <see cref="IProjectItem.WaitForLoadCompletion"/>
        /// </summary>
        void IProjectItem.WaitForLoadCompletion()
        {
        }

        /// <summary>
        /// Convert the m_allShowfileStorageGenericStorageList list to a dictionary of name to showfile storage to access it faster
        /// </summary>
        private void DictionariseItemList()
        {
            m_allShowfileStorageGenericStorageDictionary = new Dictionary<string, ShowfileStorageGenericStorage>();
            // Dictionary.Add throws when two registered storages share a signature, including a
            // legacy one that was also registered normally.
            m_allShowfileStorageGenericStorageList.ForEach(storage => m_allShowfileStorageGenericStorageDictionary.Add(storage.GenericFunction.GenericAssignerFunction.Id.SignatureString(), storage));
        }

        /// <summary>
        /// Load a value from the passed memento data
        /// </summary>
        /// <returns>True if the load succeeded; false if the object could not be found.</returns>
        private bool LoadFromMementoData(FuncStore funcStore)
        {
            if (m_allShowfileStorageGenericStorageDictionary.TryGetValue(funcStore.NameKey, out var storageToLoadInto))
            {
                if (trace.Switch.ShouldTrace(TraceEventType.Verbose))
                {
                    // The search is made only at Verbose level, because it walks the whole list
                    // for every loaded value.
                    if (!m_legacyLoadOnlyShowfileStorageGenericStorageList.Exists(ss => ss == storageToLoadInto))
                    {
                        trace.TraceEvent(TraceEventType.Verbose, 0, "LoadFromMementoData: {0} has moved to new item from {1}", funcStore.NameKey, m_type);
                    }
                }

                // legacy data is recorded here and applied later, when the legacy load-only item is loaded.
                if (m_legacyShowfileStorageGenericStorageDictionary.ContainsKey(funcStore.NameKey))
                {
                    // Values held here are applied only when the LegacyLoadOnly item loads; until
                    // then the storage keeps its previous value.
                    m_legacyFuncStoreList.Add(funcStore);
                    // Marks the item as holding legacy data so UnsavedData reports true until a
                    // memento is saved, which causes the data to be rewritten in the current
                    // layout.
                    m_legacyDataLoadFailed = true;
                    return true;
                }

                storageToLoadInto.ApplyLoadedShowfileValue(funcStore.FuncVal, clearing: false);
                return true;
            }

            trace.TraceEvent(TraceEventType.Information, 0, "LoadFromMementoData: ({0}) : function {1} does not exist in dictionary.", m_type, funcStore.NameKey);
            return false;
        }

        /// <summary>
        /// <see cref="IProjectItem.Save"/>
        /// </summary>
        void IProjectItem.Save(out ProjectItemMemento itemMemento)
        {
            if (m_type == GenericStorageProjectItemType.LegacyBeforeLoad || m_type == GenericStorageProjectItemType.LegacyLoadOnly)
            {
                itemMemento = null;
                return;
            }

            // Only fully registered storages are saved; clear-only and legacy load-only storages
            // are never written.
            var genericStorageMemento = new GenericStorageMemento(m_fullShowfileStorageGenericStorageList);

            var projectItem = (IProjectItem) this;
            itemMemento = new ProjectItemMemento(genericStorageMemento, projectItem.Name(), projectItem.FileName(),
                projectItem.DataMajorVersion(), projectItem.DataMinorVersion(),
                projectItem.UnsavedData());
            // After a save the held-back legacy data no longer makes the item report unsaved data.
            m_cleanMemento = false;
        }

        /// <summary>
        /// <see cref="IProjectItem.ClearUnsavedDataFlag"/>
        /// </summary>
        void IProjectItem.ClearUnsavedDataFlag()
        {
            m_unsavedChanges = false;
        }

        /// <summary>
        /// <see cref="IProjectItem.UnsavedData"/>
        /// </summary>
        bool IProjectItem.UnsavedData()
        {
            if (m_type == GenericStorageProjectItemType.LegacyBeforeLoad || m_type == GenericStorageProjectItemType.LegacyLoadOnly)
            {
                return false;
            }

            // This holds even after ClearUnsavedDataFlag, because that clears only
            // m_unsavedChanges.
            if(m_legacyDataLoadFailed && m_cleanMemento)
            {
                // Legacy data was held back during the load and no memento has been saved since
                return true;
            }

            return m_unsavedChanges;
        }

        /// <summary>
        /// <see cref="IProjectItem.Clear"/>
        /// </summary>
        void IProjectItem.Clear()
        {
            if (m_type == GenericStorageProjectItemType.LegacyBeforeLoad || m_type == GenericStorageProjectItemType.LegacyLoadOnly)
            {
                return;
            }

            // clear all full bandwidth and clear only storage
            foreach (var ss in m_clearOnlyShowfileStorageGenericStorageList)
            {
                ss.ApplyLoadedShowfileValue(ss.GenericFunction.InitValue, clearing: true);
            }
            m_unsavedChanges = true;
        }

        /// <summary>
        /// <see cref="IProjectItem.SafeShutdown"/>
        /// </summary>
        void IProjectItem.SafeShutdown()
        {
            // not required.
        }

        /// <summary>
        /// <see cref="IProjectItem.WaitForSafeShutdownCompletion"/>
        /// </summary>
        void IProjectItem.WaitForSafeShutdownCompletion()
        {
            // not required.
        }

        /// <summary>
        /// <see cref="IProjectItem.CheckValidDataVersion"/>
        /// </summary>
        bool IProjectItem.CheckValidDataVersion(int dataVersion)
        {
            // Legacy items accept any version, and other items accept any version up to the
            // current major version, 3; the minor version is not checked.
            return (m_type == GenericStorageProjectItemType.LegacyBeforeLoad || m_type == GenericStorageProjectItemType.LegacyLoadOnly) ? true : dataVersion <= ((IProjectItem)this).DataMajorVersion();
        }

        /// <summary>
        /// Constructor. All clients should do this on startup to enable loading/saving to occur.
        /// </summary>
        /// <param name="type">Showfile type.</param>
        public GenericStorageProjectItem(GenericStorageProjectItemType type)
        {
            m_type = type;
        }

        /// <summary>
        /// Add a GenericStorageGeneric object (that will get loaded and saved with this object)
        /// to our list.
        /// Client programs must call this method for classes inheriting from
        /// ShowfileStorageGenericStorage if they intend those class's values to be
        /// maintained in the project file.
        ///
        /// The items come from this list when a ShowfileStorageGenericStorage is constructed.
        /// </summary>
        /// <param name="showfileStorage">An instance of a class inheriting from ShowfileStorageGenericStorage</param>
        public void RegisterShowfileStorageGenericStorage(ShowfileStorageGenericStorage showfileStorage)
        {
            // A full registration also adds the storage to the clear-only and legacy-load-only
            // lists and to the static all-storage list.
            m_fullShowfileStorageGenericStorageList.Add(showfileStorage);
            m_clearOnlyShowfileStorageGenericStorageList.Add(showfileStorage);
            m_legacyLoadOnlyShowfileStorageGenericStorageList.Add(showfileStorage);
            m_allShowfileStorageGenericStorageList.Add(showfileStorage);
        }

        /// <summary>
        /// Add a GenericStorageGeneric object that is to be treated as ClearOnly.
        /// Usually this is used for things like album covers that don't need to properly patch
        /// but should be cleared when the file is cleared.
        /// </summary>
        /// <param name="clearOnlyShowfileStorage">The storage to add.</param>
        public void RegisterClearOnlyShowfileStorageGenericStorage(ShowfileStorageGenericStorage clearOnlyShowfileStorage)
        {
            m_clearOnlyShowfileStorageGenericStorageList.Add(clearOnlyShowfileStorage);
        }

        /// <summary>
        /// Add a GenericStorageGeneric object that is to be treated as LoadOnly.
        /// Usually this is used for legacy data that needs to be loaded from old versions.
        /// </summary>
        /// <param name="loadOnlyShowfileStorage">The storage to add.</param>
        public void RegisterLegacyLoadOnlyShowfileStorageGenericStorage(ShowfileStorageGenericStorage loadOnlyShowfileStorage)
        {
            // Dictionary.Add throws when a second legacy storage uses the same signature.
            m_legacyShowfileStorageGenericStorageDictionary.Add(loadOnlyShowfileStorage.GenericFunction.GenericAssignerFunction.Id.SignatureString(), loadOnlyShowfileStorage);
            m_allShowfileStorageGenericStorageList.Add(loadOnlyShowfileStorage);
        }

        /// <summary>
        /// Called by the GenericFunction object when a value is set to it, to indicate
        /// the item set has unsaved data.
        /// </summary>
        /// <param name="func">GenericFunction that has been changed</param>
        /// <param name="ungroupedVal">New Ungrouped ValueEventArgs that the function has</param>
        /// <remarks>Called via the InvokeValueChangedHandlers function</remarks>
        public void SetUnsavedData(GenericFunction func, ValueEventArgs ungroupedVal)
        {
            if (trace.Switch.ShouldTrace(TraceEventType.Verbose))
            {
                trace.TraceEvent(TraceEventType.Verbose, 0, "SetUnsavedData called : func={0} val={1}", func, ungroupedVal);
            }

            m_unsavedChanges = true;
        }
    }
}
