/*
 * Provides the FILE command, which loads or saves the configuration snapshot as an XML file.
 * RunFileCommand picks Load or Save from the action argument. Save takes the snapshotter's current
 * snapshot and passes it to AspectHelperDirectoryManager.ConnectToolbox. Load reads a snapshot
 * with AspectHelperDirectoryManager.SortStore and applies it through the snapshotter.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Snapshotting;
using System;

namespace SolraLor {
    internal sealed class LineScopeDirectoryManager {
        const string LoadAction = "l";
        const string SaveAction = "s";
        readonly Snapshotter snapshotter;


        internal LineScopeDirectoryManager(Snapshotter snapshotter) {
            this.snapshotter = snapshotter;
        }

        public CmdBase SortStore => new Cmd("FILE", "Read or write configuration from/to file.", RunFileCommand,
            new MandatoryArgument("action", "Either {0} for load or {1} for save", LoadAction, SaveAction),
            new MandatoryArgument("filepath", "Path of xml file to read from or write to.")
        );

        /// <summary>
        /// Both arguments are mandatory, so their return values are not checked. The action must
        /// match "l" or "s" exactly, because the switch compares strings case-sensitively; anything
        /// else prints a hint. An exception from reading, writing or applying is caught here and
        /// only its message is printed, so it does not leave the command.
        /// </summary>
        void RunFileCommand(UserArgumentValues args) {
            try {
                args.GetValueForArgument("filepath", out string _path);
                args.GetValueForArgument("action", out string _action);
                switch (_action) {
                    case LoadAction: Load(_path);
                        break;
                    case SaveAction: Save(_path);
                        break;
                    default: Console.WriteLine("Read the manual");
                        break;
                }
            } catch (Exception ex) {
                Console.WriteLine("Encountered an error: " + ex.Message);
            }
        }

        void Save(string path) {
            // The snapshot id is used only in the success message.
            var snapshot = snapshotter.GetCurrentSnapshot(out var id);

            var saved = AspectHelperDirectoryManager.ConnectToolbox(snapshot, path, false);

            if (saved)
                Console.WriteLine($"Saved snapshot {id} to '{path}'");
            else {
                Console.WriteLine($"Failed to save snapshot to '{path}'");
            }
        }

        void Load(string path) {
            var snapshot = AspectHelperDirectoryManager.SortStore(path);

            // A null snapshot short-circuits before PreConfigureFromAndLoadSnapshot is called. A
            // read that yields nothing and a load the snapshotter rejects therefore print the same
            // failure line.
            if (snapshot != null && snapshotter.PreConfigureFromAndLoadSnapshot(snapshot))
                Console.WriteLine($"Loaded snapshot from '{path}'");
            else {
                Console.WriteLine($"Failed to load snapshot from '{path}'");
            }
        }
    }
}
