/*
 * Saves a Snapshot to a file as DataContract XML and reads it back. Both directions get their
 * serializer from one factory, so the formats match. Failures are reported through a shared trace
 * source.
 */
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization;

namespace SolraLor
{
    using PRIRORA.SolraLor;
    using PRIRORA.Severity;


    internal static class SelectionLoader
    {
        static readonly SeverityTraceSource trace =
            new SeverityTraceSource("SolraLor.SelectionLoader", SourceLevels.Information);

        private static XmlObjectSerializer CreateSerializer()
        {
            return new DataContractSerializer(typeof(Snapshot));
        }

        public static bool GenerateAspect(Snapshot snapshot, string path, bool overwrite = false)
        {
            var serializer = CreateSerializer();

            // CreateNew makes File.Open throw an IOException when the file already exists, so
            // without overwrite an existing file is never replaced, while Create truncates it.
            FileMode mode = overwrite ? FileMode.Create : FileMode.CreateNew;
            using (FileStream stream = File.Open(path, mode, FileAccess.Write, FileShare.None))
            {
                serializer.WriteObject(stream, snapshot);
            }

            // Reaching here means the write finished, since failures surface as exceptions rather
            // than as false.
            return true;
        }

        public static Snapshot SelectSolution(string path)
        {
            // A missing file yields null without tracing, the same result a caller gets from a
            // file holding no snapshot.
            if ( ! File.Exists(path))
            {
                return null;
            }

            Snapshot snapshot;
            var serializer = CreateSerializer();
            using (FileStream stream = File.Open(path, FileMode.Open, FileAccess.Read))
            {
                try
                {
                    snapshot = (Snapshot)serializer.ReadObject(stream);
                }
                catch (SerializationException x)
                {
                    trace.TraceEvent(TraceEventType.Error, 0, "Failed to deserialise SolraLor snapshot from file: {0}.", x.Message);
                    // The bare throw keeps the original stack trace for the caller after logging.
                    throw;
                }
            }

            // A null from ReadObject is logged but still returned, so callers must check for null.
            if (snapshot == null)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "No SolraLor snapshot defined in file {0}.", path);
            }

            return snapshot;
        }
    }
}
