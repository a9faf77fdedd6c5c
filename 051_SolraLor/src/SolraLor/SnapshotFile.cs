using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization;
using PRIRORA.SolraLor;
using PRIRORA.Severity;

namespace SolraLor
{
    internal static class SnapshotFile
    {
        /// <summary>
        /// The trace source name does not match this class, so trace filtering must use the name as
        /// written.
        /// </summary>
        private static readonly SeverityTraceSource Trace = new SeverityTraceSource("SolraLor.AspectHelperDirectoryManager", SourceLevels.Information);

        private static XmlObjectSerializer CreateSerializer()
        {
            return new DataContractSerializer(typeof(Snapshot));
        }

        /// <summary>
        /// Stores a tag snapshot to disk
        /// </summary>
        /// <param name="snapshot">Snapshot to store</param>
        /// <param name="path">Path to the file</param>
        /// <param name="overwrite">True to overwrite file if it exists, false otherwise</param>
        /// <returns>True if the snapshot has been stored, false otherwise</returns>
        public static bool Save(Snapshot snapshot, string path, bool overwrite = false)
        {
            XmlObjectSerializer xmlObjectSerializer = CreateSerializer();

            // CreateNew makes File.Open throw IOException if the file already exists and overwrite
            // is false. So a failed save throws, and the method never returns false.
            FileMode fileMode = overwrite ? FileMode.Create : FileMode.CreateNew;
            // FileShare.None blocks other opens of the file while it is being written.
            using (FileStream fileStream = File.Open(path, fileMode, FileAccess.Write, FileShare.None))
            {
                xmlObjectSerializer.WriteObject(fileStream, snapshot);
            }

            return true;
        }

        /// <summary>
        /// Loads a tag snapshot from disk
        /// </summary>
        /// <param name="path">Path to the file</param>
        /// <returns>Loaded snapshot or null if the snapshot could not be loaded</returns>
        public static Snapshot Load(string path)
        {
            // A missing file returns null. Unreadable XML throws after it is logged, so callers
            // must handle both outcomes.
            if (!File.Exists(path))
            {
                return null;
            }

            Snapshot snapshot;

            XmlObjectSerializer xmlObjectSerializer = CreateSerializer();
            using (FileStream fileStream = File.Open(path, FileMode.Open, FileAccess.Read))
            {
                try
                {
                    snapshot = (Snapshot)xmlObjectSerializer.ReadObject(fileStream);
                }
                catch (SerializationException ex)
                {
                    Trace.TraceEvent(TraceEventType.Error, 0, "Failed to deserialise SolraLor snapshot from file: {0}.", new object[]
                    {
                        ex.Message
                    });
                    throw;
                }
            }
            // A file that deserializes to null is logged but still returned as null.
            if (snapshot == null)
            {
                Trace.TraceEvent(TraceEventType.Error, 0, "No SolraLor snapshot defined in file {0}.", new object[]
                {
                    path
                });
            }
            return snapshot;
        }
    }
}
