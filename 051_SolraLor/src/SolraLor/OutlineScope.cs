/*
 * Declares every member of IManagesConnections as abstract, so a concrete subclass must supply
 * registration, deregistration, lookup, chain search and all three events; the class adds no state
 * or behavior of its own.
 */
namespace SolraLor
{
    using System;
    using System.Collections.Generic;
    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Connections;

    internal abstract class OutlineScope : IManagesConnections
    {
        public abstract List<Connection> Register(params Connection[] resources);
        public abstract List<ConnectionID> Deregister(params ConnectionID[] connectionIds);
        public abstract Connection GetConnection(ConnectionID connectionId);
        /// <summary>
        /// The result nests lists: each inner list holds the connection IDs of one chain.
        /// </summary>
        public abstract List<List<ConnectionID>> GetConnectionChains(HostID hostA, HostID hostB, Signals dataTypes);
        public abstract event EventHandler<RegistrationEventArgs<ConnectionID>> ConnectionRegistered;
        public abstract event EventHandler<RegistrationEventArgs<ConnectionID>> ConnectionToBeDeregistered;
        public abstract event EventHandler<NetworkStatusEventArgs<ConnectionID>> ConnectionNetworkStatusSet;
    }
}
