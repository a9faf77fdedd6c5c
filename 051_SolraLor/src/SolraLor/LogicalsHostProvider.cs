/*
 * Creates and registers a host named "Logicals" for logical devices, and exposes its address and
 * host object by resolving that name through the domains manager. Registration happens in the
 * constructor, so a failed registration throws before the provider exists.
 */
using System;
using JetBrains.Annotations;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    internal sealed class LogicalsHostProvider : DomainsManagerConsumer,
        IProvidesLogicalsHost
    {
        [NotNull]
        private const string LogicalsHostName = "Logicals";

        internal LogicalsHostProvider()
        {
            RegisterLogicalsHost();
        }

        /// <summary>
        /// Preferred way to access the network address of the logical device <see cref="Host"/>
        /// </summary>
        public Address LogicalsHostAddress =>
            DomainsManager.Resolve(new DomainName(LogicalsHostName));

        /// <exception cref="InvalidOperationException">Throws if hosting <see cref="Host"/> is not
        /// properly registered with the ecosystem</exception>
        public Host LogicalsHost
        {
            get
            {
                // The name is resolved on every read rather than cached, so the result follows
                // whatever the domains manager currently maps it to.
                var deviceAddress = LogicalsHostAddress;
                // Only a host-ID address whose domain is a Host is accepted; any other address or
                // domain type falls through to the exception.
                if (deviceAddress.IsHostID)
                {
                    var hostObj = DomainsManager.GetDomain(deviceAddress) as Host;
                    if (hostObj != null)
                        return hostObj;
                }
                throw new InvalidOperationException("Logicals Host is not properly registered");
            }
        }

        /// <exception cref="InvalidOperationException">Throws if domain cannot be registered</exception>
        private void RegisterLogicalsHost()
        {
            var deviceId = new DeviceID(LogicalsHostName);
            var classification = new IODevice.Classification(LogicalsHostName, false);

            // The host is marked online when created, and its device ID and classification reuse
            // the same name.
            var hostObj = new Host(LogicalsHostName, deviceId, classification)
            {
                NetStatus = NetworkStatus.Online
            };

            if (!DomainsManager.RegisterDomain(hostObj))
                throw new InvalidOperationException(
                    "Logicals host domain could not be registered");
        }
    }
}
