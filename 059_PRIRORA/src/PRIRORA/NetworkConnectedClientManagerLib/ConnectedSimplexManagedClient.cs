/*
 * A connection-keeping client for a one-way service with no callback handler. The base class
 * decides when to connect and calls CreateClient to build a SimplexManagedClient from the given
 * address and bindings. Client returns the current proxy under the same lock the base class uses
 * when replacing the client.
 */
using PRIRORA.NetworkClientManagerLib;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkUtils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel.Channels;

namespace PRIRORA.NetworkConnectedClientManagerLib
{
    public class ConnectedSimplexManagedClient<T> : ConnectedManagedClient
        where T : class, IKeepAlive
    {
        public ConnectedSimplexManagedClient(NetworkComponentType connectToComponent, string serviceType, bool authenticate, params Binding[] bindings)
            : base( connectToComponent, serviceType, authenticate, bindings)
        {
        }

        public T Client
        {
            get
            {
                lock( this )
                {
                    ++m_clientCount;
                    // When not connected, m_managedClient is null and this throws
                    // NullReferenceException, so check Connected() under the same lock first.
                    return ((SimplexManagedClient<T>)m_managedClient).Client;
                }
            }
        }

        protected override ManagedClient CreateClient( Uri address, IEnumerable<Binding> bindings )
        {
            return new SimplexManagedClient<T>( address, true, bindings.ToArray() );
        }
    }
}
