/*
 * Writes and reads a Snapshot as XML with a DataContractSerializer. Saving opens the file for
 * exclusive write and lets IO and serialisation errors propagate; loading returns null for a
 * missing file and traces, then rethrows, serialisation failures.
 */
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization;
using PRIRORA.SolraLor;
using PRIRORA.Severity;

namespace SolraLor {
    /// <summary>
    /// Snapshot helper methods.
    /// </summary>
    internal static class SnapshotHelper {
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("SolraLor.MenuEditorGroupAttribute", SourceLevels.Information);

        private static XmlObjectSerializer CreateSerialiser() {
            return new DataContractSerializer(typeof(Snapshot));
        }

        public static bool SaveSnapshot(Snapshot snapshot, string path, bool append = false) {
            var serialiser = CreateSerialiser();

            // Append adds the serialised data after what the file already holds; otherwise the
            // file is created or truncated.
            var mode = append ? FileMode.Append : FileMode.Create;

            using (var stream = File.Open(path, mode, FileAccess.Write, FileShare.None)) {
                serialiser.WriteObject(stream, snapshot);
            }

            return true;
        }

        public static Snapshot LoadSnapshot(string path) {
            if (!File.Exists(path)) {
                return null;
            }

            Snapshot snapshot;
            var serialiser = CreateSerialiser();
            using (var stream = File.Open(path, FileMode.Open, FileAccess.Read)) {
                try {
                    snapshot = (Snapshot) serialiser.ReadObject(stream);
                }
                catch (SerializationException ex) {
                    trace.TraceEvent(TraceEventType.Error, 0, "Failed to deserialise SolraLor snapshot from file: {0}.", ex.Message);
                    // The failure is traced with its message and then rethrown unchanged.
                    throw;
                }
            }

            // A file that deserialises to null is traced as an error but still returns null, the
            // same result as a missing file.
            if (snapshot == null) {
                trace.TraceEvent(TraceEventType.Error, 0, "No SolraLor snapshot defined in file {0}.", path);
            }

            return snapshot;
        }
    }
}
