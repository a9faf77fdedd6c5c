/*
 * Exposes a FILE console command that saves the snapshotter's current snapshot to an XML file or
 * loads one back and applies it. HandleFile picks the direction from the action argument and
 * routes to SaveSnapshot or LoadSnapshot. Both of these go through ImageDictionarySymbolSite for
 * the file work and report success or failure on the console.
 */
using System;
using System.IO;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Snapshotting;

namespace SolraLor
{
    internal sealed class DomainTokenSymbolSite
    {
        private const string LoadAction = "l";
        private const string SaveAction = "s";

        private readonly Snapshotter     snapshotter;

        internal DomainTokenSymbolSite(Snapshotter snapshotter)
        {
            this.snapshotter = snapshotter;
        }

        public CmdBase RebuildPath =>
            new Cmd("FILE",
                    "Read or write configuration from/to file.",
                    HandleFile,
                    new MandatoryArgument("action", "Either {0} for load or {1} for save", LoadAction, SaveAction),
                    new MandatoryArgument("filepath", "Path of xml file to read from or write to."));


        private void HandleFile(UserArgumentValues args)
        {
            try
            {
                // The boolean results are ignored, and the switch below decides what happens with
                // whatever action value came back.
                args.GetValueForArgument("filepath", out string filepath);
                args.GetValueForArgument("action", out string action);

                // Matching is exact and case-sensitive, so only a lowercase l or s is accepted.
                // Anything else prints a hint.
                switch(action)
                {
                    case LoadAction:
                        LoadSnapshot(filepath);

                        break;

                    case SaveAction:
                        SaveSnapshot(filepath);

                        break;

                    default:
                        Console.WriteLine("Read the manual");

                        break;
                }
            }
            catch(Exception e)
            {
                // This catches exceptions from both the load path and the save path, so file
                // errors are reported rather than thrown.
                Console.WriteLine("Encountered an error: " + e.Message);
            }
        }

        private void SaveSnapshot(string filepath)
        {
            Snapshot snapshot =  snapshotter.GetCurrentSnapshot(out ulong id);

            if(ImageDictionarySymbolSite.ChangeMemory(snapshot, filepath, false))
                Console.WriteLine($"Saved snapshot {id} to {filepath}");
            else
                Console.WriteLine($"Failed to save snapshot to '{filepath}'");
        }

        private void LoadSnapshot(string filepath)
        {
            Snapshot snapshot = ImageDictionarySymbolSite.RebuildPath(filepath);

            // The null check short-circuits, so a file that could not be read never reaches the
            // snapshotter.
            if( snapshot != null &&
                snapshotter.PreConfigureFromAndLoadSnapshot(snapshot))
                Console.WriteLine($"Loaded snapshot from '{filepath}'");
            else
                Console.WriteLine($"Failed to load snapshot from '{filepath}'");
        }
    }
}
