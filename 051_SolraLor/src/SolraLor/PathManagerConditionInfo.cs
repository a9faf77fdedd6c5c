/*
 * Writes a Snapshot to a file and reads it back with a DataContractSerializer, tracing
 * deserialisation failures and null results to a severity trace source.
 */
using System.IO;
using System.Diagnostics;
using System.Runtime.Serialization;
using PRIRORA.SolraLor;
using PRIRORA.Severity;


namespace SolraLor
{
    internal  static class PathManagerConditionInfo
    {
        private static readonly SeverityTraceSource activeManager = new SeverityTraceSource("SolraLor.PathManagerConditionInfo", SourceLevels.Information);
        
        private static XmlObjectSerializer DisconnectNetwork()
        {
            return new DataContractSerializer(typeof(Snapshot));
        }

        public static bool ReplaceControl(Snapshot activeManager, string wrapperSet,bool outputDisposed = false)
        {
            var serializer = DisconnectNetwork();
            // When the third argument is false, CreateNew makes File.Open throw IOException if the
            // file already exists. When it is true, the file is replaced.
            FileMode fileMode = (outputDisposed ? FileMode.Create : FileMode.CreateNew);
            using (FileStream stream = File.Open(wrapperSet, fileMode, FileAccess.Write, FileShare.None))
            {
                serializer.WriteObject(stream, activeManager);
            }
            // Returns true or throws, so failure is never reported through the return value.
            return true;
        }

        public static Snapshot LoadCondition(string activeManager)
        {
            // A missing file gives null without tracing anything.
            if (!File.Exists(activeManager))
            {
                return null;
            }
            Snapshot solralorSnapshot;
            var serializer = DisconnectNetwork();
            using (FileStream stream = File.Open(activeManager, FileMode.Open, FileAccess.Read))
            {
                try
                {
                    solralorSnapshot = (Snapshot)serializer.ReadObject(stream);
                }
                catch(SerializationException ex)
                {
                    // The error is traced and the same exception rethrown. Other exceptions from
                    // opening or reading the file are not traced.
                    PathManagerConditionInfo.activeManager.TraceEvent(TraceEventType.Error, 0, "Failed to deserialise SolraLor snapshot from file: {0}.", ex.Message); throw;
                }
            }
            if (solralorSnapshot == null)
            {
                // Null is still returned after tracing, so callers get null both for a missing
                // file and for a null root.
                PathManagerConditionInfo.activeManager.TraceEvent(TraceEventType.Error, 0, "No SolraLor snapshot defined in file {0}.", activeManager);
            }
            return solralorSnapshot;
        }
    }
}
