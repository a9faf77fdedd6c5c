/*
 * A connection-keeping client for a duplex service, where the service calls back into a local
 * handler. The base class decides when to connect. Each time it does, CreateClient builds a
 * DuplexManagedClient from the stored callback handler, the current BehaviorReplacer and the
 * bindings. Client hands out the proxy of whichever client instance is current at that moment.
 */
using PRIRORA.NetworkClientManagerLib;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkUtils;
using System;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Collections.Generic;

namespace PRIRORA.NetworkConnectedClientManagerLib
{
    public class ConnectedDuplexManagedClient<T, TCallback> : ConnectedManagedClient
        where T : class, IKeepAlive
        where TCallback : class
    {
        readonly TCallback callbackHandler;

        public ConnectedDuplexManagedClient(TCallback callbackHandler, NetworkComponentType connectToComponent, string serviceType, bool authenticate, params Binding[] bindings)
            : base(connectToComponent, serviceType, authenticate, bindings)
        {
            this.callbackHandler = callbackHandler;
        }

        public T Client
        {
            get
            {
                // lock(this) is the same monitor the base class holds while replacing or nulling
                // m_managedClient, so the cast and read see a consistent client.
                lock (this)
                {
                    ++m_clientCount;
                    // When not connected, m_managedClient is null and this line throws
                    // NullReferenceException. Callers should check Connected() under the same lock
                    // first, as the accessor classes do.
                    return ((DuplexManagedClient<T, TCallback>)m_managedClient).Client;
                }
            }
        }

        /// <summary>
        /// It is read each time a client is created, so a new value only takes effect at the next
        /// connection.
        /// </summary>
        public OperationBehaviorReplacer BehaviorReplacer { get; set; }

        protected override ManagedClient CreateClient( Uri address, IEnumerable<Binding> bindings )
        {
            return new DuplexManagedClient<T, TCallback>( callbackHandler, address, this.BehaviorReplacer, bindings.ToArray() );
        }
    }
}
