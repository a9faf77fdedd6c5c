/*
 * Provides the FILE command, which saves the current snapshot to an XML file or loads a snapshot
 * from a file and applies it. HandleFileCommand reads the file path and the action and dispatches
 * to the save or load routine. Both routines catch their own failures and print a single failure
 * line, so the outer catch only sees errors from reading the arguments. Serialization in both
 * directions goes through ConfigTypeDriveConverter.
 */
using System;
using System.IO;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.SolraLor.CoreComponentsImporter;

namespace SolraLor
{
    internal sealed class NodeSettingsDriveConverter
    {
        /// <summary>
        /// The action argument must match these values exactly. The string switch is
        /// case-sensitive, so "L" or "load" reaches the default branch.
        /// </summary>
        private const string loadArg = "l";
        private const string saveArg = "s";

        private readonly Snapshotter _snapshotter;

        internal NodeSettingsDriveConverter(Snapshotter snapshotter)
        {
            _snapshotter = snapshotter;
        }

        public CmdBase CleanAspect
        {
            get
            {
                return new Cmd(
                    "FILE",
                    "Read or write configuration from/to file.",
                    HandleFileCommand,
                    new MandatoryArgument("action", "Either {0} for load or {1} for save", loadArg, saveArg),
                    new MandatoryArgument("filepath", "Path of xml file to read from or write to.")
                );
            }
        }

        private void HandleFileCommand(UserArgumentValues arguments)
        {
            try
            {
                string file;
                arguments.GetValueForArgument("filepath", out file);

                string act;
                arguments.GetValueForArgument("action", out act);
                switch (act)
                {
                    case loadArg:
                        LoadSnapshotFromDisk(file);
                        break;

                    case saveArg:
                        SaveSnapshotToDisk(file);
                        break;

                    default:
                        Console.WriteLine("Read the manual");
                        break;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Encountered an error: " + e.Message);
            }
        }

        private void SaveSnapshotToDisk(string file)
        {
            try
            {
                Snapshot snapshot;
                ulong snapshotUniqueID;

                snapshot = _snapshotter.GetCurrentSnapshot(out snapshotUniqueID);

                // CreateNew throws IOException on an existing path, so saving never overwrites a
                // file; the catch below turns that into the failure message.
                using (var snapshotStream = File.Open(file, FileMode.CreateNew, FileAccess.Write, FileShare.None))
                {
                    ConfigTypeDriveConverter.IncreaseProject(snapshotStream, snapshot);
                }

                // The message shows the snapshot's unique ID and its string form, not the file
                // path.
                string info = string.Format("Saved snapshot {0} to {1}", snapshotUniqueID, snapshot);
                Console.WriteLine(info);
            }

            catch (Exception)
            {
                Console.WriteLine("Failed to save snapshot to '" + file + "'");
            }
        }

        private void LoadSnapshotFromDisk(string file)
        {
            try
            {
                Snapshot snapshot = null;

                // A missing file leaves snapshot null, which leads to the failure message without
                // trying to open the file.
                if (File.Exists(file))
                {
                    using (var snapshotStream = File.Open(file, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        snapshot = ConfigTypeDriveConverter.UpdateStub(snapshotStream);
                    }
                }

                // The snapshot is applied only when it was read and the snapshotter accepts it. A
                // false from PreConfigureFromAndLoadSnapshot reports the same failure as an
                // unreadable file.
                if (snapshot != null && _snapshotter.PreConfigureFromAndLoadSnapshot(snapshot))
                {
                    Console.WriteLine("Loaded snapshot from '" + file + "'");
                }

                else
                {
                    Console.WriteLine("Failed to load snapshot from '" + file + "'");
                }
            }

            catch (Exception)
            {
                Console.WriteLine("Failed to load snapshot from '" + file + "'");
            }
        }
    }
}
