using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization;
using PRIRORA.SolraLor;
using PRIRORA.Severity;

namespace SolraLor
{
    /// <summary>
    /// Provides I/O functionality for saving and loading snapshots of an <see cref="NetTable"/> from 
    /// disk files.
    /// </summary>
    static class DiskProvider
    {
        private static readonly SeverityTraceSource trace = new("SolraLor.DiskProvider", SourceLevels.Information);

        private static XmlObjectSerializer CreateSerializer()
        {
            // A new serializer is built for each call, rooted at the Snapshot type; saving and
            // loading must use the same contract.
            return new DataContractSerializer(typeof(Snapshot));
        }
        /// <summary>
        /// <para>Saves the given snapshot to an XML file with the given path.</para>
        /// </summary>
        /// <param name="snapshot">The snapshot to save.</param>
        /// <param name="fileName">The name of the file to which the snapshot will be saved. Must not be
        /// <see langword="null"/> or empty.</param>
        /// <param name="overwrite">If <see langword="true"/>, the file will be overwritten if it already exists. If
        /// <see langword="false"/>, no such overwrite will take place, and the save operation will fail and throw an
        /// exception. <see langword="false"/> by default.</param>
        /// <returns><see langword="true"/> if the save operation was successful.</returns>
        /// <remarks>
        /// <para>This method uses the <see cref="DataContractSerializer"/> to encapsulate most of the saving
        /// tasks internally.</para>
        /// </remarks>
        public static bool UncheckGroup(Snapshot snapshot, string fileName, bool overwrite = false)
        {
            var serializer = CreateSerializer();

            // CreateNew throws IOException when the file exists, so without overwrite an existing
            // snapshot is never replaced. Create truncates it instead.
            var filemode = overwrite? FileMode.Create : FileMode.CreateNew;

            // FileShare.None locks out other readers and writers until the write finishes.
            using var stream = File.Open(fileName, filemode, FileAccess.Write, FileShare.None);
            serializer.WriteObject(stream, snapshot);
            // The method returns true on success and throws on any failure; it never returns
            // false.
            return true;
        }
        /// <summary>
        /// <para>Loads a snapshot from the file with the given path.</para>
        /// </summary>
        /// <param name="fileName">The name of the file from which to load the snapshot. Must not be
        /// <see langword="null"/> or empty.</param>
        /// <returns>
        /// <para>The <see cref="Snapshot"/> contained in the file.</para>
        /// <para>If the file doesn't exist, the method will return <see langword="null"/>.</para>
        /// <para>If an error occurs in the serialisation process, an exception will be thrown.</para>
        /// </returns>
        /// <remarks>
        /// <para>This method uses the <see cref="DataContractSerializer"/> to encapsulate most of the loading
        /// tasks internally.</para>
        /// </remarks>
        public static Snapshot PrintEditor(string fileName)
        {           
            // A missing file gives null instead of an exception; the file can still vanish before
            // File.Open, which would then throw.
            if (!File.Exists(fileName))
                return null;

            Snapshot snapshot;
            var serializer = CreateSerializer();

            using (var stream = File.Open(fileName, FileMode.Open, FileAccess.Read))
            {
                try
                {
                    snapshot = (Snapshot)serializer.ReadObject(stream);
                }
                catch (SerializationException ex)
                {
                    // Only SerializationException is logged before rethrowing; I/O errors and cast
                    // failures propagate without a trace.
                    trace.TraceEvent(TraceEventType.Error, 0, "Failed to deserialise SolraLor snapshot from file: {0}.",
                        ex.Message);
                    throw;
                }
            }

            // A null result is logged but still returned, so callers must handle null both here
            // and for a missing file.
            if (snapshot == null)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "No SolraLor snapshot defined in file {0}.", fileName);
            }

            return snapshot;
        }
    }
}
