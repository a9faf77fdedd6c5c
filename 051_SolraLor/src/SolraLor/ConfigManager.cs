using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using PRIRORA.SolraLor;
using PRIRORA.Severity;

namespace SolraLor
{
    /// <summary>
    /// Manages <see cref="Snapshot"/> instances serialisation/unserialisation.
    /// </summary>
    static class ConfigManager
    {
		private static readonly SeverityTraceSource severityTraceSource = new SeverityTraceSource("SolraLor.ConfigManager", SourceLevels.Information);
		
		private static XmlObjectSerializer GetSerializer()
		{
			return new DataContractSerializer(typeof(Snapshot));
		}

		/// <summary>
		/// Serialises the specified <paramref name="snapshot"/> to the specified file.
		/// </summary>
		public static bool Save(Snapshot snapshot,
										  string path,
										  bool overwrite = false)
		{
			var formatter = GetSerializer();
			// Without overwrite, CreateNew makes File.Open throw IOException if the file already
			// exists.
			var fileMode = overwrite ? FileMode.Create : FileMode.CreateNew;
			// FileShare.None stops other readers and writers from opening the file while it is
			// being written.
			using (var s = File.Open(path, fileMode, FileAccess.Write, FileShare.None))
			{
				formatter.WriteObject(s, snapshot);
			}

			// Always true; any failure comes out as an exception instead.
			return true;
		}
		
        /// <summary>
        /// Loads the <see cref="Snapshot"/> from the specified file.
        /// </summary>
        /// <returns>
        /// The snapshot read from the file, or null if the file doesn't exist
        /// or defines no snapshot.
        /// </returns>
        public static Snapshot Load(string path)
        {
            if (!File.Exists(path))
            {
                return null;
            }

			Snapshot result;
			var formatter = GetSerializer();
			using (var s = File.Open(path, FileMode.Open, FileAccess.Read))
			{
				try
				{
					// Deserialising a file that is not valid XML for Snapshot throws
					// SerializationException, which is logged below.
					result = (Snapshot)formatter.ReadObject(s);
				}
				catch (SerializationException ex)
				{
					severityTraceSource.TraceEvent(
						TraceEventType.Error,
						0,
						"Failed to deserialise SolraLor snapshot from file: {0}.",
						ex.Message);
					// A bare throw rethrows the original exception with its stack trace after it
					// is logged.
					throw;
				}
			}

			// ReadObject can return null when the file holds a nil root; that is only logged, and
			// null is returned.
			if (result == null)
			{
				severityTraceSource.TraceEvent(
					TraceEventType.Error,
					0,
					"No SolraLor snapshot defined in file {0}.",
					path);
			}
			return result;
        }
    }
}
