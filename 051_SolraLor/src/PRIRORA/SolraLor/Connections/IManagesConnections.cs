/*
 * Declares a connection registry: batch registration and deregistration, lookup by ID, chain
 * searches between hosts, and events for registration, pending deregistration and network status.
 */
namespace PRIRORA.SolraLor.Connections {
	using System;
	using System.Collections.Generic;

	public interface IManagesConnections {
		
		
		List<Connection> Register(params Connection[] connections);
		List<ConnectionID> Deregister(params ConnectionID[] connectionIds);
		Connection GetConnection(ConnectionID connectionId);
		
		
		/// <summary>
		/// Returns a list of chains, each chain itself a list of connection IDs.
		/// </summary>
		List<List<ConnectionID>> GetConnectionChains(HostID hostA, HostID hostB, Signals dataTypes);
		event EventHandler<RegistrationEventArgs<ConnectionID>> ConnectionRegistered;
		event EventHandler<RegistrationEventArgs<ConnectionID>> ConnectionToBeDeregistered;
		event EventHandler<NetworkStatusEventArgs<ConnectionID>> ConnectionNetworkStatusSet;
	}
}
