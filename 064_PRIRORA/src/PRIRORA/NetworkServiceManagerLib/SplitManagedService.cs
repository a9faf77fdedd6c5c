/*
 * Hosts one logical service as several ManagedService objects, one per scheme. Each is given a
 * single binding or scheme and builds its own host, so every transport runs separately. The base
 * class only fans the OpenService, fault-detail and endpoint-behaviour calls out to each contained
 * service in dictionary order. An exception from one service stops the calls to the rest.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel.Description;
using System.Threading;
using System.ServiceModel.Channels;
using System.Diagnostics.CodeAnalysis;

namespace PRIRORA.NetworkServiceManagerLib
{
    public class SplitManagedService
    {
        public void OpenService()
        {
            foreach (var pair in m_managedServices)
            {
                pair.Value.OpenService();
            }
        }

        public void IncludeExceptionDetailsInFaults()
        {
            foreach (var pair in m_managedServices)
            {
                pair.Value.IncludeExceptionDetailsInFaults();
            }
        }

        public void AddOptionalEndpointBehaviour(IEndpointBehavior optionalEndpointBehavior)
        {
            foreach (var pair in m_managedServices)
            {
                pair.Value.AddOptionalEndpointBehaviour(optionalEndpointBehavior);
            }
        }

        /// <summary>
        /// Keyed by scheme. Two bindings with the same scheme, such as two net.tcp bindings, make
        /// Dictionary.Add throw ArgumentException in the constructor.
        /// </summary>
        protected readonly Dictionary<string, ManagedService> m_managedServices = new Dictionary<string, ManagedService>();
    }

    public class SplitPerSessionManagedService : SplitManagedService
    {
        public SplitPerSessionManagedService(Type serviceType, Type serviceContractType, IEnumerable<Binding> bindings)
        {
            foreach (var binding in bindings)
            {
                // Binding.Scheme supplies the key, so each binding passed in must use a different
                // scheme.
                m_managedServices.Add(binding.Scheme, new PerSessionManagedService(serviceType, serviceContractType, new[] {binding}));  
            }
        }

        public SplitPerSessionManagedService(Type serviceType, Type serviceContractType, IEnumerable<string> schemes)
        {
            foreach (var scheme in schemes)
            {
                m_managedServices.Add(scheme, new PerSessionManagedService(serviceType, serviceContractType, new[] {scheme}));
            }
        }
    }

    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses", Justification="Use in user application, faulty analysis.")]
    public class SplitSingletonManagedService : SplitManagedService
    {
        public SplitSingletonManagedService(Type serviceType, object service, IEnumerable<Binding> bindings, SynchronizationContext synchronizationContext)
        {
            foreach (var binding in bindings)
            {
                // The same service object and synchronization context are shared by every
                // per-scheme host.
                m_managedServices.Add(binding.Scheme, new SingletonManagedService(serviceType, service, new[] { binding }, synchronizationContext));
            }
        }
    }

    public class SplitSingletonManagedService<T> : SplitSingletonManagedService
    {
        /// <summary>
        /// Passes typeof(T) as the contract type.
        /// </summary>
        public SplitSingletonManagedService(T service, IEnumerable<Binding> bindings, SynchronizationContext synchronizationContext) : base(typeof(T), service, bindings, synchronizationContext)
        {

        }
    }
}
