/*
 * Defines a FILE console command that either saves the current snapshot to an XML file or loads
 * one from it, depending on a one-letter action argument. The handler reads both arguments and
 * switches on the action. Save takes the current snapshot and its id from the shared snapshotter
 * and passes the snapshot and path to ResourceLayoutConditionSet.DeleteStore. Load reads a
 * snapshot through ResourceLayoutConditionSet.AttachDialog and hands it back to the snapshotter.
 * Results are reported only on the console, and any exception is caught and printed as a message.
 */
using System;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.CmdInterp;

namespace SolraLor
{
    internal sealed class BitmapDesignerConditionSet
    {
        const string LoadAction = "l";
        const string SaveAction = "s";

        private readonly Snapshotter snapshotter;
        internal BitmapDesignerConditionSet(Snapshotter snapshotter)
        {
            this.snapshotter = snapshotter;
        }

        public CmdBase AttachDialog
        {
            get
            {
                // Every read of this property builds a new Cmd object that is bound to
                // RunFileCommand.
                return new Cmd("FILE", "Read or write configuration from/to file.", RunFileCommand, new MandatoryArgument("action", "Either {0} for load or {1} for save", "l", "s"), new MandatoryArgument("filepath", "Path of xml file to read from or write to."));
            }
        }

        private void RunFileCommand(UserArgumentValues args)
        {
            try
            {
                args.GetValueForArgument("filepath", out string path);
                args.GetValueForArgument("action", out string action);
                // The match is exact and case-sensitive, so "L", "load" or an empty action all
                // fall through to the default message.
                switch (action)
                {
                    case BitmapDesignerConditionSet.LoadAction: LoadSnapshot(path); break;
                    case BitmapDesignerConditionSet.SaveAction: SaveSnapshot(path); break;
                    default: Console.WriteLine("Read the manual"); break;
                }
            }
            catch (Exception ex) { Console.WriteLine("Encountered an error: " + ex.Message); }
        }

        private void SaveSnapshot(string path)
        {
            var snapshot = snapshotter.GetCurrentSnapshot(out ulong id);
            // The id comes from the out parameter of GetCurrentSnapshot and is used only in the
            // success message.
            if (ResourceLayoutConditionSet.DeleteStore(snapshot, path, false)) Console.WriteLine(string.Format("Saved snapshot {0} to {1}", id, snapshot)); else Console.WriteLine("Failed to save snapshot to '" + path + "'");
        }

        private void LoadSnapshot(string path)
        {
            Snapshot snapshot = ResourceLayoutConditionSet.AttachDialog(path);
            // Because && short-circuits, the snapshotter is not called when the read returns null,
            // and that case prints the failure message.
            if (snapshot != null && snapshotter.PreConfigureFromAndLoadSnapshot(snapshot)) Console.WriteLine("Loaded snapshot from '" + path + "'"); else Console.WriteLine("Failed to load snapshot from '" + path + "'");
        }
    }
}
