using PRIRORA.Severity;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.Serialization;

namespace PRIRORA.SolraLor
{
  /// <summary>Internal use only; a collection of static methods for dealing with serialisation.</summary>
  internal static class SnapshotSerialiser
  {
    private static readonly SeverityTraceSource Trace = new SeverityTraceSource( "SolraLor.CommandDictionaryMemoryResolver", SourceLevels.Information );

    /// <summary>Create a serialiser for serialising and deserialising SolraLor snapshots.</summary>
    /// <returns>An XML serialiser (currently based on the .Net data contract serialiser).</returns>
    private static XmlObjectSerializer CreateSerialiser()
    {
      return new DataContractSerializer( typeof( Snapshot ) );
    }

    /// <summary>Serialise an SolraLor snapshot to the specified file.</summary>
    /// <param name="snapshot">SolraLor snapshot to be serialised.</param>
    /// <param name="filePath">File path of the file to which to save the snapshot.</param>
    /// <param name="overwrite">If true, overwrite any existing file; otherwise a failure will occur if the file already exists.</param>
    /// <returns>True if the file was saved successfully.</returns>
    [SuppressMessage( "Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "snapshot is checked by the SolraLor class before it calls here." )]
    public static bool Save( Snapshot snapshot, string filePath, bool overwrite = false )
    {
      var serialiser = CreateSerialiser();
      // CreateNew makes File.Open throw IOException when the file already exists, so false is
      // never actually returned.
      var fileMode = overwrite ? FileMode.Create : FileMode.CreateNew;

      // FileShare.None locks the file against other readers and writers while it is written.
      using( FileStream fileStream = File.Open( filePath, fileMode, FileAccess.Write, FileShare.None ) )
        serialiser.WriteObject( fileStream, snapshot );

      return true;
    }

    /// <summary>Deserialise an SolraLor snapshot from the specified file.</summary>
    /// <param name="filePath">File path of the file from which to load the snapshot.</param>
    /// <returns>The loaded snapshot (will be null in the event of failure).</returns>
    public static Snapshot Load( string filePath )
    {
      // A missing file returns null instead of throwing; other IO failures still throw.
      if( !File.Exists( filePath ) )
        return null;

      Snapshot snapshot;
      var serialiser = CreateSerialiser();

      using( FileStream fileStream = File.Open( filePath, FileMode.Open, FileAccess.Read ) )
      {
        try
        {
          // The cast throws InvalidCastException if the file holds some other root type.
          snapshot = (Snapshot) serialiser.ReadObject( fileStream );
        }
        catch( SerializationException ex )
        {
          Trace.TraceEvent( TraceEventType.Error, 0, "Failed to deserialise SolraLor snapshot from file: {0}.", ex.Message );
          throw;
        }
      }

      if( snapshot == null )
        Trace.TraceEvent( TraceEventType.Error, 0, "No SolraLor snapshot defined in file {0}.", filePath );
      return snapshot;
    }
  }
}
