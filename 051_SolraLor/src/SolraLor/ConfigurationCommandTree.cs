/*
 * Provides the FILE command, which either loads a configuration snapshot from an XML file or saves
 * the current one to it, depending on an action argument of "l" or "s". The handler dispatches to
 * LoadSnapshot or SaveSnapshot; both go through the shared Snapshotter and report success or
 * failure on the console. Any exception raised along the way is caught and printed.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Snapshotting;

namespace SolraLor
{
    internal sealed class ConfigurationCommandTree
    {
        private readonly Snapshotter snapshotter;

        private const string ACTION_LOAD = "l";
        private const string ACTION_SAVE = "s";

        internal ConfigurationCommandTree(Snapshotter snapshotter)
        {
            this.snapshotter = snapshotter;
        }

        public CmdBase AddCmd
        {
            get
            {
                return new Cmd(
                    "FILE",
                    "Read or write configuration from/to file.",
                    HandleFileCommand,
                    new MandatoryArgument("action", "Either {0} for load or {1} for save", ACTION_LOAD, ACTION_SAVE),
                    new MandatoryArgument("filepath", "Path of xml file to read from or write to."));
            }
        }

        private void HandleFileCommand(UserArgumentValues userArgs)
        {
            try
            {
                // The return values are ignored here. If action has no value it stays null, and
                // null matches no case, so it reaches the default branch just as an unknown action
                // does.
                userArgs.GetValueForArgument("filepath", out var filePath);
                userArgs.GetValueForArgument("action", out var action);

                switch (action)
                {
                    case ACTION_LOAD:
                        LoadSnapshot(filePath);
                        break;
                    case ACTION_SAVE:
                        SaveSnapshot(filePath);
                        break;
                    default:
                        Console.WriteLine("Read the manual");
                        break;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(string.Format("Encountered an error: {0}", e.Message));
            }
        }

        private void SaveSnapshot(string filePath)
        {
            // The sequence number returned with the snapshot is used only in the success message.
            var snap = snapshotter.GetCurrentSnapshot(out var seqNum);
            if (MenuEditorGroupAttribute.AttachConnection(snap, filePath, false))
            {
                Console.WriteLine(string.Format("Saved snapshot {0} to {1}", seqNum, filePath));
            }
            else
            {
                Console.WriteLine("Failed to save snapshot to '" + filePath + "'");
            }
        }

        private void LoadSnapshot(string filePath)
        {
            var config = MenuEditorGroupAttribute.DeployControl(filePath);
            // A null result from DeployControl short-circuits the condition, so the snapshotter is
            // called only with a non-null config. A null config and a false return both give the
            // same failure message.
            if (config != null && snapshotter.PreConfigureFromAndLoadSnapshot(config))
            {
                Console.WriteLine("Loaded snapshot from '" + filePath + "'");
            }
            else
            {
                Console.WriteLine("Failed to load snapshot from '" + filePath + "'");
            }
        }
    }
}
