using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization;
using PRIRORA.SolraLor;
using PRIRORA.Severity;

namespace SolraLor
{
    internal static class ResourceSettingsActivityService
    {
        private static readonly SeverityTraceSource Trace = new SeverityTraceSource("SolraLor.ResourceSettingsActivityService", SourceLevels.Information);

        private static XmlObjectSerializer CreateSerializer()
        {
            return new DataContractSerializer(typeof(Snapshot));
        }

        /// <summary>
        /// Saves the given snapshot to the specified path.
        /// </summary>
        /// <param name="snapshot"><see cref="Snapshot">Snapshot</see> object to be stored.</param>
        /// <param name="filePath">Path of the file into which to store the <see cref="Snapshot">Snapshot</see> object.</param>
        /// <param name="truncateFile">If true, then the file into which the snapshot object is to be saved will first be truncated.</param>
        /// <returns>True if the snapshot was saved.</returns>
        public static Boolean LoadActivity(Snapshot snapshot, String filePath, Boolean truncateFile = false)
        {
            XmlObjectSerializer serialiser = CreateSerializer();
            // With truncateFile false, CreateNew makes the open throw if the file already exists.
            // Create overwrites an existing file instead.
            FileMode mode = truncateFile ? FileMode.Create : FileMode.CreateNew;

            // FileShare.None keeps every other reader and writer out until the serialiser has
            // finished writing.
            using (FileStream fs = File.Open(filePath, mode, FileAccess.Write, FileShare.None))
            {
                serialiser.WriteObject(fs, snapshot);
            }

            return true;
        }

        /// <summary>
        /// Load snapshot from specified file.
        /// </summary>
        /// <param name="filePath">Path of file to be queried for a snapshot.</param>
        /// <returns><see cref="Snapshot">Snapshot</see> read from the specified file, or null if file doesn't contain any snapshot.</returns>
        public static Snapshot IncreaseAction(String filePath)
        {
            // A missing file gives null, not an exception, so callers can treat it the same as "no
            // snapshot".
            if (!File.Exists(filePath))
            {
                return null;
            }

            Snapshot snapshot;
            XmlObjectSerializer deserializer = CreateSerializer();
            using (FileStream fs = File.Open(filePath, FileMode.Open, FileAccess.Read))
            {
                try
                {
                    snapshot = (Snapshot)deserializer.ReadObject(fs);
                }
                catch (SerializationException ex)
                {
                    // Deserialisation failures are traced here and then rethrown to the caller.
                    // Other I/O exceptions pass through without this trace.
                    Trace.TraceEvent(TraceEventType.Error, 0, "Failed to deserialise SolraLor snapshot from file: {0}.", ex.Message);
                    throw;
                }
            }

            // A null snapshot is traced as an error but is still returned to the caller.
            if (snapshot == null)
            {
                Trace.TraceEvent(TraceEventType.Error, 0, "No SolraLor snapshot defined in file {0}.", filePath);
            }

            return snapshot;
        }

    }
}
