/*
 * Provides a ClearPhysicalDevices command that deregisters remote hosts from the domains manager.
 * Hosts are read from the net table of the current snapshot. The local host and the logicals host
 * are excluded from clearing. Without the a switch, hosts whose net status is Online are kept as
 * well.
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
	internal sealed class MiscCommands
	{
		private readonly Snapshotter _snapshotter;
		private readonly DomainsManager _domainsManager;
		private readonly IProvidesLocalHost _localHostProvider;
		private readonly IProvidesLogicalsHost _logicalsHostProvider;

		public MiscCommands( Snapshotter snapshotter, DomainsManager domainsManager, IProvidesLocalHost localHostProvider, IProvidesLogicalsHost logicalsHostProvider )
		{
			_snapshotter = snapshotter;
			_domainsManager = domainsManager;
			_localHostProvider = localHostProvider;
			_logicalsHostProvider = logicalsHostProvider;
		}

		private const string AllDevicesArgument = "All devices";
		public CmdBase ClearPhysicalDevices
		{
			get { return new Cmd( "ClearPhysicalDevices", "Clears remote devices that are offline or in an unknown net state.", ClearDevices, new SwitchArgument( 'a', AllDevicesArgument, "Clears online devices too" ) ); }
		}
		private void ClearDevices( UserArgumentValues args )
		{
			bool all = args.ArgumentIsPresent( AllDevicesArgument );
			_domainsManager.Deregister( GetAddressesToClear(all) );
		}

		private Address[] GetAddressesToClear( bool all )
		{
			// Without the switch, a remote host passes only if its status is anything other than
			// Online, such as offline or unknown. With the switch, every remote host passes.
			var filter = all ? new Func<Host, bool>(IsRemoteHost) : host => IsRemoteHost(host) && host.NetStatus != NetworkStatus.Online;
			ulong snapshotId;
			// The addresses are collected into an array before deregistration, so the host list is
			// read in full from the snapshot first.
			return _snapshotter.GetCurrentSnapshot( out snapshotId ).NetTable.Hosts.Where( filter ).Select( host => host.Address ).ToArray();
		}

		private bool IsRemoteHost( Host host )
		{
			return host != _localHostProvider.LocalHost && host != _logicalsHostProvider.LogicalsHost;
		}
	}
}
