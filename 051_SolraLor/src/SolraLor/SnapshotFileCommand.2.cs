/*
 * Implements the FILE snapshotting command, which saves the current configuration snapshot to an
 * XML file or loads one from it, chosen by a one-letter action argument. Execute reads both
 * arguments and dispatches to Save or Load, and any exception from either path is caught there and
 * printed.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Diagnostics.Snapshotting;
using PRIRORA.SolraLor.Snapshotting;
using System;
using System.ComponentModel.Composition;

namespace SolraLor
{
    [Export(typeof(SnapshottingCommand))]
    sealed class SnapshotFileCommand : SnapshottingCommand
    {
        const string LoadAction = "l";
        const string SaveAction = "s";

        readonly Snapshotter m_snapshotter;


        [ImportingConstructor]
        SnapshotFileCommand(Snapshotter snapshotter)
        {
            m_snapshotter = snapshotter;
        }

        public override CmdBase Cmd
        {
            get
            {
                // The action help text is given LoadAction and SaveAction, so it names the same
                // letters that Execute compares against.
                return new Cmd("FILE", "Read or write configuration from/to file.", Execute,
                    new MandatoryArgument("action", "Either {0} for load or {1} for save", LoadAction, SaveAction),
                    new MandatoryArgument("filepath", "Path of xml file to read from or write to."));
            }
        }

        void Execute(UserArgumentValues args)
        {
            try
            {
                string filepath; args.GetValueForArgument("filepath", out filepath);
                string action; args.GetValueForArgument("action", out action);

                // Matching is exact and case-sensitive: only "l" or "s" are accepted, and any
                // other value, including a null left by an unread argument, falls to the default
                // message.
                switch (action)
                {
                    case SaveAction:
                        Save(filepath);
                        break;
                    case LoadAction:
                        Load(filepath);
                        break;
                    default:
                        Console.WriteLine("Read the manual");
                        break;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Encountered an error: {0}", e.Message);
            }
        }

        void Save(string filepath)
        {
            ulong networkVersion;
            // The snapshot and its network version come from one call, so the printed version
            // belongs to the snapshot being saved.
            Snapshot snapshot = m_snapshotter.GetCurrentSnapshot(out networkVersion);
            if (SnapshotSerialiser.Save(snapshot, filepath))
            {
                Console.WriteLine("Saved snapshot {0} to {1}", networkVersion, filepath);
            }
            else
            {
                Console.WriteLine("Failed to save snapshot to '" + filepath + "'");
            }
        }

        void Load(string filepath)
        {
            Snapshot snapshot = SnapshotSerialiser.Load(filepath);
            // A null result from Load short-circuits before PreConfigureFromAndLoadSnapshot is
            // called, so an unreadable file and a snapshot the snapshotter rejects print the same
            // failure message.
            if (snapshot != null && m_snapshotter.PreConfigureFromAndLoadSnapshot(snapshot))
            {
                Console.WriteLine("Loaded snapshot from '" + filepath + "'");
            }
            else
            {
                Console.WriteLine("Failed to load snapshot from '" + filepath + "'");
            }
        }
    }
}
