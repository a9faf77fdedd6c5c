/*
 * A typed shortcut that passes typeof(T) as the contract, so T should be the contract interface;
 * the single-argument form listens on net.tcp and net.pipe.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel.Channels;
using System.Threading;

namespace PRIRORA.NetworkServiceManagerLib
{
    public class SingletonManagedService<T> : SingletonManagedService
    {
        public SingletonManagedService(T service) : this(service, new[] { Uri.UriSchemeNetTcp, Uri.UriSchemeNetPipe })
        {
        }

        public SingletonManagedService(T service, IEnumerable<string> schemes)
            : base(typeof(T), service, schemes)
        {
        }

        public SingletonManagedService(T service,  IEnumerable<Binding> bindings, SynchronizationContext synchronizationContext)
            : base(typeof(T), service, bindings, synchronizationContext)
        {
        }
    }
}
