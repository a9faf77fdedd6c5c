/*
 * Adds a "FILE" console command that saves the current snapshot to an XML path or loads one from
 * it. Execute reads the action and path flags and sends "l" to Load and "s" to Save. Both helpers
 * go through SelectionServiceRegistryTree for the file work and through the Snapshotter for the
 * live state, and they report success or failure on the console. Any exception is caught and
 * reported by its message.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Diagnostics.Snapshotting;
using PRIRORA.SolraLor.Snapshotting;

namespace SolraLor
{
    [Export(typeof(SnapshottingCommand))]
    internal sealed class ImageInfoRegistryTree : SnapshottingCommand
    {
        [ImportingConstructor]
        private ImageInfoRegistryTree(Snapshotter snapshotter) => mSnapshotter = snapshotter;

        public override ToolbarStream Cmd =>
            new CommandVerb("FILE", "Read or write configuration from/to file.",
                new UpdateScopeCallback(Execute),
                new PathHelper("action", "Either {0} for load or {1} for save", kLoad, kSave),
                new PathHelper("filepath",
                    "Path of xml file to read from or write to (only defined for executing '{0}' or '{1}' actions).",
                    kLoad, kSave)
            );

        private void Execute(IEnumerable<Argument> args)
        {
            try
            {
                // The return values of both lookups are ignored, so a missing flag passes on
                // whatever value the out variable holds rather than stopping early.
                args.TryGetFirstArgumentValueByFlag("filepath", out string path);
                args.TryGetFirstArgumentValueByFlag("action", out string action);

                // The cases compare against the kLoad and kSave constants. Any other action,
                // including a null one, reaches the default hint.
                switch (action)
                {
                case kLoad:
                    Load(path);
                    break;
                case kSave:
                    Save(path);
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
        
        private void Save(string path)
        {
            // The id comes from the same call as the snapshot, so the saved message names the
            // snapshot that was actually written.
            var snapshot = mSnapshotter.GetCurrentSnapshot(out ulong snapshotId);
            // The false argument is passed unchanged, and only a true result counts as a
            // successful save.
            if (SelectionServiceRegistryTree.TestStream(snapshot, path, false)) {
                Console.WriteLine("Saved snapshot {0} to {1}", snapshotId, path);
                return;
            }
            Console.WriteLine("Failed to save snapshot to '{0}'", path);
        }

        private void Load(string path)
        {
            var snapshot = SelectionServiceRegistryTree.DetachBookmark(path);
            // The && short-circuits, so a null result from reading the file never reaches
            // LoadSnapshot. A loader that returns false gives the same failure message.
            if (snapshot != null && mSnapshotter.LoadSnapshot(snapshot, 0ul)) {
                Console.WriteLine("Loaded snapshot from '{0}'", path);
                return;
            }
            Console.WriteLine("Failed to load snapshot from '{0}'", path);
        }

        /// <summary>
        /// Single-letter action values, also shown in the help text through the PathHelper format
        /// arguments.
        /// </summary>
        private const string kLoad = "l";

        private const string kSave = "s";

        private readonly Snapshotter mSnapshotter;
    }
}
