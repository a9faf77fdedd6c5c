/*
 * Saves a Snapshot to a file as XML with DataContractSerializer and reads it back, logging failed
 * or empty loads through a shared trace source.
 */
namespace SolraLor
{
    using System.Diagnostics;
    using System.IO;
    using System.Runtime.Serialization;
    using PRIRORA.SolraLor;
    using PRIRORA.Severity;

    internal static class SnapshotSerializer
    {
        private static readonly SeverityTraceSource traceSource =
            new SeverityTraceSource(
                "SolraLor.SolutionSettingsOutlineAttribute",
                SourceLevels.Information);

        private static XmlObjectSerializer CreateSerializer()
        {
            return new DataContractSerializer(typeof(Snapshot));
        }

        public static bool Save(Snapshot snapshot, string path, bool overwrite = false)
        {
            var serializer = CreateSerializer();
            // Without overwrite, CreateNew makes File.Open throw IOException if the file already
            // exists; with it, Create truncates any existing file. FileShare.None blocks other
            // opens while the file is being written.
            var mode = overwrite ? FileMode.Create : FileMode.CreateNew;

            using (var fs = File.Open(path, mode, FileAccess.Write, FileShare.None))
            {
                serializer.WriteObject(fs, snapshot);
            }

            // Returns true on every path that does not throw; failures reach the caller as
            // exceptions.
            return true;
        }

        public static Snapshot Load(string path)
        {
            if (!File.Exists(path))
            {
                // A missing file yields null rather than an exception.
                return null;
            }

            Snapshot snapshot;
            var serializer = CreateSerializer();

            using (var fs = File.Open(path, FileMode.Open, FileAccess.Read))
            {
                try
                {
                    snapshot = (Snapshot)serializer.ReadObject(fs);
                }
                catch (SerializationException ex)
                {
                    traceSource.TraceEvent(
                        TraceEventType.Error,
                        0,
                        "Failed to deserialise SolraLor snapshot from file: {0}.",
                        ex.Message);

                    // A deserialisation error is logged and then rethrown with its original stack,
                    // while other exceptions, such as IO errors, propagate with no log entry.
                    throw;
                }
            }

            // A null result is only logged, and the caller still receives null.
            if (snapshot == null)
            {
                traceSource.TraceEvent(
                    TraceEventType.Error,
                    0,
                    "No SolraLor snapshot defined in file {0}.",
                    path);
            }

            return snapshot;
        }
    }
}
