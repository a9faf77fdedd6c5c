/*
 * Adds a FILE subcommand that saves the current snapshot to an XML file or loads one from it,
 * selected by the action code "s" or "l". HandleFile reads both arguments, dispatches to
 * SaveSnapshot or LoadSnapshot, and prints the message of any exception instead of letting it
 * escape. Writing and parsing the file go through ResourceSettingsActivityService, while taking
 * and applying snapshots go through the imported Snapshotter.
 */
using System;
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Diagnostics.Snapshotting;
using PRIRORA.SolraLor.Snapshotting;

namespace SolraLor
{
    [Export(typeof(SnapshottingCommand))]
    internal sealed class ClientTokenActivityService : SnapshottingCommand
    {
        /// <summary>
        /// Action codes are matched exactly, so "L" or "load" falls through to the default branch.
        /// </summary>
        private const string LoadAction = "l";
        private const string SaveAction = "s";

        private readonly Snapshotter snapshotter;

        [ImportingConstructor]
        private ClientTokenActivityService(Snapshotter snapshotter)
        {
            this.snapshotter = snapshotter;
        }

        public override CmdBase Cmd
        {
            get
            {
                return new Cmd(
                    "FILE",
                    "Read or write configuration from/to file.",
                    HandleFile,
                    new MandatoryArgument(
                        "action",
                        "Either {0} for load or {1} for save",
                        LoadAction,
                        SaveAction),
                    new MandatoryArgument(
                        "filepath",
                        "Path of xml file to read from or write to."));
            }
        }

        private void HandleFile(UserArgumentValues args)
        {
            try
            {
                String filePath;
                args.GetValueForArgument("filepath", out filePath);

                String action;
                args.GetValueForArgument("action", out action);

                // Any other value, including a null string, reaches the default case and prints
                // the usage hint.
                switch (action)
                {
                    // Load settings
                    case LoadAction:
                        LoadSnapshot(filePath);
                        break;

                    // Save settings
                    case SaveAction:
                        SaveSnapshot(filePath);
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
        /// Takes the current snapshot together with its global serial number and writes it through
        /// LoadActivity, passing false as the third argument; only the success message reports the
        /// serial number.
        /// </summary>
        private void SaveSnapshot(String filePath)
        {
            ulong globalSerialNumber;
            Snapshot loadedSnapshot = snapshotter.GetCurrentSnapshot(out globalSerialNumber);
            if (ResourceSettingsActivityService.LoadActivity(loadedSnapshot, filePath, false))
            {
                Console.WriteLine("Saved snapshot {0} to {1}", globalSerialNumber, filePath);
            }
            else
            {
                Console.WriteLine("Failed to save snapshot to '" + filePath + "'");
            }
        }

        private void LoadSnapshot(String filePath)
        {
            // A load succeeds only if the file yields a non-null snapshot and the snapshotter
            // accepts it; both failure paths print the same message.
            Snapshot snapshot = ResourceSettingsActivityService.IncreaseAction(filePath);
            if (snapshot != null && snapshotter.PreConfigureFromAndLoadSnapshot(snapshot))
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
