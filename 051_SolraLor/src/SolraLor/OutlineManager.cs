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
	/// Motor to deregister offline domains from the domain registry.
	/// </summary>
	internal sealed class OutlineManager
	{
		private readonly Snapshotter snapshotter;
		private readonly DomainsManager domains;
		private readonly IProvidesLocalHost localHostProvider;
		private readonly IProvidesLogicalsHost logicalsHostProvider;

		private const string AllDevicesArgument = "All devices";

		/// <summary>
		/// Construct a clear worker.
		/// </summary>
		/// <param name="snapshotter">The snapshotter to use when determining which hosts are offline.</param>
		/// <param name="domains">The domains manager to remove domains from.</param>
		/// <param name="localHostProvider">The provider of the local host.</param>
		/// <param name="logicalsHostProvider">The provider of the local logical host.</param>
		public OutlineManager(Snapshotter snapshotter, DomainsManager domains, IProvidesLocalHost localHostProvider, IProvidesLogicalsHost logicalsHostProvider)
		{
			this.snapshotter = snapshotter;
			this.domains = domains;
			this.localHostProvider = localHostProvider;
			this.logicalsHostProvider = logicalsHostProvider;
		}

		/// <summary>
		/// The command which will allow command line clear of offline devids.
		/// </summary>
		public CmdBase PublishXmlFile
		{
			get
			{
				return new Cmd(/*name=*/"ClearPhysicalDevices",
				               /*description=*/"Clears remote devices that are offline or in an unknown net state.",
				               /*argsDelegate=*/Execute,
				               new SwitchArgument(/*activator=*/'a',
				                                  /*fullArgument=*/AllDevicesArgument,
				                                  /*description=*/"Clears online devices too"));
			}
		}

		/// <summary>
		/// Execute the clear assistant.
		/// </summary>
		private void Execute(UserArgumentValues arguments)
		{
			// The switch is looked up by its full argument name, so the activator letter and this
			// constant must stay paired in the command definition.
			bool clearAll = arguments.ArgumentIsPresent(AllDevicesArgument);
			// All selected addresses are deregistered in one call; if no host matches, an empty
			// array is passed.
			domains.Deregister(DetermineAddresses(clearAll));
		}

		/// <summary>
		/// Determine addresses of offline domains.
		/// </summary>
		/// <param name="clearAll">Whether to clear even online domains.</param>
		/// <returns>Addresses</returns>
		private Address[] DetermineAddresses(bool clearAll)
		{
			// With the all-devices switch every host except the local host and the local logicals
			// host is selected, whatever its net status; without it only remote hosts not reported
			// Online are selected, so hosts in an unknown state are cleared too.
			Func<Host, bool> hostPredicate = clearAll ? new Func<Host, bool>(IsNeitherLocalHost) : host => IsNeitherLocalHost(host) && host.NetStatus != NetworkStatus.Online;
			// The snapshot id is not needed here; only the net table of the current snapshot is
			// read.
			ulong dummy;
			return snapshotter.GetCurrentSnapshot(out dummy).NetTable.Hosts.Where(hostPredicate)
			                       .Select(host => host.Address)
			                       .ToArray();
		}

		/// <summary>
		/// Determine whether the host is neither the local nor the local logical.
		/// </summary>
		private bool IsNeitherLocalHost(Host host)
		{
			// Reference comparison against both providers keeps the process's own hosts registered
			// even when clearing all devices.
			return host != localHostProvider.LocalHost && host != logicalsHostProvider.LogicalsHost;
		}
	}
}
