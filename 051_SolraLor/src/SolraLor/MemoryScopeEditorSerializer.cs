/*
 * Builds the FILE console command, which saves the current snapshot to an XML file or loads one
 * from a file and applies it through the snapshotter. The action argument chooses the direction
 * and the file path names the file; reading and writing both go through
 * XmlFileQueueEditorSerializer, and any exception raised on the way is caught and printed as a
 * message instead of leaving the command.
 */
namespace SolraLor
{
    using System;
    using PRIRORA.CmdInterp;
    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Snapshotting;

    /// <summary>
    /// Provides a command for loading or saving the configuration from/to file.
    /// </summary>
    internal sealed class MemoryScopeEditorSerializer
    {
        /// <summary>
        /// Action codes, also fed into the action argument's help text through its {0} and {1}
        /// placeholders.
        /// </summary>
        private const string LoadAction = "l";
        private const string SaveAction = "s";
        private readonly Snapshotter snapshotter;

        internal MemoryScopeEditorSerializer(Snapshotter snapshotter)
        {
            this.snapshotter = snapshotter;
        }

        public CmdBase UncheckStream => new Cmd(
            "FILE",
            "Read or write configuration from/to file.",
            this.RunFileCommand,
            new MandatoryArgument("action", "Either {0} for load or {1} for save", LoadAction, SaveAction),
            new MandatoryArgument("filepath", "Path of xml file to read from or write to."));

        private void RunFileCommand(UserArgumentValues arguments)
        {
            try
            {
                arguments.GetValueForArgument("filepath", out string filePath);

                arguments.GetValueForArgument("action", out string action);

                // Matching is exact and case-sensitive, so values such as "L" or "save" fall to
                // the default branch and print a hint.
                switch (action)
                {
                    case LoadAction:
                        // Load config from file.
                        this.LoadSnapshot(filePath);
                        break;
                    case SaveAction:
                        // Write config to file.
                        this.SaveSnapshot(filePath);
                        break;
                    default:
                        Console.WriteLine("Read the manual");
                        break;
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine($"Encountered an error: {exception.Message}");
            }
        }

        private void SaveSnapshot(string filePath)
        {
            // The snapshot id is used only in the success message.
            var snapshot = this.snapshotter.GetCurrentSnapshot(out ulong snapshotId);
            if (XmlFileQueueEditorSerializer.PublishSelection(snapshot, filePath, false))
            {
                Console.WriteLine($"Saved snapshot {snapshotId} to {filePath}");
            }
            else
            {
                Console.WriteLine($"Failed to save snapshot to '{filePath}'");
            }
        }

        private void LoadSnapshot(string filePath)
        {
            Snapshot snapshot = XmlFileQueueEditorSerializer.UncheckStream(filePath);

            // A null result from reading counts as failure, and the short-circuit keeps the
            // snapshotter from being called with it; a false result from the snapshotter is
            // reported as failure too.
            if ((snapshot != null)
                && this.snapshotter.PreConfigureFromAndLoadSnapshot(snapshot))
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
