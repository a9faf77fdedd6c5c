/*
 * Registers one online Host domain named Logicals when constructed, and later finds it again by
 * resolving that name through the Domains Manager. Construction throws if the Domains Manager
 * rejects the host, so a constructed instance always had its host registered at that moment.
 */
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.NetworkTypes.IODevice;
using static PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace SolraLor
{
    /// <summary>
    /// A singleton Host domain to define the domains required for mapping logicals.
    /// </summary>
    sealed class RegistrySerializer : AddinStream, IProvidesLogicalsHost
    {
        /// <summary>
        /// Constructor to initialize the Logicals Host domain.
        /// </summary>
        internal RegistrySerializer()
        {
            RegisterLogicalsHost();
        }

        #region interface IProvidesLogicalsHost
        /// <summary>
        /// Address of the Logicals Host domain.
        /// </summary>
        public Address LogicalsHostAddress { get { return DomainsManager.Resolve(new DomainName(LogicalsName), IoStyle.None); } }

        /// <inheritdoc/>
        public Host LogicalsHost
        {
            get
            {
                var hostAddress = LogicalsHostAddress;
                // The resolved address is used only when it is a host ID and the domain stored
                // there is a Host. Any other result, such as the host being missing from the
                // Domains Manager, ends in the exception below.
                if (hostAddress.IsHostID)
                {
                    var host = DomainsManager.GetDomain(hostAddress) as Host;
                    if (host != null)
                    {
                        return host;
                    }
                }
                throw new System.InvalidOperationException("Logicals Host is not properly registered");
            }
        }
        #endregion

        /// <summary>
        /// One name is used as the host name, the device ID and the classification, and it is also
        /// the name that LogicalsHostAddress resolves.
        /// </summary>
        const string LogicalsName = "Logicals";

        void RegisterLogicalsHost()
        {
            var deviceId = new DeviceID(LogicalsName);
            var classification = new Classification(LogicalsName, false);
            var logicalHost = new Host(LogicalsName, deviceId, classification) { NetStatus = NetworkStatus.Online };
            if (!DomainsManager.RegisterDomain(logicalHost))
            {
                throw new System.InvalidOperationException("Logicals host domain could not be registered");
            }
        }
    }
}
