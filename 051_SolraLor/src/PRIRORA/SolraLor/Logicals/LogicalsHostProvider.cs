using PRIRORA.SolraLor.Domains;

namespace PRIRORA.SolraLor.Logicals
{
    /// <summary>
    /// This class creates and ensures the existence of a logical device in |0:0:0:0
    /// </summary>
    sealed class LogicalsHostProvider : DomainsManagerUser, IProvidesLogicalsHost
    {
        private const string LogicalsHostName = "Logicals";

        internal LogicalsHostProvider()
        {
            RegisterLogicalsHost();
        }

        public Address LogicalsHostAddress
        {
            get
            {
                // The host is found by name, resolved with no IO style.
                return DomainsManager.Resolve(new DomainName(LogicalsHostName), NetworkTypes.RoutingAssignerArgs.IoStyle.None);
            }
        }

        // As part of self-registration with the domains manager, the logicals host provides
        // the logical device model with access to its subdomains. Without this, the IO device
        // manager cannot exist. Not every logical device model and/or bundle won't know enough
        // about the host to self-register; that's why this interface exists -- the host provides "services"
        // to the logical device models just as the logical device models provide "services" 
        // to their host.
        public Host LogicalsHost
        {
            get
            {
                var address = LogicalsHostAddress;
                // Throws unless the name resolves to a host address whose domain is a Host.
                if (address.IsHostID)
                {
                    if (DomainsManager.GetDomain(address) is Host host)
                    {
                        return host;
                    }
                }
                throw new System.InvalidOperationException("Logicals Host is not properly registered");
            }
        }

        void RegisterLogicalsHost()
        {
            var newId = new DeviceID(LogicalsHostName);
            var newClass = new NetworkTypes.IODevice.Classification(LogicalsHostName, false);
            // The host is registered already marked Online.
            var newHost = new Host(LogicalsHostName, newId, newClass) { NetStatus = NetworkStatus.Online };

            if (!DomainsManager.RegisterDomain(newHost))
            {
                throw new System.InvalidOperationException("Logicals host domain could not be registered");
            }
        }
    }
}
