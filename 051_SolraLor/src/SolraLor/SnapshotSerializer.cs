using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization;
using PRIRORA.SolraLor;
using PRIRORA.Severity;

namespace SolraLor
{
    /// <summary>
    /// This class is a class for serializing and de-serializing NetTable models.
    /// </summary>
    internal static class SnapshotSerializer
    {
        private static readonly SeverityTraceSource Trace = new SeverityTraceSource("SolraLor.ImageDictionarySymbolSite", SourceLevels.Information);

        private static XmlObjectSerializer CreateSerializer()
        {
            return new DataContractSerializer(typeof(Snapshot));
        }

        /// <summary>
        /// Write a net table to a file, given its path.
        /// </summary>
        /// <param name="snapshot"> </param>
        /// <param name="filePath"> </param>
        /// <param name="overwrite"> </param>
        public static bool Write(Snapshot snapshot, string filePath, bool overwrite = false)
        {
            XmlObjectSerializer serializer = CreateSerializer();
            // With overwrite false, CreateNew makes File.Open throw IOException if the file
            // already exists, so an existing snapshot is never replaced silently; the method
            // returns true only when writing succeeded.
            FileMode fileMode = overwrite ? FileMode.Create : FileMode.CreateNew;
            using (FileStream fs = File.Open(filePath, fileMode, FileAccess.Write, FileShare.None))
            {
                serializer.WriteObject(fs, snapshot);
            }
            return true;
        }

        /// <summary>
        /// Read a net table from a file.
        /// </summary>
        /// <param name="filePath"> </param>
        /// <returns> net table loaded from the file, or null if the file does not exist </returns>
        public static Snapshot Read(string filePath)
        {
            // A missing file is not an error here: callers get null back and must treat it as "no
            // snapshot yet".
            if (!File.Exists(filePath))
            {
                return null;
            }

            Snapshot sesh;

            XmlObjectSerializer serializer = CreateSerializer();

            using (FileStream fs = File.Open(filePath, FileMode.Open, FileAccess.Read))
            {
                try
                {
                    // Only SerializationException is logged before being rethrown; IO errors from
                    // opening the file pass straight through unlogged.
                    sesh = (Snapshot)serializer.ReadObject(fs);
                }
                catch (SerializationException ex)
                {
                    Trace.TraceEvent(TraceEventType.Error, 0,
                        "Failed to deserialise SolraLor snapshot from file: {0}.", ex.Message);
                    throw;
                }
            }

            // A file that deserialises to null is logged but still returned as null, so callers
            // cannot tell it apart from a missing file.
            if (sesh == null)
            {
                Trace.TraceEvent(TraceEventType.Error, 0, "No SolraLor snapshot defined in file {0}.",
                    filePath);
            }

            return sesh;
        }
    }
}
