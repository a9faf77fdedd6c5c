using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// A IGenericStorage object that is serialized with all the other FileStorageGenericStorages
    /// to a file. For use by patching clients, not show clients; use <see cref="ShowfileStorageGenericStorage"/>
    /// for show clients.
    /// </summary>
    public abstract class FileStorageGenericStorage: StorageGenericStorage
    {
        /// <summary>
        /// Flag to indicate the storage file associated with this class is out of date
        /// and should be saved.
        /// </summary>
        private bool m_StorageFileNeedsToBeSaved;

        /// <summary>
        /// Access the file storage we are to save with
        /// </summary>
        protected abstract FileStorage GetFileStorage();

        protected FileStorageGenericStorage(GenericFunction genericFunction)
            : base(genericFunction)
        {
        }

        /// <summary>
        /// Force a load from the FileStorage. Use this when there is no other
        /// notification for loading (like a network event)
        /// </summary>
        public void ForceLoad()
        {
            // Reads the whole file but applies only the entry whose signature matches this object,
            // and leaves the file-loaded flag as it was, so saves are not enabled by this call.
            GetFileStorage().LoadValuesFromFile(this);
        }

        /// <summary>
        /// Override of base StoreEvent to use the Store Event
        /// function to indicate to the FileStorage class
        /// that the file should be saved.
        /// </summary>
        public override void StoreEvent(ValueEventArgs ungroupedVal, FunctionNewValueOrigin valueOrigin)
        {
            // Only flags this object and restarts the save delay; nothing is written here, and the
            // request is ignored until a full load has finished or once shutdown has begun.
            GetFileStorage().MarkAsRequiringSave(this);
        }
        
        /// <summary>
        /// When we find a type we don't know about -- perhaps because we've removed a value type since the file was written --
        /// map the Values to an instance of this instead, and then later the FileStorageGenericStorage will drop the value
        /// </summary>
        [DataContract]
        private class UnresolvedTypeValueEventArgs : ValueEventArgs
        {
        }
        
        /// <summary>
        /// Class that translates types to and from XML. When deserializing, if it finds an unknown type, it replaces it with
        /// the dummy <see cref="UnresolvedTypeValueEventArgs"/> class
        /// </summary>
        private class UnresolvedTypeResolver : DataContractResolver
        {
            private readonly SeverityTraceSource m_trace;

            public UnresolvedTypeResolver(SeverityTraceSource trace)
            {
                m_trace = trace;
            }
            
            public override Type ResolveName(string typeName, string typeNamespace, Type declaredType, DataContractResolver knownTypeResolver)
            {
                // The inner resolver is passed null as its own fallback, so an unknown name is
                // never resolved further down the chain.
                var result = knownTypeResolver.ResolveName(typeName, typeNamespace, declaredType, null);
                // Only value types are replaced; any other unknown type still yields null and the
                // serializer rejects the file.
                if (result == null && typeName.Contains("ValueEventArgs"))
                {
                    m_trace.TraceEvent(TraceEventType.Warning, 0, "FileStorageDataContractResolver replacing type {0} with UnresolvedTypeValueEventArgs", typeName);
                    // The placeholder lets the rest of the list deserialize, so one removed value
                    // type does not cost every stored value in the file.
                    result = typeof(UnresolvedTypeValueEventArgs);
                }

                return result;
            }

            public override bool TryResolveType(Type type, Type declaredType, DataContractResolver knownTypeResolver, out XmlDictionaryString typeName, out XmlDictionaryString typeNamespace)
            {
                // Writing only ever uses the known types; the placeholder type is never produced
                // when saving.
                return knownTypeResolver.TryResolveType(type, declaredType, null, out typeName, out typeNamespace);
            }
        }

        /// <summary>
        /// Class to couple all the FileStorageStorageObjects that are storing to
        /// the same file together for saving and loading.
        /// </summary>
        protected internal class FileStorage: IDisposable
        {
            private readonly SeverityTraceSource m_trace;

            /// <summary>
            /// List of all FileStorageGenericStorage objects saving to this file.
            /// </summary>
            private readonly List<FileStorageGenericStorage> m_fileStorageGenericStorageList =
                new List<FileStorageGenericStorage>();

            /// <summary>
            /// Object used for locking.
            /// </summary>
            private readonly object m_lockObject = new object();

            /// <summary>
            /// Inter-save time in ms.
            /// </summary>
            private const int InterSaveTime = 5000;

            /// <summary>
            /// Timer to delay the actual save of the file, so that if multiple notifications
            /// to save the file occur in a short period of time, a duplicate save action
            /// will not be needed.
            /// </summary>
            private Timer m_saveTimer;

            /// <summary>
            /// Storage file name;
            /// </summary>
            private readonly string m_storageFileName;

            /// <summary>
            /// Flag to indicate that the file has been loaded.
            /// </summary>
            private bool m_fileLoaded;

            /// <summary>
            /// Flag to remember whether we have shut down and are refusing another save
            /// </summary>
            private bool m_shuttingDown;

            /// <summary>
            /// Flag set during shutdown once no storage object is waiting to be saved;
            /// no further saves are made after that.
            /// </summary>
            private bool m_markedForSave;

            /// <summary>
            /// Flag to indicate that this object has been disposed
            /// </summary>
            private bool m_disposed;
            
            /// <summary>
            /// Constructor to make the FileStorage object to link all of the FileStorageGenericStorage
            /// objects that will be saved into the same file
            /// </summary>
            /// <param name="fileName">Full path of the file storage file</param>
            public FileStorage(SeverityTraceSource trace, string fileName)
            {
                m_trace = trace;
                m_storageFileName = fileName;
                LifetimeManagement.OnBeginShutDown += lifetimeManagement_OnBeginShutDown;
            }

            /// <summary>
            /// Internal function to add fsgs to the list of storage objects that we
            /// will support. Called by the constructor of FileStorageGenericStorage
            /// </summary>
            /// <param name="fsgs"></param>
            public void Add(FileStorageGenericStorage fsgs)
            {
                PriroraAssert.Assert(fsgs != null);
                if (fsgs != null)
                {
                    m_fileStorageGenericStorageList.Add(fsgs);
                }
            }

            /// <summary>
            /// Mark that the storageFile needs to be saved. Then, start the timer
            /// to delay the call to SaveValuesToFile (unless one is already active, in which
            /// case the timer is restarted to extend the time before saving, as new
            /// info has come in).
            /// </summary>
            public void MarkAsRequiringSave(FileStorageGenericStorage fsgs)
            {
                PriroraAssert.Assert(fsgs != null);
                // Before the first full load the stored values are still to be applied, so a save
                // now would overwrite the file with start-up defaults.
                if (m_fileLoaded && !m_shuttingDown)
                {
                    if (fsgs != null)
                    {
                        // The flag is set before the timer is armed so a save that fires straight
                        // away still finds it, and shutdown waits for it.
                        fsgs.m_StorageFileNeedsToBeSaved = true;
                    }
                    ScheduleSaveFile();
                }
            }

            public void PrepareForShutdown()
            {
                // Set first so that no new save request is accepted while waiting for pending
                // saves to drain.
                m_shuttingDown = true;
                var ms = 0;

                // Waits up to 15000 ms in 100 ms steps, which gives a pending 5000 ms delayed save
                // time to run.
                while (!m_markedForSave && ms < 15000)
                {
                    lock (m_lockObject)
                    {
                        // The save clears every flag under the same lock, so this check sees
                        // either all flags before a write or none after it.
                        if (!m_fileStorageGenericStorageList.Any(fsgs => fsgs.m_StorageFileNeedsToBeSaved))
                        {
                            // Once set, later timer saves skip writing, so nothing touches the
                            // file after shutdown has found it up to date.
                            m_markedForSave = true;
                        }
                    }

                    if (!m_markedForSave)
                    {
                        Thread.Sleep(100);
                        ms += 100;
                    }
                }

                // Any object still flagged after the wait was never written; it is reported but
                // not saved here.
                foreach (var fsgs in m_fileStorageGenericStorageList.Where(fsgs => fsgs.m_StorageFileNeedsToBeSaved))
                {
                    m_trace.TraceEvent(TraceEventType.Error, 0, "FileStorageGenericStorage failed to save \"{0}\" before shutting down", fsgs.GenericFunction.GenericAssignerFunction.Id.SignatureString());
                }
            }

            private void lifetimeManagement_OnBeginShutDown(object sender, EventArgs e)
            {
                // One progress reporter is registered per file so shutdown can wait for this
                // file's pending save to be reported done.
                var progressReporterId = LifetimeManagement.OnBeginShutDownProgressCombiner.RegisterProgressReporter(1);
                // Runs on a worker because the wait can take up to 15 seconds and must not block
                // the thread raising the shutdown event.
                Task.Run(() =>
                {
                    try
                    {
                        ThreadManager.AddAndSetDebugName("FileStorageGenericStorage.PrepareForShutdown");
                        PrepareForShutdown();
                        LifetimeManagement.OnBeginShutDownProgressCombiner.UpdateProgress(progressReporterId, 100);
                    }
                    catch (Exception e2)
                    {
                        m_trace.TraceEvent(TraceEventType.Error, 0, "PrepareForShutdown: Exception: {0}", e2);
                        if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                        {
                            // Rethrows only when unhandled exceptions are set to end the process;
                            // otherwise the failure is traced and the progress is never reported
                            // as complete.
                            throw;
                        }
                    }
                    finally
                    {
                        ThreadManager.ClearDebugName();
                    }                    
                });
            }

            /// <summary>
            /// Load the storage file (if it exists). Note: this should be executed in the
            /// constructor of each FileStorageGenericStorage after adding it's reference to
            /// our list, to cause any initial data to be set into them.
            /// </summary>
            public void LoadValuesFromFile(FileStorageGenericStorage genericStorageToLoad = null)
            {
                PriroraAssert.Assert(m_storageFileName != null, "The filename for FileStorageGenericStorage must be set before the first load from the file.");

                // Stays false when the file is missing, so a missing file applies nothing but is
                // still handled below as a first run.
                var loadSucceeded = false;
                var entries = new List<FuncStore>();

                try
                {
                    if (File.Exists(m_storageFileName))
                    {
                        using (var fs = File.Open(m_storageFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                        {
                            // The resolver is used only when reading, so files holding removed
                            // value types can still be loaded.
                            var settings = new DataContractSerializerSettings
                                {DataContractResolver = new UnresolvedTypeResolver(m_trace)};
                            var serializer = new DataContractSerializer(typeof(List<FuncStore>), settings);
                            entries = (List<FuncStore>) serializer.ReadObject(fs);
                        }

                        loadSucceeded = true;
                    }
                }
                catch (Exception ex)
                {
                    m_trace.TraceEvent(TraceEventType.Error, 0, "Could not load values from file with: {0}", ex);

                    // if the content of the storage file is incorrect, delete it
                    if (ex is XmlException || ex is SerializationException)
                    {
                        m_trace.TraceEvent(TraceEventType.Critical, 0, "Storage file '{0}' has been detected as corrupted. Deleting.", m_storageFileName);
                        // Only XML or serialization errors delete the file; an I/O error such as a
                        // locked file leaves it in place for a later attempt.
                        File.Delete(m_storageFileName);
                    }
                    // but don't retry, or we get into a very long loop retrying this every few seconds...
                }

                // if no "storageToLoad" was specifically given, we are doing a full file read, so at the end of it the "m_fileLoaded" flag
                // is set, which allows saves to be requested from then on.
                var oneItemRead = (genericStorageToLoad == null);
                
                // Either every matched entry is applied or, if one throws, the remaining entries
                // are skipped and only traced.
                if (loadSucceeded)
                {
                    try
                    {
                        foreach (var entry in entries)
                        {
                            FileStorageGenericStorage matchingGenericStorage;

                            if (oneItemRead)
                            {
                                // Signatures are compared ordinally and the first registered
                                // object with that signature takes the value; entries with no
                                // registered object are skipped.
                                matchingGenericStorage = m_fileStorageGenericStorageList.Find(fsgs => fsgs.GenericFunction.GenericAssignerFunction.Id.SignatureString().Equals(entry.NameKey, StringComparison.Ordinal));
                            }
                            else
                            {
                                // Entries for other objects are ignored so a forced load does not
                                // overwrite their current values.
                                matchingGenericStorage =
                                    genericStorageToLoad.GenericFunction.GenericAssignerFunction.Id.SignatureString()
                                        .Equals(entry.NameKey, StringComparison.Ordinal)
                                        ? genericStorageToLoad
                                        : null;
                                    
                            }

                            if (matchingGenericStorage != null)
                            {
                                var valueToUse = entry.FuncVal;

                                // if we failed to resolve the type, there is nothing to load
                                if (valueToUse.GetType() == typeof(UnresolvedTypeValueEventArgs))
                                {
                                    m_trace.TraceEvent(TraceEventType.Error, 0, "Failed to load value for function {0} as it's an unknown type", entry.NameKey);
                                }
                                else
                                {
                                    // The Loading flag marks the value as coming from the file
                                    // rather than from a user change while it is applied.
                                    matchingGenericStorage.Loading = true;
                                    matchingGenericStorage.GenericFunction.SetValue(valueToUse, dontIgnoreOnRecallThread: false, valueOrigin: FunctionNewValueOrigin.Unknown);
                                    matchingGenericStorage.Loading = false;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        m_trace.TraceEvent(TraceEventType.Error, 0, "Could not set values with: {0}", ex);
                    }
                }

                // the storage file is ready for use.
                if (oneItemRead)
                {
                    // Set even when the load failed or the file was deleted, so saves are allowed
                    // and the next save rewrites the file from current values.
                    m_fileLoaded = true;

                    // if we were setting the initial data, and the file didn't exist,
                    // make an new empty file.
                    if (!File.Exists(m_storageFileName))
                    {
                        m_trace.TraceEvent(TraceEventType.Information, 0, "Storage file '{0}' not detected. Creating.", m_storageFileName);
                        // After a corrupt file has been deleted this also recreates it from the
                        // current values.
                        ScheduleSaveFile();
                    }
                }
            }

            /// <summary>
            /// Get a list of the GenericStorage objects in output format and save to the file (if one
            /// is required)
            /// </summary>
            public void SaveValuesToFile(object state = null)
            {
                // Runs on a worker so a timer thread never blocks on the lock or on file I/O.
                Task.Run(internalSaveValues);
            }

            /// <summary>
            /// Schedule a save of the file, a few seconds in the future, or several few seconds in the future if the
            /// function is called again
            /// </summary>
            private void ScheduleSaveFile()
            {
                if (m_saveTimer == null)
                {
                    // A one-shot timer (period -1) created lazily; later calls reuse it.
                    m_saveTimer = new Timer(SaveValuesToFile, null, InterSaveTime, -1);
                }
                else
                {
                    // Restarting the due time pushes the save out another 5000 ms, so a steady
                    // stream of changes delays the write until the changes pause.
                    m_saveTimer.Change(InterSaveTime, -1);
                }
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            protected virtual void Dispose(bool canDisposeManagedObjects)
            {
                if (canDisposeManagedObjects && !m_disposed)
                {
                    // delete the save timer
                    if (m_saveTimer != null)
                    {
                        m_saveTimer.Dispose();
                        m_saveTimer = null;
                    }

                    // Unsubscribing lets this object be collected; otherwise the static event
                    // keeps it alive and it would still run the shutdown wait.
                    LifetimeManagement.OnBeginShutDown -= lifetimeManagement_OnBeginShutDown;

                    m_disposed = true;
                }
            }

            /// <summary>
            /// Get a list of the GenericStorage objects in output format and save to the file (if one
            /// is required)
            /// </summary>
            private void internalSaveValues()
            {
                try
                {
                    ThreadManager.AddAndSetDebugName("SaveValuesToFile");
                    PriroraAssert.Assert(m_storageFileName != null, "FileStorageGenericStorage: The file must be loaded, and a filename provided, before attempting to save the file");

                    lock (m_lockObject)
                    {
                        // only save while shutdown has not yet found everything saved
                        if (!m_markedForSave)
                        {
                            // The flags are cleared before writing, so a change arriving during
                            // the write sets its flag again and gets its own save.
                            foreach (var entry in m_fileStorageGenericStorageList)
                            {
                                // clear the storage flag in each item, as all of them
                                // are written to the file now.
                                entry.m_StorageFileNeedsToBeSaved = false;
                            }

                            var entries = m_fileStorageGenericStorageList.Select(fsgs => new FuncStore
                                {
                                    NameKey = fsgs.GenericFunction.GenericAssignerFunction.Id.SignatureString(),
                                    FuncVal = fsgs.GenericFunction.CurrentUngroupedValue
                                }).ToList();

                            try
                            {
                                // FileMode.Create truncates the old file, so a write that fails
                                // part way leaves a broken file that the next load deletes as
                                // corrupt.
                                using (var fs = File.Open(m_storageFileName, FileMode.Create, FileAccess.Write, FileShare.None))
                                {
                                    var serializer = new DataContractSerializer(typeof(List<FuncStore>));
                                    serializer.WriteObject(fs, entries);
                                }
                            }
                            catch (Exception ex)
                            {
                                m_trace.TraceEvent(TraceEventType.Error, 0, "Could not save values to file with: {0}", ex);
                                // On failure the flags are already cleared, so a retry is
                                // scheduled but shutdown no longer waits for this data.
                                ScheduleSaveFile();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    m_trace.TraceEvent(TraceEventType.Error, 0, "SaveValuesToFile: {0}", ex);
                    if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                        throw;
                }
                finally
                {
                    ThreadManager.ClearDebugName();
                }
            }
        }
    }

    /// <summary>
    /// Pair of a function signature and its stored value.
    /// </summary>
    [DataContract]
    internal class FuncStore
    {
        [DataMember]
        public string NameKey { get; set; }

        [DataMember]
        public ValueEventArgs FuncVal { get; set; }
    }
}
