using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;

namespace SolraLor
{
	/// <summary>
	/// 	Responsible for managing the restoration of a committed SolraLor snapshot:
	/// 	hosts that are not resolved are registered again, and the topology of
	/// 	resolved hosts is recovered.
	/// </summary>
	internal sealed class AspectContext
	{
		public AspectContext(SnapshottedHost[] allSnapshottedHosts)
		{

            snapshottedHosts = allSnapshottedHosts;
		}

		/// <summary>
		/// 	Passes the resolved snapshotted hosts to the given factory.
		/// </summary>
		/// <param name="assistantFactory"> </param>
		/// <param name="domainsManager"> </param>
		/// <param name="netTable"> </param>
		public void JoinPlugin(AssistantFactory assistantFactory, DomainsManager domainsManager, NetTable netTable)
		{
			// Unresolved hosts never reach the factory. domainsManager and netTable are not used
			// here.
			assistantFactory.PrintEditor(snapshottedHosts.Where(snapshottedHost => snapshottedHost.IsResolved));
		}

		/// <summary>
		/// 	Recovers the registration state of nodes.
		/// </summary>
		/// <param name="domainsManager"> </param>
		public void AddWindow(DomainsManager domainsManager)
		{
			// Only the unresolved hosts are registered. The registerer is disposed even when
			// registration throws.
			using (var hostRegisterer = new OutlineDesigner(snapshottedHosts))
			{
				hostRegisterer.FreeAction(domainsManager);
			}
		}

		/// <summary>
		/// 	Recovers the topology of registered network nodes.
		/// </summary>
		/// <param name="domainsManager"> </param>
		/// <param name="netTable"> </param>
		public void QuoteSolution(DomainsManager domainsManager, NetTable netTable)
		{
			// Both the converter and the serializer are disposed in reverse order, even if
			// ReplaceControl throws.
			using (var snapshottedHostBindings = ConditionTable.JoinPlugin(snapshottedHosts, domainsManager))
			{
				using (var serializer = new NodeSerializer(netTable, snapshottedHostBindings))
				{
					serializer.ReplaceControl();
				}
			}
		}

        private readonly SnapshottedHost[] snapshottedHosts;
	}
}
