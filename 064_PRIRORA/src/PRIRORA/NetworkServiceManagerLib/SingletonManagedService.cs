/*
 * Hosts one existing service object through WCF, instead of letting ServiceHost create instances.
 * Each endpoint is built from the stored addresses and bindings and exposes serviceType as its
 * contract. Construction takes either schemes or bindings; only the bindings form forwards a
 * SynchronizationContext to the shared setup.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Threading;

namespace PRIRORA.NetworkServiceManagerLib
{
    ///<summary>
    /// Hosts the supplied singleton service object with endpoints for the provided service type.
    ///</summary>
    public class SingletonManagedService : ManagedService
    {
        public SingletonManagedService(Type serviceType, object service, IEnumerable<string> schemes)
        {
            m_serviceType = serviceType;
            m_service = service;

            CommonConstruct(schemes, null, null);
        }

        public SingletonManagedService(Type serviceType, object service, IEnumerable<Binding> bindings, SynchronizationContext synchronizationContext)
        {
            m_serviceType = serviceType;
            m_service = service;

            CommonConstruct(null, bindings, synchronizationContext);
        }

        [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters", Justification="Do not want to constrain types.")]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification="This is a library function.")]
        public static bool ObjectIsValidImplementationOfServiceContract(object serviceImplementation, Type serviceContractType)
        {
            // True only if serviceContractType is among the interfaces the object's runtime type
            // implements, including inherited ones. For example, for class Feed : IFeed it is true
            // for typeof(IFeed) and false for typeof(Feed). A null object throws.
            return serviceImplementation.GetType().GetInterfaces().Contains(serviceContractType);
        }

        protected override void InitService()
        {
            ComonPreServiceHostInit();

            // WCF accepts a ServiceHost built from an instance only if the instance's class is
            // marked InstanceContextMode.Single.
            m_serviceHost = new ServiceHost(m_service, m_adressesAndBindings.Select(a => a.Address).ToArray());

            s_trace.TraceEvent(TraceEventType.Verbose, 0, "SingletonManagedService for service type {0}", m_serviceType);

            foreach (var addressAndBinding in m_adressesAndBindings)
            {
                s_trace.TraceEvent(TraceEventType.Verbose, 0, "  Adding endpoint address {0} binding {1}", addressAndBinding.Address, addressAndBinding.Binding);

                // serviceType is used as the endpoint contract, so it must be a contract interface
                // that m_service implements.
                ServiceEndpoint se = m_serviceHost.AddServiceEndpoint(m_serviceType, addressAndBinding.Binding, addressAndBinding.Address);
                if (m_optionalEndpointBehavior != null)
                {
                    se.Behaviors.Add(m_optionalEndpointBehavior);
                }
            }

            CommonPostServiceHostInit();
        }

        /// <summary>
        /// Full name of the contract type, which NetworkServiceManager's Restart command matches
        /// against.
        /// </summary>
        public override string ServiceTypeName => m_serviceType.ToString();

        readonly object m_service;

        readonly Type m_serviceType;
    }
}
