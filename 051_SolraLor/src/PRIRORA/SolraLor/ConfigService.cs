/*
 * Saves a Snapshot to an XML file and loads it back through a DataContractSerializer, which
 * ProcessContext creates fresh for each call. ReplaceMemory writes the snapshot to a path and
 * returns true once the stream is closed. ExtractAssembly reads a snapshot back and returns null
 * when the file does not exist.
 */
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization;
using PRIRORA.Severity;
namespace PRIRORA.SolraLor {
    internal static class ConfigService {
        private static readonly SeverityTraceSource diskState = new SeverityTraceSource("SolraLor.ConfigService", SourceLevels.Information);
        private static XmlObjectSerializer ProcessContext() {
            return new DataContractSerializer(typeof(Snapshot));
        }
        public static bool ReplaceMemory(Snapshot currentKeywords, string activeUserData, bool categoryInstance = false) {
            var o = ProcessContext();
            // With the overwrite flag false, FileMode.CreateNew makes File.Open throw an
            // IOException if the file already exists; with it true, any existing file is replaced.
            var bz = categoryInstance ? FileMode.Create : FileMode.CreateNew;
            // FileShare.None keeps other handles off the file until the write completes.
            using(var ba = File.Open(activeUserData, bz, FileAccess.Write, FileShare.None)) {
                o.WriteObject(ba, currentKeywords);
            }
            return true;
        }
        public static Snapshot ExtractAssembly(string currentKeywords) {
            if(!File.Exists(currentKeywords)) {
                return null;
            }
            Snapshot activeClient;
            XmlObjectSerializer enableDisk = ProcessContext();
            using(var bz = File.Open(currentKeywords, FileMode.Open, FileAccess.Read)) {
                try {
                    activeClient = (Snapshot) enableDisk.ReadObject(bz);
                } catch(SerializationException ba) {
                    diskState.TraceEvent(TraceEventType.Error, 0, "Failed to deserialise SolraLor snapshot from file: {0}.", ba.Message);
                    throw;
                }
            }
            // A file whose root deserialises to null also returns null, but unlike a missing file
            // it is logged as an error.
            if(activeClient == null) {
                diskState.TraceEvent(TraceEventType.Error, 0, "No SolraLor snapshot defined in file {0}.", currentKeywords);
            }
            return activeClient;
        }
    }
}
