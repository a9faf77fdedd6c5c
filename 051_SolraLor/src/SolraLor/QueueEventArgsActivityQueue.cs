/*
 * Provides the ClearPhysicalDevices command, which deregisters hosts from the DomainsManager.
 * GetHostsToRemove reads the hosts in the net table of the snapshotter's current snapshot and
 * keeps those that pass the chosen condition. IsRemoteHost excludes the local host and the
 * logicals host supplied by the two providers. The 'a' switch widens the selection from remote
 * hosts that are not online to all remote hosts.
 */
using System;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.SolraLor.Snapshotting;

namespace SolraLor
{
    /// <summary>
    /// Command to clear remote devices from the net.
    /// </summary>
    internal sealed class QueueEventArgsActivityQueue
    {
        /// <summary>
        /// Create the ClearPhysicalDevices command.
        /// </summary>
        public QueueEventArgsActivityQueue ( Snapshotter snapshotter , DomainsManager domainsManager , IProvidesLocalHost localHostProvider , IProvidesLogicalsHost logicalsHostProvider )
        {
            this.snapshotter = snapshotter;
            this.domainsManager = domainsManager;
            this.localHostProvider = localHostProvider;
            this.logicalsHostProvider = logicalsHostProvider;
        }
        public CmdBase JoinCommand
        {
            get
            {
                return new Cmd ( "ClearPhysicalDevices" , "Clears remote devices that are offline or in an unknown net state." , this.OnClearPhysicalDevicesCmd , new SwitchArgument ( 'a' , AllDevicesArgument , "Clears online devices too" ) );
            }
        }
        private void OnClearPhysicalDevicesCmd ( UserArgumentValues args )
        {
            bool removeAlsoOnline = args.ArgumentIsPresent ( AllDevicesArgument );
            // The addresses are collected into an array first, so Deregister receives a fixed list
            // taken from a single snapshot. If nothing matches, Deregister is called with an empty
            // array.
            this.domainsManager.Deregister ( this.GetHostsToRemove ( removeAlsoOnline ) );
        }
        private Address[] GetHostsToRemove ( bool removeAlsoOnline )
        {
            ulong timestamp;

            // Without the switch every remote host that is not online is removed; with it, every
            // host except the local and logicals hosts is removed whatever its state.
            Func<Host , bool> condition = removeAlsoOnline
                ? ( Func<Host , bool> ) this.IsRemoteHost
                : host => ( this.IsRemoteHost ( host ) && host.NetStatus != NetworkStatus.Online );

            return this.snapshotter
                    .GetCurrentSnapshot ( out timestamp )
                    .NetTable.Hosts
                    .Where ( condition )
                    .Select ( host => host.Address )
                    .ToArray();
        }

        private bool IsRemoteHost ( Host host )
        {
            // A host counts as remote only when it is neither the current local host nor the
            // current logicals host. Both providers are queried on every call.
            return ( host != this.localHostProvider.LocalHost
                    && ( host != this.logicalsHostProvider.LogicalsHost ) );
        }

        /// <summary>
        /// The switch key contains a space. The SwitchArgument and ArgumentIsPresent both use this
        /// constant, so they stay in step.
        /// </summary>
        private const string AllDevicesArgument = "All devices";
        private readonly Snapshotter snapshotter;
        private readonly DomainsManager domainsManager;
        private readonly IProvidesLocalHost localHostProvider;
        private readonly IProvidesLogicalsHost logicalsHostProvider;
    }
}
