/*
 * Defines the ClearPhysicalDevices command, which deregisters remote hosts from the
 * DomainsManager. It reads the host table of the Snapshotter's current snapshot and keeps hosts
 * that are neither the local host nor the logicals host. Unless the 'a' switch is given, it also
 * drops hosts whose NetStatus is Online. The remaining addresses are passed to Deregister in a
 * single call.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.SolraLor.Snapshotting;
using System;
using System.Linq;

namespace SolraLor
{
    internal sealed class ClearPhysicalDevicesCmd
    {
        private readonly Snapshotter snapshotter;
        private readonly DomainsManager domainsManager;
        private readonly IProvidesLocalHost localHostProvider;
        private readonly IProvidesLogicalsHost logicalsHostProvider;
        /// <summary>
        /// Name of the -a switch; when it is present, online remote hosts are cleared as well.
        /// </summary>
        private const string AllDevicesArg = "All devices";

        public ClearPhysicalDevicesCmd(Snapshotter snapshotter, DomainsManager domainsManager, IProvidesLocalHost localHostProvider, IProvidesLogicalsHost logicalsHostProvider)
        {
            this.snapshotter = snapshotter;
            this.domainsManager = domainsManager;
            this.localHostProvider = localHostProvider;
            this.logicalsHostProvider = logicalsHostProvider;
        }

        public CmdBase Command
        {
            get
            {
                return new Cmd(cmd: "ClearPhysicalDevices",
                               description: "Clears remote devices that are offline or in an unknown net state.",
                               cmdArgsDelegate: Execute,
                               arguments: new Argument[]
                               {
                                    new SwitchArgument(switchChar: 'a',
                                                       argumentName: AllDevicesArg,
                                                       description: "Clears online devices too",
                                                       formatArgs: Array.Empty<object>())
                               });
            }
        }

        private void Execute(UserArgumentValues args)
        {
            //Arg
            bool allDevices = args.ArgumentIsPresent(argumentName: AllDevicesArg);

            // The addresses are computed from the snapshot current at this moment, before
            // Deregister runs; when no host matches, an empty array is passed as is.
            domainsManager.Deregister(deregisterAddresses: GetAddressesToClear(allDevices: allDevices));
        }

        /// <summary>
        /// Without the switch, a host is kept only if it is remote and not Online, so offline hosts
        /// and hosts in an unknown state are cleared. The snapshot index is discarded.
        /// </summary>
        private Address[] GetAddressesToClear(bool allDevices)
        {
            //Filter condition
            Func<Host, bool> filter = allDevices ? new Func<Host, bool>(IsRemoteHost) :
                                                   host => IsRemoteHost(host) && host.NetStatus != NetworkStatus.Online;

            //Transform
            return snapshotter.GetCurrentSnapshot(snapshotIdx: out _)
                              .NetTable.Hosts
                              .Where(filter)
                              .Select(host => host.Address)
                              .ToArray();
        }

        /// <summary>
        /// A host counts as remote when it differs (by !=) from both the local host and the
        /// logicals host, so neither of those two is ever cleared.
        /// </summary>
        private bool IsRemoteHost(Host host)
        {
            return host != localHostProvider.LocalHost && host != logicalsHostProvider.LogicalsHost;
        }
    }
}
