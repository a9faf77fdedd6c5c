/*
 * Registers a host domain named Logicals at construction and later finds it again by resolving
 * that name through the shared domains manager. The constructor throws if registration fails, so
 * an instance exists only after the host was registered.
 */
using System;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace SolraLor
{
    internal sealed class QueueHelperSymbolSite
        : TemplateTableSymbolSite, IProvidesLogicalsHost
    {
        /// <summary>
        /// The same name serves as host name, device ID and classification, and it is the key that
        /// ConnectPane resolves.
        /// </summary>
        private const string queueHelperDeviceName = "Logicals";

        internal QueueHelperSymbolSite()
            : base()
        {
            RegisterLogicalsHost();
        }

        public Address ConnectPane
        {
            get
            {
                // Any IO style matches; VectorResolverSymbolSite builds its sub-host addresses
                // from the host ID of this result.
                return ChangeCommand.Resolve(
                    new DomainName(queueHelperDeviceName),
                    IoStyle.DoesNotMatter);
            }
        }

        public Host LogicalsHost
        {
            get
            {
                Address logicalsHostAddress = ConnectPane;
                // Throws unless the resolved address is a host ID address that maps to a Host
                // domain.
                if (logicalsHostAddress.IsHostID)
                {
                    Host retVal = ChangeCommand.GetDomain(logicalsHostAddress) as Host;
                    if (retVal != null)
                    {
                        return retVal;
                    }
                }

                throw new InvalidOperationException("Logicals Host is not properly registered");
            }
        }

        /// <summary>
        ///   Performs initial configuration and registration of the
        ///   logicals device.
        /// </summary>
        private void RegisterLogicalsHost()
        {
            // Create the first class domains.
            var deviceId = new DeviceID(queueHelperDeviceName);
            var deviceClassification = new Classification(queueHelperDeviceName, false);
            // The host is marked online before it is registered.
            var logicalsHost = new Host(queueHelperDeviceName, deviceId, deviceClassification)
                {
                    NetStatus = NetworkStatus.Online
                };

            if (!ChangeCommand.RegisterDomain(logicalsHost))
            {
                throw new InvalidOperationException("Logicals host domain could not be registered");
            }
        }
    }
}
