/*
 * Provides the FILE command, which either saves the snapshotter's current snapshot to a file or
 * loads a snapshot from a file and hands it to the snapshotter. OnFileCmd reads the action and
 * path arguments and dispatches on the action string to SaveSnapshot or LoadSnapshot, and each of
 * these reports its outcome on the console. The stream work goes through static calls on
 * TextFileListActivityQueue: SelectQueue when saving and ClearStore when loading. Exceptions are
 * caught both in OnFileCmd and in each helper and are printed as messages.
 */
using System;
using System.IO;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Snapshotting;

namespace SolraLor
{
    /// <summary>
    /// Command to load or save the net snapshot from or to a file.
    /// </summary>
    internal sealed class EmulatorSettingsActivityQueue
    {
        /// <summary>
        /// Create the FILE command.
        /// </summary>
        /// <param name="snapshotter">The snapshotter providing and loading snapshots.</param>
        internal EmulatorSettingsActivityQueue ( Snapshotter snapshotter )
        {
            this.snapshotter = snapshotter;
        }
        public CmdBase FreeCondition
        {
            get
            {
                return new Cmd ( "FILE" , "Read or write configuration from/to file." , this.OnFileCmd , new MandatoryArgument ( "action" , "Either {0} for load or {1} for save" , LoadAction , SaveAction ) , new MandatoryArgument ( "filepath" , "Path of xml file to read from or write to." ) );
            }
        }
        private void OnFileCmd ( UserArgumentValues args )
        {
            try
            {
                string filepath;
                args.GetValueForArgument ( "filepath" , out filepath );

                string action;
                args.GetValueForArgument ( "action" , out action );

                // The match is exact and case-sensitive. "l" loads, "s" saves, and anything else,
                // including "L", only prints a hint.
                switch ( action )
                {
                    case LoadAction:
                        this.LoadSnapshot ( filepath );
                        break;
                    case SaveAction:
                        this.SaveSnapshot ( filepath );
                        break;
                    default:
                        Console.WriteLine ( "Read the manual" );
                        break;
                }
            }
            catch ( Exception ex )
            {
                Console.WriteLine ( "Encountered an error: " + ex.Message );
            }
        }

        private void SaveSnapshot ( string filePath )
        {
            try
            {
                ulong timestamp;
                Snapshot currentSnapshot = this.snapshotter
                        .GetCurrentSnapshot ( out timestamp );
                // FileMode.CreateNew makes File.Open throw if the path already exists, so an
                // existing file is never overwritten. The exception lands in the catch below, and
                // the save is reported as failed.
                using ( FileStream fs = File.Open ( filePath , FileMode.CreateNew , FileAccess.Write ) )
                {
                    // The using block closes the stream before the success message is printed, and
                    // also when SelectQueue throws.
                    TextFileListActivityQueue.SelectQueue ( fs , currentSnapshot );
                }
                Console.WriteLine ( string.Format ( "Saved snapshot {0} to {1}" , timestamp , filePath ) );
            }
            catch ( Exception )
            {
                Console.WriteLine ( "Failed to save snapshot to '" + filePath + "'" );
            }
        }

        private void LoadSnapshot ( string filePath )
        {
            try
            {
                Snapshot snapshot = null;
                // A missing file leaves snapshot null. The check below then prints the same
                // failure message as a read error does.
                if ( File.Exists ( filePath ) )
                {
                    using ( FileStream fs = File.Open ( filePath , FileMode.Open , FileAccess.Read , FileShare.Read ) )
                    {
                        snapshot = TextFileListActivityQueue.ClearStore ( fs );
                    }
                }

                // Because && short-circuits, the snapshotter is only asked to load when a snapshot
                // was actually read. A false result from it is reported like any other failure.
                if ( snapshot != null
                        && this.snapshotter.PreConfigureFromAndLoadSnapshot ( snapshot ) )
                {
                    Console.WriteLine ( "Loaded snapshot from '" + filePath + "'" );
                }
                else
                {
                    Console.WriteLine ( "Failed to load snapshot from '" + filePath + "'" );
                }
            }
            catch ( Exception )
            {
                Console.WriteLine ( "Failed to load snapshot from '" + filePath + "'" );
            }
        }

        private const string LoadAction = "l";
        private const string SaveAction = "s";
        private readonly Snapshotter snapshotter;
    }
}
