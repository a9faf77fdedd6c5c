/*
 * Provides a "FILE" console command that saves the current configuration snapshot to an XML file
 * or loads one from a file. The action argument, "l" or "s", routes to LoadFromFile or SaveToFile.
 * Both go through ConditionServiceServerLayout for file I/O and through the injected Snapshotter
 * for the live snapshot. Each outcome is reported on the console, and exceptions are reduced to
 * their message.
 */
using System;
using System.ComponentModel.Composition;

using PRIRORA.SolraLor.Diagnostics.Snapshotting;

using PRIRORA.CmdInterp;

namespace SolraLor
{
    /// <summary>
    /// Snapshot management console command.
    /// </summary>
    [Export(typeof(SnapshottingCommand))]
    internal sealed class PackageResolverServerLayout : SnapshottingCommand
    {
        #region Construction

        /// <summary>
        /// The Snapshotter is supplied by the composition container.
        /// </summary>
        [ImportingConstructor]
        private PackageResolverServerLayout(PRIRORA.SolraLor.Snapshotting.Snapshotter snapshotter)
        {
            this.snapshotter = snapshotter;
        }

        #endregion

        #region MethodCmd

        /// <summary>
        /// Command object to pass to command interpreter.
        /// </summary>
        public override CmdBase Cmd
        {
            get
            {
                return new Cmd("FILE", "Read or write configuration from/to file.", HandleFileCommand,
                    new MandatoryArgument("action", "Either {0} for load or {1} for save", loadAction, saveAction),
                    new MandatoryArgument("filepath", "Path of xml file to read from or write to.")
                );
            }
        }

        /// <summary>
        /// Handler for the file command action.
        /// </summary>
        /// <param name="args">Arguments to command</param>
        private void HandleFileCommand(UserArgumentValues args)
        {
            try
            {
                string path;
                // The return values are not checked; both arguments are declared mandatory in Cmd.
                args.GetValueForArgument("filepath", out path);

                string fileAction;
                args.GetValueForArgument("action", out fileAction);
                // Matches the action exactly, so any other text, including "L" or "S", falls to
                // the default message.
                switch (fileAction)
                {
                    case loadAction:
                        LoadFromFile(path);
                        break;
                    case saveAction:
                        SaveToFile(path);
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

        /// <summary>
        /// Save current network configuration to file.
        /// </summary>
        /// <param name="fileName">File to which to save configuration.</param>
        private void SaveToFile(string fileName)
        {
            ulong id;
            // The id is used only in the success message.
            var snap = snapshotter.GetCurrentSnapshot(out id);

            // The boolean result alone decides which message is printed.
            if (ConditionServiceServerLayout.LoadPage(snap, fileName, false))
                Console.WriteLine("Saved snapshot {0} to {1}", id, fileName);
            else
                Console.WriteLine("Failed to save snapshot to '" + fileName + "'");
        }

        /// <summary>
        /// Load configuration from file into current network.
        /// </summary>
        /// <param name="fileName">File from which to load.</param>
        private void LoadFromFile(string fileName)
        {
            var snap = ConditionServiceServerLayout.SearchPartition(fileName);
            // LoadSnapshot runs only when the file produced a snapshot. A null result and a
            // rejected load both print the same failure message.
            if ((snap != null) && snapshotter.LoadSnapshot(snap, 0))
                Console.WriteLine("Loaded snapshot from '" + fileName + "'");
            else
                Console.WriteLine("Failed to load snapshot from '" + fileName + "'");
        }

        /// <summary>
        /// These must be constants because they serve as switch case labels; they also fill the
        /// help text in Cmd.
        /// </summary>
        private const string loadAction = "l";
        private const string saveAction = "s";

        private readonly PRIRORA.SolraLor.Snapshotting.Snapshotter snapshotter;
        #endregion
    }
}
