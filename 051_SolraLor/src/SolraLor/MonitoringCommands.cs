/*
 * Provides two maintenance commands around the Snapshotter. FILE saves the current snapshot to an
 * xml file through LineInfo, or reads one back and hands it to the snapshotter to configure and
 * load. ClearPhysicalDevices takes the hosts from the current snapshot's net table, leaves out the
 * local and logicals hosts and, unless the switch is given, any host that is Online, then
 * deregisters the remaining addresses through the DomainsManager in one call.
 */
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.SolraLor.Snapshotting;

namespace SolraLor
{
    internal sealed class WindowSerializer
    {
        private readonly Snapshotter _snapshotter;

        private const string kAction = "action";
        /// <summary>
        /// The action values are compared exactly, so only the lowercase "l" and "s" select load or
        /// save.
        /// </summary>
        private const string kLoad = "l";
        private const string kFilepath = "filepath";
        private const string kSave = "s";

        internal WindowSerializer(Snapshotter snapshotter)
        {
            _snapshotter = snapshotter;
        }

        public CmdBase JoinEditor
        {
            get
            {
                // The {0} and {1} placeholders in the description take kLoad and kSave, so the
                // help text always shows the real action letters.
                return new Cmd("FILE", "Read or write configuration from/to file.", OnCmd,
                               new MandatoryArgument(kAction, "Either {0} for load or {1} for save", kLoad, kSave),
                               new MandatoryArgument(kFilepath, "Path of xml file to read from or write to."));
            }
        }

        private void OnCmd(UserArgumentValues args)
        {
            // Every exception thrown by argument reading, LineInfo or the snapshotter is caught
            // here and only its message is printed.
            try
            {
                string filepath;
                // The return values are ignored; if an argument has no value, the string stays
                // null and a null action falls through to the default case.
                args.GetValueForArgument(kFilepath, out filepath);
                string action;
                args.GetValueForArgument(kAction, out action);

                switch (action)
                {
                    case kLoad:
                        LoadSnapshotFromFile(filepath);
                        break;
                    case kSave:
                        SaveSnapshotToFile(filepath);
                        break;
                    default:
                        System.Console.WriteLine("Read the manual");
                        break;
                }
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine("Encountered an error: " + e.Message);
            }
        }

        private void SaveSnapshotToFile(string filepath)
        {
            ulong version;
            // The version is read only so the success message can say which snapshot was saved.
            Snapshot snapshot = _snapshotter.GetCurrentSnapshot(out version);

            // The snapshot is written to filepath, and a false return is reported as a failed save
            // rather than thrown.
            bool success = LineInfo.GenerateDialog(snapshot, filepath, false);
            if (success)
            {
                System.Console.WriteLine("Saved snapshot {0} to {1}", version, filepath);
            }
            else
            {
                System.Console.WriteLine("Failed to save snapshot to '" + filepath + "'");
            }
        }

        private void LoadSnapshotFromFile(string filepath)
        {
            // A null snapshot from the read and a false result from loading both end at the same
            // failure message below.
            Snapshot snapshot = LineInfo.JoinEditor(filepath);
            if (snapshot != null)
            {
                if (_snapshotter.PreConfigureFromAndLoadSnapshot( snapshot ))
                {
                    System.Console.WriteLine("Loaded snapshot from '" + filepath + "'");
                    return;
                }
            }
            System.Console.WriteLine("Failed to load snapshot from '" + filepath + "'");
        }

    }

    internal sealed class DockingPaneCollection
    {
        private readonly Snapshotter _snapshotter;
        private readonly DomainsManager _domainsMan;
        private readonly IProvidesLocalHost _localHostProvider;
        private readonly IProvidesLogicalsHost _logicalsHostProvider;

        /// <summary>
        /// Serves both as the long name of the -a switch and as the key checked for its presence,
        /// so both uses stay in step.
        /// </summary>
        private const string rootFilter = "All devices";

        public DockingPaneCollection(Snapshotter snapshotter, DomainsManager domainsManager,
            IProvidesLocalHost localHostProvider, IProvidesLogicalsHost logicalsHostProvider)
        {
            _snapshotter = snapshotter;
            _domainsMan = domainsManager;
            _localHostProvider = localHostProvider;
            _logicalsHostProvider = logicalsHostProvider;
        }

        public CmdBase ExtractActivity
        {
            get
            {
                return new Cmd(
                    "ClearPhysicalDevices", "Clears remote devices that are offline or in an unknown net state.",
                    OnCmd, new SwitchArgument('a', rootFilter, "Clears online devices too"));
            }
        }

        private void OnCmd(UserArgumentValues args)
        {
            // The switch has no value; whether it is present decides whether online hosts are
            // cleared too.
            bool forceRemoveAll = args.ArgumentIsPresent(rootFilter);
            // All selected addresses go to Deregister in one call; when no host matches, the array
            // is empty.
            _domainsMan.Deregister(GeneratePagination(forceRemoveAll));
        }

        /// <summary>
        /// Returns the addresses of the hosts to clear, taken from the current snapshot at the time
        /// of the call.
        /// </summary>
        private Address[] GeneratePagination(bool forceRemoveAll)
        {
            System.Func<Host, bool> predicate;
            // By default only remote hosts that are not Online are cleared, never the local and
            // logicals hosts.
            if (forceRemoveAll ==  false)
            {
                predicate = h => CheckPage(h) && h.NetStatus != NetworkStatus.Online;
            }
            else
            {
                // With -a, every remote host is selected whatever its NetStatus, but the local and
                // logicals hosts are still kept.
                predicate = CheckPage;
            }

            ulong throwAway;
            // The snapshot version is not needed here and is discarded.
            return _snapshotter.GetCurrentSnapshot(out throwAway).NetTable.Hosts.Where(predicate).Select(h => h.Address).ToArray();
        }

        private bool CheckPage(Host candidate)
        {
            // Compares the candidate with != against the current local host and logicals host,
            // re-read from the providers on each call.
            return candidate != _localHostProvider.LocalHost && candidate != _logicalsHostProvider.LogicalsHost;
        }
    }
}
