/*
 * An abstract IManagesConnections implementation that declares every member abstract. A concrete
 * subclass must supply batch registration and deregistration, lookup by ID, the search for
 * connection chains between two hosts for given signal types, and the three connection events.
 */
using System;
using System.Collections.Generic;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;

namespace SolraLor
{
    internal abstract class DatabaseConverter : IManagesConnections
    {
        public abstract List<Connection> Register(params Connection[] resources);

        public abstract List<ConnectionID> Deregister(params ConnectionID[] connectionIds);

        public abstract Connection GetConnection(ConnectionID connectionId);

        public abstract List<List<ConnectionID>> GetConnectionChains(HostID hostA, HostID hostB, Signals dataTypes);

        public abstract event EventHandler<RegistrationEventArgs<ConnectionID>> ConnectionRegistered;

        public abstract event EventHandler<RegistrationEventArgs<ConnectionID>> ConnectionToBeDeregistered;

        public abstract event EventHandler<NetworkStatusEventArgs<ConnectionID>> ConnectionNetworkStatusSet;
    }
}
