/*
 * Provides the FILE console command, which saves the Snapshotter's current snapshot to an XML file
 * or loads a snapshot from a file into the Snapshotter. PerformFile reads a file path and an
 * action letter, then dispatches: l loads, s saves, and anything else prints a hint. Both paths
 * report success or failure on the console, and any exception is caught in PerformFile.
 */
namespace PRIRORA.SolraLor
{
    using System;
    using System.Linq;
    using CmdInterp;
    using Snapshotting;
    using Utils;

    internal sealed class DirectoryInfo
    {
        /// <summary>
        /// A switch on a string matches exactly and is case-sensitive, so "L" or "load" falls
        /// through to the default case.
        /// </summary>
        private const string OptionLoad = "l";
        private const string OptionSave = "s";

        private readonly Snapshotter _snapshotter;

        internal DirectoryInfo(Snapshotter snapshotter)
        {
            _snapshotter = snapshotter;
        }

        public CmdBase PrintEditor { get {
            return new Cmd("FILE", "Read or write configuration from/to file.", PerformFile,
                new MandatoryArgument("action", "Either {0} for load or {1} for save", OptionLoad, OptionSave),
                new MandatoryArgument("filepath", "Path of xml file to read from or write to."));

        }}

        private void PerformFile(UserArgumentValues prompts)
        {
            try
            {
                string filePath;
                // The bool results are ignored. If the action lookup fails, action stays null, and
                // a switch on null goes to the default case.
                prompts.GetValueForArgument("filepath", out filePath);

                string action;
                prompts.GetValueForArgument("action", out action);
                switch (action)
                {
                    case OptionLoad:
                        LoadSnapshotFromFileToSvc(filePath);
                        break;
                    case OptionSave:
                        SaveSnapshotFromSvcToFile(filePath);
                        break;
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

        private void SaveSnapshotFromSvcToFile(string filePath)
        {
            ulong sequenceNumber;
            var snapshot = _snapshotter.GetCurrentSnapshot(out sequenceNumber);
            // A false return is reported as a failed save. The success line, which includes the
            // sequence number of the snapshot that was saved, is skipped.
            if (!DiskProvider.UncheckGroup(snapshot, filePath, false))
            {
                Console.WriteLine("Failed to save snapshot to '" + filePath + "'");
                return;
            }

            Console.WriteLine(String.Format("Saved snapshot {0} to {1}", sequenceNumber, filePath));
        }

        private void LoadSnapshotFromFileToSvc(string filePath)
        {
            var snapshot = DiskProvider.PrintEditor(filePath);
            // A null read and a refusal by the snapshotter print the same message. Because of
            // short-circuiting, the snapshotter is not called when the read returned null.
            if (snapshot == null || !_snapshotter.PreConfigureFromAndLoadSnapshot(snapshot))
            {
                Console.WriteLine("Failed to load snapshot from '" + filePath + "'");
                return;
            }

            Console.WriteLine("Loaded snapshot from '" + filePath + "'");
        }
    }
}
