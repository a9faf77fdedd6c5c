#define BOOLCCG_MEMENTO
#if BOOLCCG_MEMENTO
#define BOOLCCG
#endif //BOOLCCG_MEMENTO

#region Using Directives

using System;
using System.Diagnostics;

using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

#endregion

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// GenericStorage class for memento files.
    /// </summary>
    public class MementoFileStorageGenericStorage : StorageGenericStorage
    {
        #region Constructor

        /// <summary>
        /// Creates an instance of MementoFileStorageGenericStorage.
        /// </summary>
        /// <param name="genericFunction">The function that this instance is a
        /// storage for.</param>
        /// <param name="storageCategoryName">A textual description of the category name
        /// used to narrow down which type of memento file items apply to this storage.
        /// </param>
        public MementoFileStorageGenericStorage(
            GenericFunction genericFunction,
            string storageCategoryName)
            : base(genericFunction)
        {
            PriroraAssert.Assert(s_storageProvider != null, "Cannot create a MementoFileStorageGenericStorage " +
                "with no set IMementoFileStorageProvider");
            m_fileMemento = s_storageProvider.GetMementoFileStorage(storageCategoryName);
            PriroraAssert.Assert(m_fileMemento != null, "There was no MementoFileStorage for " +
                "this function with the name '" + storageCategoryName + "'");
            m_fileMemento.RegisterMementoFileStorageGenericStorage(this);
        }

        #endregion

        #region Private Members

        static private readonly SeverityTraceSource s_trace = new SeverityTraceSource(
            "MementoFileStorageGenericStorage", SourceLevels.Warning);
        private static IMementoFileStorageProvider s_storageProvider;
        private readonly MementoFileStorage m_fileMemento;

        #endregion

        #region Public Methods

        /// <summary>
        /// Respond to storage of an event.
        /// </summary>
        /// <remarks> Tell the memento file storage about the fact that
        /// data were stored.</remarks>
        public override void StoreEvent(ValueEventArgs ungroupedVal, FunctionNewValueOrigin valueOrigin)
        {
            m_fileMemento.SetUnsavedDataFlag(this.GenericFunction);
        }

        /// <summary>
        /// Latch a new value loaded from a memento.
        /// </summary>
        /// <remarks>This method is called by MementoFileStorage.ApplyLoadDataFromMemento().
        /// </remarks>
        public void ApplyLoadedMementoValue(ValueEventArgs loadedValue)
        {
            try
            {
                if (!this.GenericFunction.CurrentUngroupedValue.Equals(loadedValue))
                {
                    Loading = true;
                    // detach takes care of all the necessary events and behaviour, including calling LatchValue
                    this.GenericFunction.SetValue(loadedValue, false, FunctionNewValueOrigin.Unknown);
                }
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0,
                    string.Format("ApplyLoadedMementoValue threw on {0}: {1}",
                    this.GenericFunction.GenericAssignerFunction.Id,
                    ex));
            }
            finally
            {
                // set loading state to false
                if (Loading)
                {
                    Loading = false;
                }
            }
        }

        /// <summary>
        /// Sets the storage provider.
        /// </summary>
        /// <remarks> This should only happen once at the initialization!</remarks>
        /// <param name="storageProvider">Storage provider.</param>
        public static void SetMementoFileStorageProvider(IMementoFileStorageProvider storageProvider)
        {
            PriroraAssert.Assert(s_storageProvider == null, "IMementoFileStorageProvider can only be set once.");
            s_storageProvider = storageProvider;
        }

        #endregion
    }
}
