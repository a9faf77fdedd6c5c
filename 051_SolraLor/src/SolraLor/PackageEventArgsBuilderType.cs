/*
 * Shared MEF part that owns the host domain named "Logicals". Once its imports are satisfied, it
 * builds that host, marks it online and registers it with the DomainsManager, throwing if
 * registration fails. PublishQueue resolves the host's address by name on every read. PrintPage
 * turns that address back into the Host object.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class PackageEventArgsBuilderType : ServerScopeBuilderType
    {
        private const string LogicalsName = "Logicals";

        public Address PublishQueue
        {
            get
            {
                return this.DomainsManager.Resolve(new DomainName(LogicalsName), RoutingAssignerArgs.IoStyle.Default);
            }
        }
        
        
        public Host PrintPage
        {
            get
            {
                Address publishQueue = this.PublishQueue;
                // PrintPage throws unless the resolved address is a host ID and the domain found
                // there is a Host, so callers never receive null.
                if (publishQueue.IsHostID)
                {
                    Host domain = this.DomainsManager.GetDomain(publishQueue) as Host;
                    if (domain != null)
                    {
                        return domain;
                    }
                }
                throw new InvalidOperationException("Logicals Host is not properly registered");
            }
        }

        public PackageEventArgsBuilderType()
        {
        }

        public override void OnImportsSatisfied()
        {
            // Registration happens here rather than in the constructor because DomainsManager is
            // only set once MEF has satisfied the imports.
            base.OnImportsSatisfied();
            this.RegisterLogicalsHost();
        }

        private void RegisterLogicalsHost()
        {
            var deviceID = new DeviceID(LogicalsName);
            var modeRestriction = new IODevice.Classification(LogicalsName, false);
            Host hostDomainName;
            var host = new Host(LogicalsName, deviceID, modeRestriction);
			host.NetStatus = NetworkStatus.Online;
            hostDomainName = host;
            if (!this.DomainsManager.EnableAction(hostDomainName))
            {
                throw new InvalidOperationException("Logicals host domain could not be registered");
            }
        }
    }
}
