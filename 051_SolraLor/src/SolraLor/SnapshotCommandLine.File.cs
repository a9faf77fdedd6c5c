/*
 * Loads or saves a snapshot as an xml file, chosen by a one-letter action argument and a file
 * path. Execute routes "l" to LoadSnapshot and "s" to SaveSnapshot, and prints any exception's
 * message instead of letting it escape the command. Saving takes the snapshotter's current
 * snapshot together with its id. Loading reads a snapshot from the file and hands it to the
 * snapshotter, which reports success as a bool.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Snapshotting;

namespace SolraLor
{
    internal sealed class SnapshotFileCommand
    {
        #region Members

        private const string loadAction = "l";
        private const string saveAction = "s";
        private readonly Snapshotter snapshotter;

        #endregion

        #region Constructor

        internal SnapshotFileCommand(Snapshotter snapshotter)
        {
            this.snapshotter = snapshotter;
        }

        #endregion

        #region Public

        public CmdBase Command =>
            new Cmd("FILE", "Read or write configuration from/to file.", Execute,
                new MandatoryArgument("action", "Either {0} for load or {1} for save", loadAction, saveAction),
                new MandatoryArgument("filepath", "Path of xml file to read from or write to."));

        #endregion

        #region Methods

        private void Execute(UserArgumentValues args)
        {
            string path, mode;
            try
            {
                args.GetValueForArgument("filepath", out path);
                args.GetValueForArgument("action", out mode);

                // The match is exact and case-sensitive, so "L" or "load" falls through to the
                // default message.
                switch (mode)
                {
                    case loadAction:
                        LoadSnapshot(path);
                        break;
                    case saveAction:
                        SaveSnapshot(path);
                        break;
                    default:
                        System.Console.WriteLine("Read the manual");
                        break;
                }
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine("Encountered an error: " + ex.Message);
            }
        }

        private void SaveSnapshot(string path)
        {
            var snapshotId = (ulong)0;
            var snapshot = this.snapshotter.GetCurrentSnapshot(out snapshotId);

            // The bool result of ReplaceMemory alone decides which message is printed. The id in
            // the success message is the one returned alongside the snapshot.
            if
            (
                ConfigService.ReplaceMemory(snapshot, path, false)
            )
            {
                System.Console.WriteLine(string.Format("Saved snapshot {0} to {1}", snapshotId, path));
            }
            else
            {
                System.Console.WriteLine("Failed to save snapshot to '" + path + '\'');
            }
        }

        private void LoadSnapshot(string path)
        {
            var snapshot = ConfigService.ExtractAssembly(path);
            // A null snapshot from the file and a false result from
            // PreConfigureFromAndLoadSnapshot print the same failure message, so the output does
            // not distinguish them.
            if (snapshot != null)
            {
                if (this.snapshotter.PreConfigureFromAndLoadSnapshot(snapshot))
                {
                    System.Console.WriteLine("Loaded snapshot from '" + path + '\'');
                }
                else
                {
                    System.Console.WriteLine("Failed to load snapshot from '" + path + '\'');
                }
            }
            else
            {
                System.Console.WriteLine("Failed to load snapshot from '" + path + '\'');
            }
        }

        #endregion
    }
}
