/*
 * A process-wide singleton that gathers registered node filter providers under a lock. It merges
 * their filters into one specification, and falls back to a filter for the PRIRORA vendor when no
 * providers are registered.
 */
using System;
using DanteFacade;
using DanteFacade.Browsing;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.TempestDante;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.DanteUpdateServer
{
	// Collects registered IProvidesNodeFilters and aggregates them together into
	// a single object for external consumption.
	public sealed class NodeFilterProvidersImporter
	{
		readonly List<IProvidesNodeFilters> providers = new List<IProvidesNodeFilters>();
		readonly Object syncRoot = new Object();

		NodeFilterProvidersImporter()
		{
		}

		/// <summary>
		/// Lazy ensures only one instance is created, even under concurrent first access.
		/// </summary>
		static readonly Lazy<NodeFilterProvidersImporter> instance = new Lazy<NodeFilterProvidersImporter>(() => new NodeFilterProvidersImporter());

		/// <summary>
		/// Matches only Device nodes whose ManufacturerId equals the PRIRORA vendor id.
		/// </summary>
		static readonly NodeFilter defaultFilter = new NodeFilter(
			node => node is Device device && Constants.PriroraVendorId.Equals(device.ManufacturerId));

		public static NodeFilterProvidersImporter Instance => instance.Value;

		public void RegisterProvider(IProvidesNodeFilters provider)
		{
			lock (syncRoot) {
				providers.Add(provider);
			}
		}

		/// <summary>
		/// Each call returns a new specification of the current filters. Two providers with three
		/// filters each give six.
		/// </summary>
		public NodeFilterSpecification BuildFilterSpecification()
		{
			lock (syncRoot) {
				return providers.Any()
					? new NodeFilterSpecification(providers.SelectMany(node => node.Filters).ToArray())
					: new NodeFilterSpecification(new NodeFilter[] { defaultFilter });
			}
		}
	}
}
