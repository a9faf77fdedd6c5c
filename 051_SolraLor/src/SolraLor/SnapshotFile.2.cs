/*
 * Writes and reads Snapshot objects as XML with DataContractSerializer. Save returns true or
 * throws. Load returns null for a missing file, logs and rethrows deserialisation errors, and logs
 * when the file yields a null snapshot.
 */
namespace SolraLor
{
    using System.Diagnostics;
    using System.IO;
    using System.Runtime.Serialization;
    using PRIRORA.SolraLor;
    using PRIRORA.Severity;

    internal static class SnapshotFile
    {
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("SolraLor.ConditionCollectionDatabaseEditor", SourceLevels.Information);
        private static XmlObjectSerializer CreateSerializer()
        {
            return new DataContractSerializer(typeof(Snapshot));
        }

        public static bool Save(Snapshot snapshot, string path, bool overwrite = false)
        {
            var serializer = CreateSerializer();
            // With CreateNew, File.Open throws IOException if the file already exists; Create
            // truncates an existing file instead.
            var mode = overwrite ? FileMode.Create : FileMode.CreateNew;
            // FileShare.None keeps other handles off the file until writing finishes.
            using (var stream = File.Open(path, mode, FileAccess.Write, FileShare.None))
            {
                serializer.WriteObject(stream, snapshot);
            }

            return true;
        }

        public static Snapshot Load(string path)
        {
            if (!File.Exists(path))
            {
                return null;
            }

            Snapshot snapshot;
            var serializer = CreateSerializer();
            using (var stream = File.Open(path, FileMode.Open, FileAccess.Read))
            {
                try
                {
                    snapshot = (Snapshot)serializer.ReadObject(stream);
                }
                catch (SerializationException ex)
                {
                    trace.TraceEvent(TraceEventType.Error, 0, "Failed to deserialise SolraLor snapshot from file: {0}.", ex.Message);
                    // A bare throw rethrows the same exception with its original stack trace after
                    // logging.
                    throw;
                }
            }

            // A null result is logged but still returned, so callers get the same null as for a
            // missing file.
            if (snapshot == null)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "No SolraLor snapshot defined in file {0}.", path);
            }
            return snapshot;
        }
    }
}
