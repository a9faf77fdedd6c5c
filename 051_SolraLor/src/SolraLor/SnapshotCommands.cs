/*
 * Reads and writes snapshots as XML files through a single FILE command. The action argument picks
 * the direction: "l" parses the file and hands the snapshot to the snapshotter to preconfigure and
 * load it, and "s" takes the current snapshot and writes it to the path. Results and any exception
 * message are written to the console.
 */
using System;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;

namespace SolraLor
{
	/// <summary>
	/// Commands provider for snapshot commands.
	/// </summary>
	internal sealed class SnapshotCommands
	{
		private const string LoadAction = "l";
		private const string SaveAction = "s";

		/// <summary>
		/// Snapshotter instance.
		/// </summary>
		private readonly Snapshotter _snapshotter;

		internal SnapshotCommands( Snapshotter snapshotter )
		{
			_snapshotter = snapshotter;
		}

		/// <summary>
		/// Command to write the current snapshot to and read a snapshot from file.
		/// </summary>
		public CmdBase FileCommand
		{
			get { return new Cmd( "FILE", "Read or write configuration from/to file.", RunFileCommand, new MandatoryArgument( "action", "Either {0} for load or {1} for save", LoadAction, SaveAction ), new MandatoryArgument( "filepath", "Path of xml file to read from or write to." ) ); }
		}

		/// <summary>
		/// Action the command.
		/// </summary>
		private void RunFileCommand( UserArgumentValues args )
		{
			try {
				string path, action;
				// Both arguments are mandatory in the command definition. The switch is
				// case-sensitive, so any action text other than the two constants, including "L"
				// or "S", reaches the default branch.
				args.GetValueForArgument( "filepath", out path );
				args.GetValueForArgument( "action", out action );
				switch( action ) {
					case LoadAction:
						Load( path );
						break;
					case SaveAction:
						Save( path );
						break;
					default:
						Console.WriteLine( "Read the manual" );
						break;
				}
			} catch( Exception e ) {
				Console.WriteLine( "Encountered an error: " + e.Message );
			}
		}

		private void Save( string path )
		{
			ulong snapshotId;
			var snapshot = _snapshotter.GetCurrentSnapshot( out snapshotId );
			// The snapshot id returned by the same call is echoed in the success message, so the
			// saved state can be identified.
			if( ConditionCollectionDatabaseEditor.EnableQueue( snapshot, path, false ) ) {
				Console.WriteLine( string.Format( "Saved snapshot {0} to {1}", snapshotId, path ) );
			} else {
				Console.WriteLine( "Failed to save snapshot to '" + path + "'" );
			}
		}

		private void Load( string path )
		{
			// A null parse result and a refused load print the same failure message.
			var snapshot = ConditionCollectionDatabaseEditor.InsertXmlFile( path );
			if( snapshot != null ) {
				if( _snapshotter.PreConfigureFromAndLoadSnapshot( snapshot ) ) {
					Console.WriteLine( "Loaded snapshot from '" + path + "'" );
				} else {
					Console.WriteLine( "Failed to load snapshot from '" + path + "'" );
				}
			} else {
				Console.WriteLine( "Failed to load snapshot from '" + path + "'" );
			}
		}
	}
}
