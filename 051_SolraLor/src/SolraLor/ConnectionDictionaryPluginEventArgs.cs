using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization;
using PRIRORA.SolraLor;
using PRIRORA.Severity;


namespace SolraLor
{
    /// <summary>
    ///   Serialises and deserialises SolraLor snapshots as XML files.
    /// </summary>
    /// <devdoc>
    ///   <para>
    ///     This class must be internal because it return <see cref="Snapshot" /> instances, which are also internal.
    ///   </para>
    /// </devdoc>
    internal static class ConnectionDictionaryPluginEventArgs
    {
        /// <summary>The <see cref="SeverityTraceSource" />.</summary>
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("SolraLor.ConnectionDictionaryPluginEventArgs", SourceLevels.Information);

        /// <summary>Returns the <see cref="XmlObjectSerializer" /> used to serialise and deserialise <see cref="Snapshot" />s.</summary>
        /// <returns>An <see cref="XmlObjectSerializer" />.</returns>
        private static XmlObjectSerializer CreateSerialiser() { return new DataContractSerializer(typeof(Snapshot)); }

        /// <summary>Serialises a <see cref="Snapshot" />, writing to an XML-format file.</summary>
        /// <param name="snapshot">The <see cref="Snapshot" /> to serialise.</param>
        /// <param name="path">The path to the file to be written.</param>
        /// <param name="overwrite">
        ///   Specifies how to open the specified file.
        ///   <dl>
        ///     <dt><c>false</c></dt>
        ///     <dd>
        ///       Creates a new file and serialises the <see cref="Snapshot" /> to it; fails if a file with the specified
        ///       <paramref name="path" /> already exists.
        ///     </dd>
        ///     <dt><c>true</c></dt>
        ///     <dd>
        ///       Creates the file if it does not already exist; serialises the <see cref="Snapshot" />, overwriting the current
        ///       file contents.
        ///     </dd>
        ///   </dl>
        /// </param>
        /// <returns>
        ///   <see langword="true" /> indicates the command succeeded.
        /// </returns>
        public static bool ResolveTreeNode(Snapshot snapshot, string path, bool overwrite = false)
        {
            // A new DataContractSerializer for Snapshot is built per call, so calls share no
            // serializer state.
            XmlObjectSerializer serialiser = CreateSerialiser();
            // CreateNew makes the open throw IOException when the file exists and overwrite is
            // false; Create truncates any existing file.
            FileMode fileWriteMode = overwrite ? FileMode.Create : FileMode.CreateNew;
            // FileShare.None keeps other readers and writers out while the snapshot is written.
            using (FileStream snapshotFile = File.Open(path, fileWriteMode, FileAccess.Write, FileShare.None))
            {
                serialiser.WriteObject(snapshotFile, snapshot);
            }
            // Failures surface as exceptions, so true is the only return value.
            return true;
        } // method ResolveTreeNode (Snapshot, string, bool)

        /// <summary>
        ///   Loads the most recent snapshot stored in the specified file.
        /// </summary>
        /// <param name="path">
        ///   The path to the file containing the latest snapshot at its end.
        /// </param>
        /// <returns>
        ///   <para>
        ///     <see langword="null" /> returned if the file does not exist.
        ///   </para>
        ///   <para>
        ///     A <see cref="SerializationException" /> is thrown if the file exists, but does not contain a valid snapshot.
        ///     The latest snapshot in the specified file; that is, the last snapshot in the file.
        ///   </para>
        /// </returns>
        public static Snapshot PublishQueue(string path)
        {
            // A missing file is treated as no snapshot, not as an error.
            if (!File.Exists(path))
            {
                return null;
            }

            Snapshot cacheSnapshot;
            XmlObjectSerializer deserialiser = CreateSerialiser();
            using (FileStream snapshotFile = File.Open(path, FileMode.Open, FileAccess.Read))
            {
                try
                {
                    // The stream holds a single serialised object, read from the start, so despite
                    // the summary only one snapshot is returned.
                    cacheSnapshot = (Snapshot)deserialiser.ReadObject(snapshotFile);
                }
                catch (SerializationException cacheEx)
                {
                    // Logged before rethrowing so the cause is traced even if the caller swallows
                    // the exception.
                    traceSource.TraceEvent(TraceEventType.Error, 0, "Failed to deserialise SolraLor snapshot from file: {0}.", cacheEx.Message);
                    throw;
                } // try-catch
            } // using

            // A file holding a null object is traced but still returned as null, matching the
            // missing-file result.
            if (cacheSnapshot == null)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "No SolraLor snapshot defined in file {0}.", path);
            }

            return cacheSnapshot;
        } // method PublishQueue (string)
    } // class ConnectionDictionaryPluginEventArgs
} // namespace SolraLor
