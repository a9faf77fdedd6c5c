/*
 * Registers a snapshotting command that saves the current snapshot to an XML file or loads one
 * from it, chosen by an action argument of "l" or "s". ExecuteFile reads both arguments and
 * dispatches to LoadSnapshot or SaveSnapshot, and each of these reports success or failure on the
 * console. The snapshotter supplied through MEF is the source for saves and the target for loads.
 */
using System;
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Snapshotting;

namespace SolraLor
{
    [Export(typeof(PRIRORA.SolraLor.Diagnostics.Snapshotting.SnapshottingCommand))]
    internal sealed class SnapshotFileCommand : PRIRORA.SolraLor.Diagnostics.Snapshotting.SnapshottingCommand
    {
        [ImportingConstructor]
        private SnapshotFileCommand(Snapshotter snapshotter) { this.snapshotter = snapshotter; }

        public override CmdBase Cmd
        {
            get
            {
                return new Cmd("FILE", "Read or write configuration from/to file.", ExecuteFile,
                               new MandatoryArgument("action", "Either {0} for load or {1} for save", 
                                                     ActionLoad, ActionSave),
                               new MandatoryArgument("filepath", "Path of xml file to read from or write to."));
            }
        }

        private void ExecuteFile(UserArgumentValues args)
        {
            // Any exception from reading arguments, loading or saving is caught and only its
            // message is printed, so a bad file never escapes the command.
            try
            {
                string filePath;
                args.GetValueForArgument("filepath", out filePath);
                string action;
                args.GetValueForArgument("action", out action);
                
                // Matching is exact and case-sensitive: "l" loads, "s" saves, and anything else,
                // including "L" or a null action, falls to the default branch.
                switch (action)
                {
                    case ActionLoad:
                        LoadSnapshot(filePath);
                        break;

                    case ActionSave:
                        SaveSnapshot(filePath);
                        break;

                    default:
                        Console.WriteLine("Read the manual");
                        break;
                }
            }
            catch (Exception e) { Console.WriteLine("Encountered an error: {0}", e.Message); }
        }

        
        private void SaveSnapshot(string filePath)
        {
            ulong snapshotId;
            // snapshotId is filled in by the call and is used only in the success message.
            var snapshot = this.snapshotter.GetCurrentSnapshot(out snapshotId);
            
            if (CommandDictionaryMemoryResolver.LoadEditor(snapshot, filePath))
            {
                Console.WriteLine("Saved snapshot {0} to {1}", snapshotId, filePath);
            }
            else
            {
                Console.WriteLine("Failed to save snapshot to '" + filePath + "'");
            }
        }

        
        private void LoadSnapshot(string filePath)
        {
            var snapshot = CommandDictionaryMemoryResolver.CopyResource(filePath);
            // The null check short-circuits, so the snapshotter is never handed a snapshot that
            // failed to read.
            if (snapshot != null && this.snapshotter.PreConfigureFromAndLoadSnapshot(snapshot))
            {
                Console.WriteLine("Loaded snapshot from '" + filePath + "'");
            }
            else
            {
                Console.WriteLine("Failed to load snapshot from '" + filePath + "'");
            }
        }
        
        private readonly Snapshotter snapshotter;
        
        private const string ActionLoad = "l";
        private const string ActionSave = "s";
    }
}
