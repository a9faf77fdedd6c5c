/*
 * Holds one DeviceConnection per Dante network interface name for a routing device and keeps each
 * connection's remote interface status and remote endpoint current. UpdateStatus merges
 * interface-status replies, raises StatusChanged on any change, and then passes connections with
 * stale endpoints back to the parent device. UpdateEndpoints merges endpoints the same way but
 * neither reports a reply nor checks staleness.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using DanteFacade.ConMon;
using DanteFacade.Routing;

namespace PRIRORA.DanteDotNet.Routing
{
    public sealed class DeviceNetworkInterfacesHandler : TimeoutRetryDeviceStatusHandler
    {
        private readonly RoutingDevice m_parentDevice;
        private readonly PerNetworkResources<DeviceConnection> m_connections;

        internal DeviceNetworkInterfacesHandler(RoutingDevice parentDevice, TraceSource traceSource)
            : base(traceSource)
        {
            // One connection per interface name known to DanteAPI, each created with its other two
            // constructor arguments null.
            m_connections =
                PerNetworkResources<DeviceConnection>.BuildFrom(
                    DanteAPI.NetworkInterfaceNames.Select(m => new DeviceConnection(m, null, null)));
            m_parentDevice = parentDevice;
        }

        public PerNetworkResources<DeviceConnection> Connections
        {
            get { return m_connections; }
        }

		private PerNetworkResources<DeviceConnection> UnnecessaryConnections
		{
			get
			{
				// Returns null rather than an empty set when there is nothing to refresh: closed,
				// detected, error, untrusted or deleting devices never return connections, and
				// resolved or active devices return only those whose RemoteEndpointIsStale is
				// true. Any other state throws.
				switch (m_parentDevice.State)
				{
					case DeviceState.Closed:
					case DeviceState.DETECTED:
					case DeviceState.Error:
					case DeviceState.Untrusted:
					case DeviceState.Deleting:
						return null;
					case DeviceState.Resolved:
					case DeviceState.Active:
						var stale =
							new
								PerNetworkResources
									<DeviceConnection>(
								Connections.Where(kvp => kvp.Value.RemoteEndpointIsStale));
						if (!stale.Any())
							return null;
						return stale;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
		}

		protected override void RequestStatusUpdate()
		{
			// BuildMessage is passed as a delegate, so the parent builds the message itself rather
			// than receiving a finished one.
			m_parentDevice.SendConMonControlMessage(BuildMessage, "RequestStatusUpdate");
		}

		/// <summary>
		/// Left empty, so a reset keeps the connections' last known interface statuses and
		/// endpoints.
		/// </summary>
		protected override void ResetStatus()
		{
		}

		internal void UpdateStatus(PerNetworkResources<NetworkInterfaceStatus> nics)
        {
            if (Connections != null)
            {
                // A connection changes only when it has no status yet or an unequal one, and the
                // result holds the changed connections; an identical repeated reply changes none
                // and raises nothing.
                var updated = Connections.UpdateFrom(nics, (con, nic) =>
                {
                    var existing = con.RemoteInterfaceStatus;
                    if (ReferenceEquals(null, existing)
                        || !existing.Equals(nic))
                    {
                        con.RemoteInterfaceStatus = nic;
                        return true;
                    }
                    return false;
                });
                if (updated.Any())
                {
                    if (TraceSource.Switch.ShouldTrace(TraceEventType.Verbose))
                    {
                        var infos = PerNetworkResources<NetworkInterfaceStatus>.BuildFrom(updated, con => con.RemoteInterfaceStatus);
                        TraceSource.TraceEvent(TraceEventType.Verbose, 0, @"Dante network interface(s) update for {0}: {1}.", m_parentDevice.DebugName,
                            infos.FullPerNetworkDescription());
                    }
                    OnStatusChanged();

					// Checked only after a change, and after StatusChanged, so listeners have seen
					// the new statuses before the parent refreshes stale connections.
					var needingRefresh = UnnecessaryConnections;
					if (needingRefresh != null)
					{
						m_parentDevice.HandleNetworkConnectionsBecomeStale(needingRefresh);
					}
				}
			}

			// Reached whether or not anything changed, so an identical reply still counts as
			// received.
			OnStatusUpdateReceived();
        }

        internal void UpdateEndpoints(PerNetworkResources<IPEndPoint> endpoints)
        {
            if (Connections != null)
            {
                var updated = Connections.UpdateFrom(endpoints, (con, newEP) =>
                {
                    var existing = con.RemoteEndpoint;
                    if (ReferenceEquals(null, existing)
                        || !existing.Equals(newEP))
                    {
                        con.RemoteEndpoint = newEP;
                        return true;
                    }
                    return false;
                });
                if (updated.Any())
                {
                    TraceSource.TraceEvent(TraceEventType.Verbose, 0, @"Endpoint(s) for Dante device {0} changed: {1}.", m_parentDevice.DebugName,
                                           updated.FullPerNetworkDescription());
                    OnStatusChanged();
                }
            }
        }

        private TxMessage BuildMessage()
        {
            return new InterfaceControlMessageFactory().BuildMessage(m_parentDevice.SamplingClockDeviceName);
        }
    }
}
