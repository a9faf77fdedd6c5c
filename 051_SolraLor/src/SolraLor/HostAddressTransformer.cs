using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.UtilsLib;

namespace SolraLor
{
	/// <summary>
	/// Capable of transforming addresses from one host identity to another using provided
	/// key-value pairs and a provided domain server.  This is similar to the Transform methods
	/// available in the Address structure, except more suited to addresses for the
	/// local host or others for which the domain server may have additional data.
	/// </summary>
	internal sealed class HostAddressTransformer : DisposableObject
	{
        private System.Collections.Generic.Dictionary<HostID, HostID> hostMap;
        private DomainsManager domainsManager;

        public HostAddressTransformer(Dictionary<HostID, HostID> hostIdMap, DomainsManager domainServer)
		{
            this.hostMap = hostIdMap;
            this.domainsManager = domainServer;
		}

		/// <summary>
		/// Keeps the sub-host and IO parts of the address and replaces only the host identity.
		/// </summary>
		private static Address TransformAddress(Address address, HostID destinationHost)
		{
			var result = new Address(destinationHost);
			return result.SuperimposeOn(address);
		}

		/// <summary>
		/// Attempts to find a domain on a host matching the specified address of the original host.
		/// If no HostId mapping exists, returns null.
		/// Otherwise, returns the corresponding domain from the server associated
		/// with the destination host with the sub-host and IO-level identity preserved.
		/// </summary>
		public Domain FindDomain(Address address, out bool isSameHost)
		{
			isSameHost = false;
			HostID destinationHost;
            // Only hosts present in the map can be transformed; others return null with isSameHost
            // false.
            if (!this.hostMap.TryGetValue(address.HostID, out destinationHost)) return null;
			// A host mapped to itself is looked up unchanged and reported through isSameHost.
			if (destinationHost == address.HostID)
			{
				isSameHost = true;
                return this.domainsManager.GetDomain(address);
			}
            return this.domainsManager.GetDomain(TransformAddress(address, destinationHost));
		}
		
		protected override void Dispose(bool canDisposeManagedResources)
		{
			try
			{
				if (canDisposeManagedResources)
				{
                    // The map passed in by the caller is cleared here, so the caller's dictionary
                    // is emptied on dispose.
                    this.hostMap.Clear();
                    this.domainsManager = null;
				}
			}
			finally
			{
				base.Dispose(canDisposeManagedResources);
			}
		}
	}
}
