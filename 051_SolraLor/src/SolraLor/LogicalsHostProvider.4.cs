/*
 * Registers the single logicals host when it is constructed and later finds it again by name
 * through the domains manager. Neither the address nor the host is stored; both are looked up on
 * each access, so they follow whatever the manager currently holds under that name.
 */
using System;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    /// <summary>
    /// This class provides a way to initialize and manage the logicals io host
    /// </summary>
    internal sealed class LogicalsHostProvider : DomainsManagerAccessor, IProvidesLogicalsHost
    {
        private const String LogicalsName = "Logicals";

        /// <summary>
        /// Construction throws if the host cannot be registered, so no provider is returned without
        /// a successful registration.
        /// </summary>
        internal LogicalsHostProvider()
        {
            RegisterLogicalsHost();
        }

        public Address LogicalsHostAddress
        {
            get { return DomainsManager.Resolve(new DomainName(LogicalsName)); }
        }

        public Host LogicalsHost
        {
            get
            {
                var logicalsHostAddress = LogicalsHostAddress;
                // Throws unless the name resolves to a host-level address whose domain is a Host.
                if (logicalsHostAddress.IsHostID)
                {
                    if (DomainsManager.GetDomain(logicalsHostAddress) is Host logicalsHost)
                        return logicalsHost;
                }

                throw new InvalidOperationException("Logicals Host is not properly registered");
            }
        }

        private void RegisterLogicalsHost()
        {
            var deviceId = new DeviceID(LogicalsName);
            var deviceClass = new PRIRORA.NetworkTypes.IODevice.Classification(LogicalsName, isExpansible: false);
            var host = new Host(LogicalsName, deviceId, deviceClass) { NetStatus = NetworkStatus.Online };

            var registrationSuccess = DomainsManager.RegisterDomain(host);

            if (!registrationSuccess)
            {
                throw new InvalidOperationException("Logicals host domain could not be registered");
            }
        }
    }
}
