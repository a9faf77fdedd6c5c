/*
 * Defines the FILE command, which saves the Snapshotter's current snapshot to a file or loads a
 * snapshot from one. Execute dispatches on the action argument to Save or Load. Save passes the
 * current snapshot to IconSettingsPaneEditor.ConnectDevice and reports its index. Load obtains a
 * snapshot from IconSettingsPaneEditor.ExtractDrive and hands it to
 * PreConfigureFromAndLoadSnapshot. Results and exceptions are reported on the console.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.SolraLor.Snapshotting;

namespace SolraLor
{
    internal sealed class SnapshotFileCmd
    {
        /// <summary>
        /// Action codes are matched exactly and case-sensitively, so 'L' or 'save' falls to the
        /// default branch.
        /// </summary>
        private const string LoadAction = "l";
        private const string SaveAction = "s";
        private readonly Snapshotter snapshotter;

        internal SnapshotFileCmd(Snapshotter snapshotter)
        {
            this.snapshotter = snapshotter;
        }

        public CmdBase Command
        {
            get
            {
                // LoadAction and SaveAction are passed as the format arguments for the {0} and {1}
                // placeholders in the action description.
                return new Cmd(cmd: "FILE",
                               description: "Read or write configuration from/to file.",
                               cmdArgsDelegate: Execute,
                               arguments: new Argument[]
                               {
                                    new MandatoryArgument(argumentName: "action",
                                                          description: "Either {0} for load or {1} for save",
                                                          LoadAction,
                                                          SaveAction),
                                    new MandatoryArgument(argumentName: "filepath",
                                                          description: "Path of xml file to read from or write to.",
                                                          formatArgs: System.Array.Empty<object>())
                               });
            }
        }

        private void Execute(UserArgumentValues args)
        {
            try
            {
                // The bool results of both lookups are ignored; the switch on action decides what
                // runs, and any value other than the two codes only prints a message.
                args.GetValueForArgument(argumentName: "filepath",
                                         value: out string filePath);

                args.GetValueForArgument(argumentName: "action",
                                         value: out string action);

                switch (action)
                {
                    case LoadAction:
                        Load(filePath);
                        break;

                    case SaveAction:
                        Save(filePath);
                        break;

                    default:
                        System.Console.WriteLine("Read the manual");
                        break;
                }
            }
            catch (System.Exception e)
            {
                // Exceptions thrown by Load or Save, including those from the file helpers, are
                // reported here.
                System.Console.WriteLine("Encountered an error: " + e.Message);
            }
        }

        private void Save(string filePath)
        {
            Snapshot snapshot = snapshotter.GetCurrentSnapshot(snapshotIdx: out ulong snapshotIdx);

            // The boolean result of ConnectDevice decides which message is printed; snapshotIdx
            // identifies the snapshot that was written.
            if (IconSettingsPaneEditor.ConnectDevice(snapshot, filePath, false))
            {
                System.Console.WriteLine($"Saved snapshot {snapshotIdx} to {filePath}");
            }
            else
            {
                System.Console.WriteLine("Failed to save snapshot to '" + filePath + "'");
            }
        }

        private void Load(string filePath)
        {
            Snapshot snapshot = IconSettingsPaneEditor.ExtractDrive(filePath);

            // A null result from ExtractDrive short-circuits the condition, so
            // PreConfigureFromAndLoadSnapshot is never called with null. A null snapshot and a
            // false return both print the same failure message.
            if (snapshot is not null && snapshotter.PreConfigureFromAndLoadSnapshot(snapshot: snapshot))
            {
                System.Console.WriteLine("Loaded snapshot from '" + filePath + "'");
            }
            else
            {
                System.Console.WriteLine("Failed to load snapshot from '" + filePath + "'");
            }
        }
    }
}
