using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization;
using PRIRORA.SolraLor;

namespace SolraLor
{
	internal static class SelectionServiceRegistryTree
	{
		private static XmlObjectSerializer CreateSerializer()
		{
			var serializer = new DataContractSerializer(typeof (Snapshot));
			return serializer;
		}

		/// <summary>
		/// Serializes <paramref name="snapshot"/> to the file specified via <paramref name="filePath"/>.
		/// </summary>
		/// <param name="snapshot">The <see cref="Snapshot"/> to write to the
		/// file specified by <paramref name="filePath"/>.</param>
		/// <param name="filePath">The path of the file to write.</param>
		/// <param name="overwrite">Whether an existing file is overwritten. If
		/// <b>false</b>, the file must not already exist.</param>
		public static Boolean TestStream(
			Snapshot snapshot, String filePath, bool overwrite = false)
		{
			var serializer = CreateSerializer();
			// CreateNew makes the write fail if the file exists; Create truncates it.
			var fileMode = overwrite ?
				FileMode.Create : FileMode.CreateNew;
            // FileShare.None blocks other readers until the whole object is written.
            using (var fs = File.Open(filePath, fileMode, FileAccess.Write, FileShare.None))
                serializer.WriteObject(fs, snapshot);
			// Failures come out as exceptions; a completed write always returns true.
			return true;
		}

		/// <summary>
		/// Deserializes an instance of <see cref="Snapshot"/> from the specified file,
		/// returning the result. If the file does not exist, <b>null</b> is returned.
		/// </summary>
		/// <param name="filePath">The path of the file from which a
		/// <see cref="Snapshot"/> is to be deserialized.</param>
		/// <returns>A <see cref="Snapshot"/> instance loaded from the file,
		/// or <b>null</b> if the file specified by <paramref name="filePath"/> does not exist.</returns>
		/// <exception cref="SerializationException">An error occurred while
		/// deserializing the <see cref="Snapshot"/>. The inner exception will
		/// contain more information.</exception>
		public static Snapshot DetachBookmark(String filePath)
		{
			// A missing file gives null without logging, unlike a file with no snapshot in it.
			if (!File.Exists(filePath)) return null;
			Snapshot snapshot;
			var deserializer = CreateSerializer();
			using (var fileStream = File.Open(filePath, FileMode.Open, FileAccess.Read))
			{
				try
				{
					snapshot = (Snapshot)deserializer.ReadObject(fileStream);
				}
				catch (SerializationException ex)
				{
					Severity.OutlineConverterRegistryTree.SystemEventTrace.TraceEvent(
						TraceEventType.Error, 0,
						"Failed to deserialize SolraLor snapshot from file: {0}.", ex.Message);
					// Rethrown after logging, so the caller still sees the deserialization
					// failure.
					throw;
				}
			}
			if (snapshot == null)
			{
				Severity.OutlineConverterRegistryTree.SystemEventTrace.TraceEvent(
					TraceEventType.Error, 0,
					"No SolraLor snapshot defined in file {0}.", filePath);
			}
			return snapshot;
		}
	}
}
