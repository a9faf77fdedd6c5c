/*
 * Provides a diagnostic console command, exported through MEF as a SnapshottingCommand, that saves
 * the injected Snapshotter's current snapshot to an XML file or loads one from a file. The handler
 * reads the action and file path arguments and dispatches to the save or load helper. Both helpers
 * hand the file work to static methods on ServerOptionsBuilderType and report the outcome on the
 * console. Any exception raised in the handler is caught and printed as a message rather than
 * propagated.
 */
using System;
using System.ComponentModel.Composition;

using PRIRORA.CmdInterp;
using PRIRORA.Utils;

using PRIRORA.SolraLor.Diagnostics.Snapshotting;
using PRIRORA.SolraLor.Snapshotting;

namespace SolraLor
{
    /// <summary>
    /// Diagnostic command for loading or saving a snapshot
    /// to file (XML).
    /// </summary>
    [Export(typeof(SnapshottingCommand))]
    internal sealed class DialogDesignerBuilderType : SnapshottingCommand
    {
        /// <summary>
        /// The action argument must equal one of these tokens exactly; they are also substituted
        /// into the argument's help text.
        /// </summary>
        const string ActionLoad = "l";
        const string ActionSave = "s";
        readonly Snapshotter _snapshotter;

        [ImportingConstructor]
        private DialogDesignerBuilderType(Snapshotter snapper)
        {
            _snapshotter = snapper;
        }

        public override CmdBase Cmd
        {
            get
            {
                // A new command object is built on each read of the property, binding both
                // mandatory arguments to the Snapshot handler.
                return new Cmd(
                    "FILE",
                    "Read or write configuration from/to file.",
                    Snapshot,
                    new MandatoryArgument("action", "Either {0} for load or {1} for save", ActionLoad, ActionSave),
                    new MandatoryArgument("filepath", "Path of xml file to read from or write to."));
            }
        }

        private void Snapshot(UserArgumentValues userArgs)
        {
            try
            {
                String filepath;
                userArgs.GetValueForArgument("filepath", out filepath);

                String action;
                userArgs.GetValueForArgument("action", out action);

                // String switch matching is ordinal and case-sensitive, so "L" or "save" falls to
                // the default branch, as does a null action.
                switch (action)
                {
                    case ActionLoad:
                        this._Load(filepath); break;

                    case ActionSave:
                        this._Save(filepath); break;

                    default:
                        Console.WriteLine("Read the manual"); break;
                }
            }
            catch (Exception ex) { Console.WriteLine("Encountered an error: {0}", ex.Message); }
        }

        private void _Save(String filepath)
        {
            ulong n;
            // The out value is the snapshot's number and is used only in the success message.
            var t = _snapshotter.GetCurrentSnapshot(out n);

            // The boolean result of ClearCommand alone chooses between the success and failure
            // messages.
            if (ServerOptionsBuilderType.ClearCommand(t, filepath, false))
            {
                Console.WriteLine("Saved snapshot {0} to {1}", n, filepath);
            }
            else
            {
                Console.WriteLine("Failed to save snapshot to '" + filepath + '\'');
            }
        }

        private void _Load(String filepath)
        {
            var t = ServerOptionsBuilderType.IncreaseProcess(filepath);
            // The && short-circuits, so a null result from IncreaseProcess never reaches
            // LoadSnapshot and is reported as a failed load.
            if (t != null && _snapshotter.LoadSnapshot(t, 0))
            {
                Console.WriteLine("Loaded snapshot from '" + filepath + '\'');
            }
            else
            {
                Console.WriteLine("Failed to load snapshot from '" + filepath + '\'');
            }
        }
    }
}
