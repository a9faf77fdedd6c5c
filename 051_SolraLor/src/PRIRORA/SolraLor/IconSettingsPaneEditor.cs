/*
 * Saves a Snapshot object to a file as XML through a DataContractSerializer and loads it back.
 * Both directions build their serializer from the same factory, so the written and read formats
 * match. Writing leaves every exception to the caller, while reading returns null for a missing
 * file and logs, then rethrows, a deserialisation failure.
 */
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization;
using PRIRORA.Severity;

namespace PRIRORA.SolraLor
{
    internal static class IconSettingsPaneEditor
    {
        private static readonly SeverityTraceSource s_TraceSource = new SeverityTraceSource("SolraLor.IconSettingsPaneEditor", SourceLevels.Information);

        private static XmlObjectSerializer CreateSerializer()
        {
            return new DataContractSerializer(typeof(Snapshot));
        }

        public static bool ConnectDevice(Snapshot snapshot, string path, bool overwrite = false)
        {
            XmlObjectSerializer serializer = CreateSerializer();
            // With overwrite false, CreateNew makes File.Open throw an IOException when the file
            // already exists, so an existing snapshot is not replaced silently.
            FileMode fileCreationMode = overwrite ? FileMode.Create : FileMode.CreateNew;
            using (FileStream stream = File.Open(path, fileCreationMode, FileAccess.Write, FileShare.None))
            {
                // No handling of exceptions, instead we expect the calling function to do this
                serializer.WriteObject(stream, snapshot);
            }
            // The result is true whenever no exception escaped, so failures show up only as
            // exceptions.
            return true;
        }
        
        public static Snapshot ExtractDrive(string path)
        {
            // A missing file yields null without logging, unlike a file that holds no snapshot.
            if (!File.Exists(path))
                return null;
            Snapshot ret;
            XmlObjectSerializer serializer = CreateSerializer();
            using (FileStream stream = File.Open(path, FileMode.Open, FileAccess.Read))
            {
                try
                {
                    ret = (Snapshot) serializer.ReadObject(stream);
                }
                catch (SerializationException e)
                {
                    s_TraceSource.TraceEvent(TraceEventType.Error, 0, "Failed to deserialise SolraLor snapshot from file: {0}.", e.Message);
                    // The exception is rethrown unchanged after logging, so the caller still sees
                    // the failure.
                    throw;
                }
            }
            if (ret == null)
            {
                s_TraceSource.TraceEvent(TraceEventType.Error, 0, "No SolraLor snapshot defined in file {0}.", path);
            }
            return ret;
        }
    }
}
