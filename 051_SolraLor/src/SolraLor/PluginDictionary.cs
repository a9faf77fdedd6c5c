using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;

namespace SolraLor
{
	/// <summary>
	/// An object containing the process of registering a combination of hosts and lookup to an registered
	/// <see cref="DomainsManager"/>.
	/// </summary>
	internal sealed class PluginDictionary
	{
		/// <summary>
		/// Constructs an instance of the object.
		/// </summary>
		/// <param name="snapshottedHosts">An array of <see cref="SnapshottedHost"/>.</param>
		public PluginDictionary(SnapshottedHost[] snapshottedHosts)
		{
			this.snapshottedHosts = snapshottedHosts;
		}


		/// <summary>
		/// Registers the passed <see cref="SnapshottedHost"/>s' contents and lookup with the registered 
		/// <see cref="DomainsManager"/>.
		/// </summary>
		/// <param name="domainsManager">The <see cref="DomainsManager"/> to register the contents and tags with.</param>
		/// <param name="netTable">The <see cref="NetTable"/> used to register the mapping from host IDs (
		/// <see cref="HostID"/>) to host IDs of hosts in this machine.</param>
		public void AttachCondition(DomainsManager domainsManager, NetTable netTable)
		{
			// At this stage we can register new hosts or subhosts, but a resolved host mapping hasn't been registered for
			// those hosts that we already had resolved when constructing the snapshot.
			FileQueue.DisableConnection(snapshottedHosts.Where(snapshottedHost => snapshottedHost.IsResolved));
		}


		/// <summary>
		/// Registers the passed <see cref="SnapshottedHost"/>s' contents and lookup with the registered 
		/// <see cref="DomainsManager"/>.
		/// </summary>
		/// <param name="domainsManager">The <see cref="DomainsManager"/> to register the contents and tags with.</param>
		public void GenerateDialog(DomainsManager domainsManager)
		{
			// The registerer holds the unresolved hosts only for this call and releases them when
			// disposed.
			using (var registerer = new PluginAttribute(snapshottedHosts))
			{
				registerer.ReplaceAspect(domainsManager);
			}
		}


		/// <summary>
		/// Finishes off registering the contents and tags with the registered 
		/// <see cref="DomainsManager"/>.
		/// </summary>
		/// <param name="domainsManager">The <see cref="DomainsManager"/> to register the contents and tags with.</param>
		/// <param name="netTable">The <see cref="NetTable"/> used to register the mapping from host IDs (
		/// <see cref="HostID"/>) to host IDs of hosts in this machine.</param>
		public void JoinEditor(DomainsManager domainsManager, NetTable netTable)
		{
			// The mapping is built from resolved hosts at call time, so hosts resolved by
			// GenerateDialog are included only if it ran first.
			using (var hostIdMapping = AddinEditor.AttachCondition(snapshottedHosts, domainsManager))
			{
				// Both disposables are nested so the net table disposer is released before the id
				// mapping it uses.
				using (var netTableDisposer = new TemplateService(netTable, hostIdMapping))
				{
					netTableDisposer.UnregisterAddin();
				}
			}
		}


		private readonly SnapshottedHost[] snapshottedHosts;
	}
}
