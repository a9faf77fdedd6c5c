/*
 * Defines a "FILE" command that loads or saves the configuration snapshot as an XML file. The
 * action "l" reads a snapshot through SolutionSettingsOutlineAttribute.AttachWindow and applies it
 * with the snapshotter's PreConfigureFromAndLoadSnapshot. The action "s" writes the current
 * snapshot through SolutionSettingsOutlineAttribute.ShowNetwork. Any exception is caught and its
 * message printed.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Snapshotting;
using System;

namespace SolraLor
{
    internal sealed class DockingPaneContextOutlineAttribute
    {
        private const string LoadAction = "l";
        private const string SaveAction = "s";

        private readonly Snapshotter snapshotter;

        internal DockingPaneContextOutlineAttribute(Snapshotter snapshotter)
        {
            this.snapshotter = snapshotter;
        }

        public CmdBase AttachWindow =>
            new Cmd("FILE", "Read or write configuration from/to file.", HandleFile, new MandatoryArgument("action", "Either {0} for load or {1} for save", new object[] { LoadAction, SaveAction }), new MandatoryArgument("filepath", "Path of xml file to read from or write to."));

        private void HandleFile(UserArgumentValues arguments)
        {
            try
            {
                // The boolean results of both lookups are not checked, and the action is matched
                // exactly against the constants.
                arguments.GetValueForArgument("filepath", out string filepath);
                arguments.GetValueForArgument("action", out string action);
                switch (action)
                {
                    case LoadAction:
                        LoadSnapshot(filepath);
                        break;

                    case SaveAction:
                        SaveSnapshot(filepath);
                        break;

                    // Any action other than "l" or "s", including a different letter case, ends up
                    // here.
                    default:
                        Console.WriteLine("Read the manual");
                        break;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Encountered an error: " + ex.Message);
            }
        }

        private void SaveSnapshot(string filepath)
        {
            // The version is used only in the success message.
            var snapshot = snapshotter.GetCurrentSnapshot(out ulong version);
            if (SolutionSettingsOutlineAttribute.ShowNetwork(snapshot, filepath))
                Console.WriteLine($"Saved snapshot {version} to {filepath}");
            else
                Console.WriteLine($"Failed to save snapshot to '{filepath}'");
        }

        private void LoadSnapshot(string filepath)
        {
            var snapshot = SolutionSettingsOutlineAttribute.AttachWindow(filepath);
            // A null result from reading counts as failure, and because && short-circuits, the
            // snapshotter is not called in that case.
            if (snapshot != null && snapshotter.PreConfigureFromAndLoadSnapshot(snapshot))
                Console.WriteLine("Loaded snapshot from '" + filepath + "'");
            else
                Console.WriteLine("Failed to load snapshot from '" + filepath + "'");
        }
    }
}
