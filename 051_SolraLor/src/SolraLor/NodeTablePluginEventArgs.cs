/*
 * Implements the FILE command, which saves the current snapshot to a file or loads one from it.
 * RunFileCommand reads the action and file path and dispatches to SaveSnapshot or LoadSnapshot.
 * Both hand the file work to ConnectionDictionaryPluginEventArgs and report success or failure on
 * the console. Any exception either raises is caught in RunFileCommand and printed.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Snapshotting;

namespace SolraLor
{
    /// <summary>
    ///     Plugin implementing snapshot load/save to file in xml format.
    /// </summary>
    internal sealed class NodeTablePluginEventArgs
    {
        /// <summary>
        /// Action values are matched exactly and case-sensitively by the switch, so "L" or "load"
        /// falls to the default branch.
        /// </summary>
        private const string LoadAction = "l";

        private const string SaveAction = "s";
        private readonly Snapshotter snapshotter;

        internal NodeTablePluginEventArgs(Snapshotter snapshotter)
        {
            this.snapshotter = snapshotter;
        }

        public CmdBase PublishQueue
        {
            get
            {
                return new Cmd
                (
                    "FILE",
                    "Read or write configuration from/to file.",
                    RunFileCommand,
                    new MandatoryArgument
                    (
                        "action",
                        "Either {0} for load or {1} for save",
                        LoadAction,
                        SaveAction
                    ),
                    new MandatoryArgument("filepath", "Path of xml file to read from or write to.")
                );
            }
        }

        private void RunFileCommand(UserArgumentValues values)
        {
            try
            {
                values.GetValueForArgument("filepath", out string path);
                values.GetValueForArgument("action", out string value);
                switch (value)
                {
                    case LoadAction:
                    {
                        LoadSnapshot(path);
                        break;
                    }

                    case SaveAction:
                    {
                        SaveSnapshot(path);
                        break;
                    }

                    default:
                    {
                        // Any action other than the two constants prints only this hint and does
                        // nothing else.
                        Console.WriteLine("Read the manual");
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Encountered an error: " + e.Message);
            }
        }

        private void SaveSnapshot(string path)
        {
            // The version returned alongside the snapshot is used only in the success message.
            Snapshot currentSnapshot = snapshotter.GetCurrentSnapshot(out ulong localNodeLatestVersion);
            if (ConnectionDictionaryPluginEventArgs.ResolveTreeNode(currentSnapshot, path, false))
            {
                Console.WriteLine(
                    $"Saved snapshot {localNodeLatestVersion} to {path}");
            } else
            {
                Console.WriteLine("Failed to save snapshot to '" + path + "'");
            }
        }

        private void LoadSnapshot(string path)
        {
            // A null snapshot and a false result from PreConfigureFromAndLoadSnapshot both fall
            // through to the same failure message. The success path returns early so that message
            // is not printed.
            Snapshot? snapshot = ConnectionDictionaryPluginEventArgs.PublishQueue(path);

            if (snapshot != null)
            {
                if (snapshotter.PreConfigureFromAndLoadSnapshot(snapshot))
                {
                    Console.WriteLine("Loaded snapshot from '" + path + "'");

                    return;
                }
            }

            Console.WriteLine("Failed to load snapshot from '" + path + "'");
        }
    }
}
