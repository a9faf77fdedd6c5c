/*
 * A shared MEF environment for the Dante API that also provides the connection-monitoring client.
 * When the client changes, it subscribes to serial channels, passes the client to every imported
 * consumer, and raises ClientAvailable. Node added, modified, removed and status-changed callbacks
 * run the base handling first, then forward relevant devices to the NetworkActivityHandler
 * singleton. Relevance comes from a node filter specification built once, when this object is
 * constructed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using DanteFacade;
using DanteFacade.Browsing;
using DanteFacade.ConMon;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.DanteUpdateServer;
using PRIRORA.TempestDante;
using PRIRORA.UtilsLib;

namespace DanteUpdateServer
{
	[PartCreationPolicy(CreationPolicy.Shared)]
	[Export(typeof(TempestDanteEnvironment))]
	[Export(typeof(IProvidesConMonClient))]
	sealed class UpdateServerEnvironment : TempestDanteEnvironment, IProvidesConMonClient
	{
		/// <summary>
		/// Copied into an array once, so consumers registered later are not reached.
		/// </summary>
		readonly IRequiresConMonClient[] clientConsumers;
		EventHandler clientAvailable;
		/// <summary>
		/// Built at construction, so only filter providers registered with the importer before then
		/// are included.
		/// </summary>
		readonly NodeFilterSpecification nodeFilterSpecification =
			PRIRORA.DanteUpdateServer.NodeFilterProvidersImporter.Instance.BuildFilterSpecification();

		[ImportingConstructor]
		UpdateServerEnvironment([ImportMany] IEnumerable<IRequiresConMonClient> clientConsumers)
			: base((IServesMetering)null)
		{
			this.clientConsumers = clientConsumers.ToArray();
		}

		protected override void HandleConMonClientChanged()
		{
			base.HandleConMonClientChanged();
			// Subscribes only when a client exists; the lines below also allow it to be null.
			if (DanteAPI.ConMonClient != null) SubscribeToSerialChannels();

			// Consumers receive the client even when it is null, so they can drop a client that
			// went away.
			foreach (IRequiresConMonClient r in clientConsumers) r.SetConMonClient(DanteAPI.ConMonClient);
			// Raised only after every consumer holds the new client.
			if (DanteAPI.ConMonClient != null) clientAvailable?.Invoke(this, EventArgs.Empty);
		}

		bool IsRelevantNode(NetworkNode node)
		{
			// A null specification admits every Device. Otherwise a device must pass at least one
			// filter, so an empty filter list admits none.
			return (node is Device && (nodeFilterSpecification == null || nodeFilterSpecification.Filters.Any(q => q.Predicate(node))));
		}
		protected override void ProcessNodeAdded(NetworkNode node)
		{
			base.ProcessNodeAdded(node);

			if (IsRelevantNode(node)) Singleton<NetworkActivityHandler>.Instance.ProcessNodeDetected(node);
		}

		protected override void ProcessNodeModified(NetworkNode node)
		{
			base.ProcessNodeModified(node);

			if (IsRelevantNode(node)) Singleton<NetworkActivityHandler>.Instance.ProcessNodeModified(node);
		}

		protected override void ProcessNodeRemoved(NetworkNode node)
		{
			base.ProcessNodeRemoved(node);

			if (IsRelevantNode(node)) Singleton<NetworkActivityHandler>.Instance.ProcessNodeRemoved(node);
		}
		protected override void ProcessNodeNetworkStatusChanged(NetworkNode networkNode, NodeNetworkStatus nodeNetworkStatus)
		{
			base.ProcessNodeNetworkStatusChanged(networkNode, nodeNetworkStatus);

			// The node must be a Device both to be checked and to be forwarded.
			if (networkNode is Device device && IsRelevantNode(device)) Singleton<NetworkActivityHandler>.Instance.ProcessDeviceNetworkStatusChanged(device, nodeNetworkStatus);
		}

		void SubscribeToSerialChannels()
		{
			// Asks for transmit-direction serial monitoring messages, then subscribes globally to
			// serial channels.
			DanteAPI.ConMonClient.ChannelRegistrar.RequestReceiveMonitoringMessages(new MonitoringMessageRequest(ChannelType.Serial, ChannelDirection.Transmit, true));
			DanteAPI.ConMonClient.GlobalChannelSubscriber.GlobalSubscribe(new GlobalSubscriptionRequest(ChannelType.Serial));
		}

		#region Implementation of IProvidesConMonClient

		Client IProvidesConMonClient.Client => DanteAPI.ConMonClient;

		public event EventHandler ClientAvailable {
			// Lock-free: it retries when another thread changed the delegate between the read and
			// the compare-and-swap, so no subscription is lost.
			add {
				while (true) {
					var tmp = clientAvailable;
					var newEvent = (EventHandler)Delegate.Combine(tmp, value);
					if (System.Threading.Interlocked.CompareExchange(ref clientAvailable, newEvent, tmp) == tmp) break;
				}
			}
			remove {
				while (true) {
					var tmp = clientAvailable;
					var newEvent = (EventHandler)Delegate.Remove(tmp, value);
					if (System.Threading.Interlocked.CompareExchange(ref clientAvailable, newEvent, tmp) == tmp) break;
				}
			}
		}

		/// <summary>
		/// Reports whether a client exists, not whether ClientAvailable has fired.
		/// </summary>
		bool IProvidesConMonClient.ClientIsAvailable => DanteAPI.ConMonClientExists;

		#endregion
	}
}
