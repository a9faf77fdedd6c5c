/*
 * Hosts a WCF service from its implementation type, so ServiceHost creates the service instances
 * itself. Each stored address and binding becomes one endpoint exposing the given contract. With
 * no schemes given, net.tcp and net.pipe are used. Otherwise the caller supplies either schemes or
 * bindings, and no synchronization context is passed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Linq;

namespace PRIRORA.NetworkServiceManagerLib
{
    public class PerSessionManagedService : ManagedService
    {
        public PerSessionManagedService(Type serviceType, Type serviceContractType) : this(serviceType, serviceContractType, new[] { Uri.UriSchemeNetTcp, Uri.UriSchemeNetPipe })
        {
        }

        public PerSessionManagedService(Type serviceType, Type serviceContractType, IEnumerable<string> schemes)
        {
            m_serviceType = serviceType;
            m_serviceContractType = serviceContractType;

            CommonConstruct(schemes, null, null);
        }

        public PerSessionManagedService(Type serviceType, Type serviceContractType, IEnumerable<Binding> bindings)
        {
            m_serviceType = serviceType;
            m_serviceContractType = serviceContractType;

            CommonConstruct(null, bindings, null);
        }

        protected override void InitService()
        {
            // Runs before the host is built; both the base address array passed to ServiceHost and
            // the endpoint loop read m_adressesAndBindings.
            ComonPreServiceHostInit();

            m_serviceHost = new ServiceHost(m_serviceType, m_adressesAndBindings.Select(a => a.Address).ToArray());

            s_trace.TraceEvent(TraceEventType.Verbose, 0, "PerSessionManagedService for service type {0}", m_serviceType);

            foreach (var addressAndBinding in m_adressesAndBindings)
            {
                s_trace.TraceEvent(TraceEventType.Verbose, 0, "  Adding endpoint address {0} binding {1}", addressAndBinding.Address, addressAndBinding.Binding);

                ServiceEndpoint se = m_serviceHost.AddServiceEndpoint(m_serviceContractType, addressAndBinding.Binding, addressAndBinding.Address);
                // The same optional behaviour object is added to every endpoint.
                if (m_optionalEndpointBehavior != null)
                {
                    se.Behaviors.Add(m_optionalEndpointBehavior);
                }
            }

            CommonPostServiceHostInit();
        }

        /// <summary>
        /// The contract type, not the implementation, names this service, so
        /// NetworkServiceManager's Restart command matches on the contract's full name.
        /// </summary>
        public override string ServiceTypeName => m_serviceContractType.ToString();

        readonly Type m_serviceType;
        readonly Type m_serviceContractType;
    }
}
