using System.ComponentModel.Composition;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace SolraLor
{
    /// <summary>
    /// Translates local host names into <see cref="SubHost"/>
    /// domains and builds sub-domains on the fly when necessary.
    /// </summary>
    [Export, PartCreationPolicy(CreationPolicy.Shared)]
    [SuppressMessage("ReSharper", "ClassNeverInstantiated.Local", Justification = "May instantiated by MEF.")]
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "MEF object are handled outside this assembly.")]
    sealed class MenuDictionaryBuilderType: ServerScopeBuilderType
	{
        /// <summary>
        /// Parent host container the scope of which is used for sub-host resolution.
        /// </summary>
        readonly PackageEventArgsBuilderType parentHost;

        /// <summary>
        /// Initialise new instance using parent host container.
        /// </summary>
        /// <param name="parentHostContainer">Parent host container the scope of which to use for sub-host resolution.</param>
        [ImportingConstructor]
        MenuDictionaryBuilderType([Import] PackageEventArgsBuilderType parentHostContainer)
        {
            this.parentHost = parentHostContainer;
        }

	    /// <summary>
	    /// Split-network sub-hosts known to this instance.
	    /// </summary>
	    public SubHost[] SplitNetwork
	    {
	        get
	        {
	            // Sub-hosts are looked up under the parent's publish queue on every read, so the
	            // array is a fresh copy and later registrations are not reflected in an array
	            // already returned.
	            return DomainsManager.GetSubDomains(parentHost.PublishQueue, IoStyle.Default, Signals.None).Cast<SubHost>().ToArray();
	        }
	    }

	    /// <summary>
        /// Gets a fully qualified address name for <paramref name="hostName"/>.
        /// </summary>
	    /// <param name="hostName">Host name for a sub-host below the scope of this instance.</param>
        public Address BatchBuildPartition(HostID hostName)
        {
	        // The address pairs the parent's host ID with the given name's value, so the same name
	        // under a different parent resolves to a different address.
	        return new Address(this.parentHost.PublishQueue.HostID, hostName.Value);
        }

	    /// <summary>
        /// Override the default resolution mechanism to auto-instantiate local sub-host domains.
        /// </summary>
        /// <param name="hostName">Host name of the host within the scope of this instance.</param>
        /// <param name="autoAdd">If true, the host will be auto-added if not otherwise addressable in the <see cref="Dispatcher"/>.</param>
        /// <returns>Resolved <see cref="Host"/> for <paramref name="hostName"/> or null if no corresponding host can be found and <paramref name="autoAdd"/> was false.</returns>
        public SubHost ChangeActivator(HostID hostName, bool autoAdd = false)
        {
	        Address address = BatchBuildPartition(hostName);

            // A domain registered at this address that is not a SubHost yields null here and is
            // treated like a missing one.
            var host = DomainsManager.GetDomain(address) as SubHost;
			if (host != null)
	            return host;
			if (autoAdd == false)
				return null;

	        // Creation happens only after lookup fails, so an existing sub-host is never replaced
	        // by a new instance.
	        return CreateSplitTunnel(hostName);
        }

		/// <summary>
		/// Creates automatically a local sub-host domain instance, registers it with the <see cref="Dispatcher"/>, and returns it.
		/// </summary>
		/// <param name="hostName">Host name the local sub-host domain will have.</param>
		SubHost CreateSplitTunnel(HostID hostName)
        {
            // The device ID is taken from the same address the lookup used, which keeps the
            // created sub-host addressable by that lookup.
            ushort deviceId = BatchBuildPartition(hostName).SubHost;
	        string newHostName = hostName.ToString();

	        var newHost = new SubHost(parentHost.PrintPage, deviceId, newHostName);
			// A failed registration throws rather than returning an unregistered host that later
			// lookups could not find.
			if (DomainsManager.EnableAction(newHost) == false)
				throw new System.InvalidOperationException();

	        return newHost;
        }
	}
}
