/*
 * Saves a Snapshot to a file as XML through DataContractSerializer and loads it back. Loading
 * returns null for a missing file. It traces, then rethrows, a deserialisation failure. It also
 * traces a null result before returning it.
 */
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization;
using PRIRORA.SolraLor;
using PRIRORA.Severity;

namespace SolraLor
{
	internal static class ResourceLayoutConditionSet
	{
		private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("SolraLor.ResourceLayoutConditionSet", SourceLevels.Information);

		static private XmlObjectSerializer CreateSerializer()
		{
			return new DataContractSerializer(typeof(Snapshot));
		}

		public static bool DeleteStore(Snapshot snapshot, string path,
			bool overwrite = false)
		{
			var serializer = CreateSerializer();

			// CreateNew makes File.Open throw IOException if the file already exists, while Create
			// truncates the existing file.
			FileMode fileMode = overwrite ? FileMode.Create : FileMode.CreateNew;
			using (var stm = File.Open(path, fileMode, FileAccess.Write, FileShare.None))
			{
				serializer.WriteObject(stm, snapshot);
			}
			// True is the only value returned; any write failure surfaces as an exception instead.
			return true;
		}

		public static Snapshot AttachDialog(string path)
		{
			if (!File.Exists(path))
			{
				return null;
			}
			var serializer = CreateSerializer();
			Snapshot obj;
			using (var stm = File.Open(path, FileMode.Open, FileAccess.Read))
			{
				try
				{
					obj = (Snapshot)serializer.ReadObject(stm);
				}
				catch (SerializationException se)
				{
					traceSource.TraceEvent(TraceEventType.Error, 0,
						"Failed to deserialise SolraLor snapshot from file: {0}.", se.Message);
					// A bare throw keeps the original stack trace after the error is logged.
					throw;
				}
			}
			if (obj == null)
			{
				traceSource.TraceEvent(TraceEventType.Error, 0,
					"No SolraLor snapshot defined in file {0}.", path);
			}
			return obj;
		}
	}
}
