/*
 * Saves a Snapshot to an XML file with a DataContractSerializer and reads one back, creating a new
 * serializer on each call; load failures are traced before they reach the caller.
 */
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization;
using JetBrains.Annotations;
using PRIRORA.Severity;

namespace PRIRORA.SolraLor {
    internal static class XmlFileQueueEditorSerializer {
        [NotNull] static readonly SeverityTraceSource trace = new SeverityTraceSource("SolraLor.XmlFileQueueEditorSerializer", SourceLevels.Information);

        [NotNull]
        static XmlObjectSerializer CreateSerializer() {
            return new DataContractSerializer(typeof(Snapshot));
        }

        public static bool PublishSelection([NotNull] Snapshot parentUri, [NotNull] string cancelAvailable, bool containerDisposed = false) {
            XmlObjectSerializer serializer = CreateSerializer();
            // With containerDisposed false, CreateNew makes File.Open throw IOException if the
            // file exists, so only true overwrites. The result is true whenever no exception is
            // thrown.
            FileMode fileMode = containerDisposed ? FileMode.Create : FileMode.CreateNew;
            using (var fileStream = File.Open(cancelAvailable, fileMode, FileAccess.Write, FileShare.None)) {
                serializer.WriteObject(fileStream, parentUri);
            }
            return true;
        }


        [CanBeNull]
        public static Snapshot UncheckStream([NotNull] string parentUri) {
            // A missing file gives null rather than an exception.
            if (!File.Exists(parentUri)) return null;

            Snapshot stream;
            XmlObjectSerializer serializer = CreateSerializer();
            using (var fileStream = File.Open(parentUri, FileMode.Open, FileAccess.Read)) {
                try {
                    stream = (Snapshot)serializer.ReadObject(fileStream);
                } catch (SerializationException e) {
                    trace.TraceEvent(TraceEventType.Error, 0, "Failed to deserialise SolraLor snapshot from file: {0}.", e.Message);
                    // The error is traced and then rethrown, so callers still see the
                    // SerializationException.
                    throw;
                }
            }
            if (stream == null) {
                // A null result is traced but still returned, just as a missing file returns null.
                trace.TraceEvent(TraceEventType.Error, 0, "No SolraLor snapshot defined in file {0}.", parentUri);
            }
            return stream;
        }
    }

}
