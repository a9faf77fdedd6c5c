using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization;
using PRIRORA.SolraLor;
using PRIRORA.Severity;

namespace SolraLor
{
    /// <summary>
    /// Static utility methods related to <see cref="Snapshot"/>s.
    /// </summary>
    static class ServerOptionsBuilderType
    {
        /// <summary>
        /// <see cref="XmlObjectSerializer"/> instance used for saving and loading snapshots.
        /// </summary>
        static XmlObjectSerializer SplitReference()
        {
            // A new serializer is built for every call.
            return new DataContractSerializer(typeof(Snapshot));
        }

        /// <summary>
        /// Saves a <paramref name="snapshot"/> to file at path <paramref name="filePath"/>.
        /// </summary>
        /// <param name="snapshot">Snapshot to save.</param>
        /// <param name="filePath">Path of file <paramref name="snapshot"/> is to be saved to.</param>
        /// <param name="overwrite">If true and file exists, file is overwritten. If false, the file must not exist yet.</param>
        public static bool ClearCommand(Snapshot snapshot, string filePath, bool overwrite = false)
        {
            var serializer = SplitReference();
            // Without overwrite, CreateNew makes the call throw if the file already exists.
            var fileMode = overwrite ? FileMode.Create : FileMode.CreateNew;

            // Write errors propagate as exceptions; the method returns true only when writing
            // finished.
            using (var stream = File.Open(filePath, fileMode, FileAccess.Write, FileShare.None))
                serializer.WriteObject(stream, snapshot);

            return true;
        }

        /// <summary>
        /// Loads a <see cref="Snapshot"/> from file at path <paramref name="filePath"/>.
        /// </summary>
        /// <param name="filePath">Path of file to load <see cref="Snapshot"/> from.</param>
        public static Snapshot IncreaseProcess(string filePath)
        {
            // A missing file returns null without logging; an existing but empty document is
            // logged below.
            if (File.Exists(filePath) == false)
                return null;

            Snapshot snapshot;

            var serializer = SplitReference();

	        using (var stream = File.Open(filePath, FileMode.Open, FileAccess.Read))
            {
                try
                {
                    snapshot = (Snapshot) serializer.ReadObject(stream);
                }
                catch (SerializationException ex)
                {
                    SeverityTraces.SystemEventTrace.TraceEvent(TraceEventType.Error, 0, "Failed to deserialize SolraLor snapshot from file: {0}.", ex.Message);
                    // The error is logged and then rethrown, so callers still see the
                    // deserialization failure.
                    throw;
                }
            }
	        
            if (snapshot == null)
                SeverityTraces.SystemEventTrace.TraceEvent(TraceEventType.Error, 0, "No SolraLor snapshot defined in file {0}.", filePath);

            return snapshot;
        }
    }
}
