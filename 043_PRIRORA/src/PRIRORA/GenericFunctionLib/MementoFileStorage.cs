#define BOOLCCG_MEMENTO
#if BOOLCCG_MEMENTO
#define BOOLCCG
#endif //BOOLCCG_MEMENTO

#region Using Directives

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

#endregion

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// Stores all GenericStorage instances for any GenericFunction that is hooked
    /// up to the MementoFileStorageGenericStorage.
    /// </summary>
    public class MementoFileStorage
    {
        #region Constructor

        public MementoFileStorage()
        {
        }

        #endregion

        #region Private Members

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(
            "MementoFileStorage", SourceLevels.Warning);
        private readonly List<MementoFileStorageGenericStorage> m_genericStorageList =
            new List<MementoFileStorageGenericStorage>();
        private readonly Dictionary<string, MementoFileStorageGenericStorage> m_genericStorageHash =
            new Dictionary<string, MementoFileStorageGenericStorage>();
        private readonly object m_syncRoot = new object();
        private bool m_haveUnsavedData;
        /// <summary>
        /// Fired when we change to "dirty".
        /// </summary>
        /// <remarks>We only fire this once -- as long as we remain dirty, we won't fire it
        /// again.</remarks>
        private EventHandler m_needToSaveHandler;

        #endregion

        #region Public Methods

        /// <summary>
        /// Called by the MementoFileStorageGenericStorage to register itself.
        /// </summary>
        public void RegisterMementoFileStorageGenericStorage(MementoFileStorageGenericStorage storage)
        {
            m_genericStorageList.Add(storage);
        }

        /// <summary>
        /// (Re)build the hash table of function signatures to
        /// the MementoFileStorageGenericStorage instances.
        /// </summary>
        private void BuildHash()
        {
            PriroraAssert.Assert(m_genericStorageHash.Count == 0);

            // iterate on the list of all MementoFileStorageGenericStorage instances
            foreach (var genericStorage in m_genericStorageList)
            {
                var sig = genericStorage.GenericFunction.GenericAssignerFunction.Id.SignatureString();
                PriroraAssert.Assert(!m_genericStorageHash.ContainsKey(sig), "Duplicate function signatures found! (" + sig + ")");
                // add the (signature of the function, ref to the MementoFileStorageGenericStorage) 
                // pair to the hash table
                m_genericStorageHash.Add(sig, genericStorage);
            }
        }

        /// <summary>
        /// Called by MementoFileStorageGenericStorage to set a flag that new 
        /// data exists.
        /// </summary>
        /// <remarks>If data was not unsaved previously, a "need to save" event 
        /// is fired.</remarks>
        public void SetUnsavedDataFlag(GenericFunction func)
        {
            bool needToFire = false;
            lock (m_syncRoot)
            {
                if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, 0,
                        string.Format("SetUnsavedDataFlag called by function {0}",
                        func.GenericAssignerFunction.Id));
                }

                // only the change to "dirty" fires the event
                if (!m_haveUnsavedData)
                {
                    m_haveUnsavedData = true;
                    // fire after the lock is released
                    needToFire = true;
                }
            }
            if (needToFire) FireNeedToSave();
        }

        /// <summary>
        /// Fired when we change to dirty, requiring a save.
        /// </summary>
        public event EventHandler NeedToSave
        {
            add
            {
                EventHandler oldHandler;
                EventHandler localHandler = m_needToSaveHandler;
                do
                {
                    oldHandler = localHandler;
                    EventHandler newHandler = (EventHandler)Delegate.Combine(oldHandler, value);
                    localHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(
                        ref m_needToSaveHandler, newHandler, oldHandler);
                } while (localHandler != oldHandler);
            }
            remove
            {
                EventHandler oldHandler;
                EventHandler localHandler = m_needToSaveHandler;
                do
                {
                    oldHandler = localHandler;
                    EventHandler newHandler = (EventHandler)Delegate.Remove(oldHandler, value);
                    localHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(
                        ref m_needToSaveHandler, newHandler, oldHandler);
                } while (localHandler != oldHandler);
            }
        }

        /// <summary>
        /// Returns whether there are unsaved data,
        /// that is whether the "NeedToSave" event 
        /// has been fired.
        /// </summary>
        private bool HasUnsavedData
        {
            get
            {
                lock (m_syncRoot)
                {
                    return m_haveUnsavedData;
                }
            }
        }

        /// <summary>
        /// Apply the memento key-value pairs.
        /// </summary>
        /// <param name="args">Information about the memento, i.e key are
        /// function signature strings, and Values are corresponding
        /// values.</param>
        public void ApplyLoadDataFromMemento(Dictionary<string, ValueEventArgs> args)
        {
            lock (m_syncRoot)
            {
                // if hash table is not built, build it
                if (m_genericStorageHash.Count == 0)
                    BuildHash();

                var notFoundSigs = new List<string>();

                // apply each memento key/value to the function with the same signature, if 
                // such function can be found in the hash
                foreach (var sigAndValue in args)
                {
                    MementoFileStorageGenericStorage genericStorage;
                    // look up function (box) by signature (key string)
                    if (m_genericStorageHash.TryGetValue(sigAndValue.Key, out genericStorage))
                    {
                        // apply memento value to function
                        genericStorage.ApplyLoadedMementoValue(sigAndValue.Value);
                    }
                    else
                    {
                        notFoundSigs.Add(sigAndValue.Key);
                    }
                }

                if (notFoundSigs.Count > 0)
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0,
                        string.Format("Could not find the functions for {0} of the incoming load memento values.",
                        notFoundSigs.Count));
                    if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                    {
                        foreach (var sigString in notFoundSigs)
                        {
                            s_trace.TraceEvent(TraceEventType.Verbose, 0,
                                String.Format("No function found for incoming load memento data with signature \"{0}\"",
                                sigString));
                        }
                    }
                }

                m_haveUnsavedData = false;
            }
        }

        /// <summary>
        /// Clear all function data to their init values.
        /// </summary>
        public void ClearData()
        {
            lock (m_syncRoot)
            {
                // iterate on the list of all MementoFileStorageGenericStorage instances
                foreach (var genericStorage in m_genericStorageList)
                {
                    // set function to its init value
                    genericStorage.GenericFunction.SetValue(
                        genericStorage.GenericFunction.InitValue,
                        false,
                        FunctionNewValueOrigin.Unknown);
                }
                m_haveUnsavedData = false;
            }
        }

        /// <summary>
        /// Gets the memento storage data in the form of key-value pairs.
        /// </summary>
        /// <returns>Key-value pairs hash of all the function signature + value.</returns>
        public Dictionary<string, ValueEventArgs> GetSaveData()
        {
            lock (m_syncRoot)
            {
                var data = new Dictionary<string, ValueEventArgs>();
                // iterate on the list of all MementoFileStorageGenericStorage instances
                foreach (var genericStorage in m_genericStorageList)
                {
                    // add pair (function signature, current value) to hash table
                    data.Add(genericStorage.GenericFunction.GenericAssignerFunction.Id.SignatureString(),
                        genericStorage.GenericFunction.CurrentUngroupedValue);
                }

                m_haveUnsavedData = false;

                return data;
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Fire the NeedToSave event.
        /// </summary>
        /// <remarks>It is OK to fire this regardless.</remarks>
        /// <remarks>Copy the event handler to a temp. in case the last subscriber
        /// leaves in the middle of the "if".</remarks>
        private void FireNeedToSave()
        {
            EventHandler handler = this.m_needToSaveHandler;
            if (handler != null) handler(this, EventArgs.Empty);
        }
        #endregion
    }
}
