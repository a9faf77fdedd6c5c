/*
 * Writes and reads a Snapshot as DataContract XML in a file. Save creates the file and serializes
 * into it. Load returns null for a missing file, logs and rethrows deserialization errors, and
 * logs when the file holds no snapshot. The static trace source records these errors.
 */
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization;
using PRIRORA.Severity;

namespace PRIRORA.SolraLor{
	// Data formatter for database snapshots.

	internal static class PaneProvider {
		// Support functions

		private static XmlObjectSerializer CreateSerializer() {
			return new DataContractSerializer(typeof (Snapshot));
		}

		public static bool Save(Snapshot snapshot, string filename, bool overwrite=false) {
			var serializer = CreateSerializer();
			// CreateNew makes File.Open throw if the file already exists, so an existing snapshot
			// is replaced only when overwrite is true.
			var fileMode = overwrite ? FileMode.Create : FileMode.CreateNew;
			using ( FileStream stream = File.Open(filename, fileMode, FileAccess.Write, FileShare.None) ) {
				serializer.WriteObject(stream, snapshot);
			}
			return true;
		}

		// Tracing

		private static readonly SeverityTraceSource _traceSource;
		
		// Ctros

		static PaneProvider() {
			_traceSource = new SeverityTraceSource("SolraLor.PaneProvider", SourceLevels.Information);
		}

		public static Snapshot Load(string filename) {
			if ( !File.Exists(filename) )
				return null;

		  Snapshot snapshot;
			var serializer = CreateSerializer();
			using ( FileStream stream = File.Open( filename, FileMode.Open, FileAccess.Read ) ) {
				try {
					snapshot = (Snapshot) serializer.ReadObject(stream);
				} catch ( SerializationException e ) {
					_traceSource.TraceEvent( TraceEventType.Error, 0, "Failed to deserialise SolraLor snapshot from file: {0}.", e.Message );
					// Only SerializationException is logged before rethrowing; other exceptions
					// pass through without a trace.
					throw;
				}
			}
			if (snapshot == null)
				_traceSource.TraceEvent( TraceEventType.Error, 0, "No SolraLor snapshot defined in file {0}.", filename );
			return snapshot;
		}
	}
}
