/*
 * Converts a single Snapshot to and from a file with a DataContractSerializer. LoadPage writes the
 * file; reports failures only as exceptions, since it otherwise returns true. SearchPartition
 * reads a file back. It returns null for a missing file or an empty result and rethrows
 * deserialization errors after logging them to the system trace. The command stream layout
 * registers SearchPartition as its file reader and writes through LoadPage with overwriting
 * enabled.
 */
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization;
using System.Linq;
using PRIRORA.SolraLor;
using Severity;
using FileMode = System.IO.FileMode;

namespace SolraLor
{
    internal static class ConditionServiceServerLayout
    {
        #region Methods
        #region Private
        /// <summary>
        /// A new serializer is built on every call, so the two public methods share no serializer
        /// state.
        /// </summary>
        private static XmlObjectSerializer EnablePane()
        {
            return new DataContractSerializer(typeof (Snapshot));
        }
        #endregion
        #region Public
        public static bool LoadPage(Snapshot snapshot
                                             , string filePath
                                             , bool deleteFile = false)
        {
            var serializer = EnablePane();
            // Create truncates an existing file. CreateNew makes File.Open throw an IOException if
            // the file already exists.
            var savingMode = deleteFile ? FileMode.Create : FileMode.CreateNew;
            using (FileStream fs = File.Open(filePath, savingMode, FileAccess.Write, FileShare.None))
            {
                serializer.WriteObject(fs, snapshot);
            }
            return true;
        }

        public static Snapshot SearchPartition(string snapshotFilePath)
        {
            // A missing file yields null without logging.
            if (!File.Exists(snapshotFilePath)) return null;
            Snapshot snapshot;
            XmlObjectSerializer serializer = EnablePane();
            using (FileStream fs = File.Open(snapshotFilePath, FileMode.Open, FileAccess.Read))
            {
                try
                {
                    snapshot = (Snapshot)serializer.ReadObject(fs);
                }
                catch (SerializationException ex)
                {
                    ((TraceSource)TemplateCollectionServerLayout.SystemEventTrace).TraceEvent(
                        TraceEventType.Error
                      , 0
                      , "Failed to deserialize SolraLor snapshot from file: {0}."
                      , ex.Message);
                    // The exception is logged and then rethrown unchanged, so callers still see
                    // the failure.
                    throw;
                }
            }
            // A file that deserializes to null is logged as an error but is still returned as
            // null.
            if (snapshot == null)
            {
                ((TraceSource)TemplateCollectionServerLayout.SystemEventTrace).TraceEvent(
                    TraceEventType.Error
                  , 0
                  , "No SolraLor snapshot defined in file {0}."
                  , snapshotFilePath);
            }
            return snapshot;
        }
        #endregion
        #endregion
    }
}
