/*
 * Registers an online host named "Logicals" when constructed, and later finds it again by
 * resolving that name. LogicalsHostAddress resolves the name on every read. LogicalsHost turns
 * that address into the Host domain and throws unless it resolves to a registered Host.
 * LogicalSubHostsManager builds its sub-hosts under this host.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using JetBrains.Annotations;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    [SuppressMessage("ReSharper", "StyleCop.SA1402")]
    [SuppressMessage("ReSharper", "StyleCop.SA1649")]
    internal sealed class LogicalsHostProvider : DomainManagementBase, IProvidesLogicalsHost
    {
        private const string LogicalsName = "Logicals";

        internal LogicalsHostProvider()
        {
            // Registration happens in the constructor, so the host exists before any property is
            // read. A failed registration throws, and no provider object results.
            this.RegisterLogicalsHost();
        }

        [NotNull]
        public Address LogicalsHostAddress => this.DomainsManager.Resolve(new DomainName(LogicalsName), default(RoutingAssignerArgs.IoStyle));

        [NotNull]
        public Host LogicalsHost
        {
            get
            {
                var address = this.LogicalsHostAddress;

                // Both checks must pass: the address must be a host ID and it must resolve to a
                // Host; anything else ends in the exception below.
                if (address.IsHostID)
                {
                    if (this.DomainsManager.GetDomain(address) is Host logicalsHost)
                    {
                        return logicalsHost;
                    }
                }

                throw new InvalidOperationException("Logicals Host is not properly registered");
            }
        }

        private void RegisterLogicalsHost()
        {
            // The same name supplies the host's DeviceID, its classification and its display name.
            var hostID = new DeviceID(LogicalsName);
            var classification = new IODevice.Classification(LogicalsName, false);
            var host = new Host(LogicalsName, hostID, classification) { NetStatus = NetworkStatus.Online };

            if (!this.DomainsManager.RegisterDomain(host))
            {
                throw new InvalidOperationException("Logicals host domain could not be registered");
            }
        }
    }
}
