/*
 * Saves a Snapshot to a file as XML with DataContractSerializer and reads one back. Saving either
 * creates or overwrites the file, or writes only into a file that already exists. Loading returns
 * null for a missing file, and logs and then rethrows serialization failures.
 */
#region Using Directives

using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization;
using PRIRORA.SolraLor;
using PRIRORA.Severity;

#endregion

namespace SolraLor
{
    internal static class LineInfo
    {
        private static readonly SeverityTraceSource Logger = new SeverityTraceSource("SolraLor.LineInfo", SourceLevels.Information);


        private static XmlObjectSerializer CreateSerializer()
        {
            return new DataContractSerializer(typeof(Snapshot));
        }

        public static bool GenerateDialog(Snapshot snapshot, string path, bool createFile = false)
        {
            XmlObjectSerializer dataSerializer;
            dataSerializer = CreateSerializer();
            // Truncate needs the file to exist and throws if it does not, so a first save must
            // pass createFile as true; Create makes the file or overwrites it.
            var fileMode = createFile ? FileMode.Create : FileMode.Truncate;
            using (var file = File.Open(path, fileMode, FileAccess.Write, FileShare.None))
            {
                dataSerializer.WriteObject(file, snapshot);
            }
            // Failures surface as exceptions, so true is the only value returned.
            return true;
        }

        public static Snapshot JoinEditor(string path)
        {
            if (!File.Exists(path))
            {
                return null;
            }

            XmlObjectSerializer dataSerializer;
            dataSerializer = CreateSerializer();
            Snapshot snapshot;
            using (var file = File.Open(path, FileMode.Open, FileAccess.Read))
            {
                try
                {
                    snapshot = (Snapshot)dataSerializer.ReadObject(file);
                }
                catch (SerializationException exception)
                {
                    Logger.TraceEvent(TraceEventType.Error, 0, "Failed to deserialise SolraLor snapshot from file: {0}.", exception.Message);
                    // The bare throw rethrows the same exception with its stack trace after it has
                    // been logged.
                    throw;
                }
            }
            // The serializer can yield null without throwing; that case is logged and null reaches
            // the caller, as it does for a missing file.
            if (snapshot == null)
            {
                Logger.TraceEvent(TraceEventType.Error, 0, "No SolraLor snapshot defined in file {0}.", path);
            }
            return snapshot;
        }
    }
}
