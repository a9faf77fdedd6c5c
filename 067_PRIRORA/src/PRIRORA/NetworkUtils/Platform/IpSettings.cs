using System;

namespace PRIRORA.NetworkUtils.Platform
{
    /// <summary>
    /// Internal representation of what is configured currently
    /// on the NIC. Unless it is this similar to an agent
    /// data struct.
    /// </summary>
    public class IpSettings
    {
        public const string DefaultSettingsIpAddress = "0.0.0.0";

        private bool ipEnabled;
        private string ipAddr;
        private string unvalidatedIpAddress;
        private string netMask;
        private string dnsAddrs;
        private string gateway;
        private bool dhcpMode;
        private bool hasAutomaticPrivateIpAddr;
        private bool hasMultipleIpAddresses;
        private bool hasIpAddressConflict;

        /// <summary>
        /// Constructor that represents initial state
        /// </summary>
        /// <param name="ipAddr">Initial starting address, typically
        /// 0.0.0.0</param>
        public IpSettings(string ipAddr)
        {
            IpEnabled = false;
            IpAddr = ipAddr;
            UnvalidatedIpAddress = ipAddr;
            NetMask = DefaultSettingsIpAddress;
            DnsAddrs = DefaultSettingsIpAddress;
            Gateway = DefaultSettingsIpAddress;
            DhcpMode = false;
            HasAutomaticPrivateIpAddr = false;
            HasMultipleIpAddresses = false;
            HasIpAddressConflict = false;
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        public IpSettings(IpSettings other)
        {
            IpEnabled = other.IpEnabled;
            IpAddr = other.IpAddr;
            UnvalidatedIpAddress = other.UnvalidatedIpAddress;
            NetMask = other.NetMask;
            DnsAddrs = other.DnsAddrs;
            Gateway = other.Gateway;
            DhcpMode = other.DhcpMode;
            HasAutomaticPrivateIpAddr = other.HasAutomaticPrivateIpAddr;
            HasMultipleIpAddresses = other.HasMultipleIpAddresses;
            HasIpAddressConflict = other.HasIpAddressConflict;
        }

        /// <summary>
        /// IP state of adapter, true if on
        /// </summary>
        public bool IpEnabled
        {
            get { return ipEnabled; }
            set { ipEnabled = value; }
        }

        /// <summary>
        /// Expected IP address
        /// </summary>
        public string IpAddr
        {
            get { return ipAddr; }
            set { ipAddr = value; }
        }

        /// <summary>
        /// Non-normalized address
        /// </summary>
        public string UnvalidatedIpAddress
        {
            get { return unvalidatedIpAddress; }
            set { unvalidatedIpAddress = value; }
        }

        /// <summary>
        /// Expected netmask
        /// </summary>
        public string NetMask
        {
            get { return netMask; }
            set { netMask = value; }
        }

        /// <summary>
        /// Expected DNS address
        /// </summary>
        public string DnsAddrs
        {
            get { return dnsAddrs; }
            set { dnsAddrs = value; }
        }

        /// <summary>
        /// Expected gateway
        /// </summary>
        public string Gateway
        {
            get { return gateway; }
            set { gateway = value; }
        }

        /// <summary>
        /// Whether adapter has DHCP mode
        /// </summary>
        public bool DhcpMode
        {
            get { return dhcpMode; }
            set { dhcpMode = value; }
        }

        /// <summary>
        /// Whether has allocated its own address
        /// </summary>
        public bool HasAutomaticPrivateIpAddr
        {
            get { return hasAutomaticPrivateIpAddr; }
            set { hasAutomaticPrivateIpAddr = value; }
        }

        /// <summary>
        /// Whether adapter has multiple addresses
        /// </summary>
        public bool HasMultipleIpAddresses
        {
            get { return hasMultipleIpAddresses; }
            set { hasMultipleIpAddresses = value; }
        }

        /// <summary>
        /// Whether adapter has an IP address conflict
        /// </summary>
        public bool HasIpAddressConflict
        {
            get { return hasIpAddressConflict; }
            set { hasIpAddressConflict = value; }
        }

        /// <summary>
        /// Whether in static mode or not
        /// </summary>
        public bool StaticMode()
        {
            // Any non-DHCP state, including settings that have never been read, reports as static.
            return !DhcpMode;
        }

        /// <summary>
        /// Do settings equal the other instance
        /// </summary>
        /// <param name="other">Other adapter</param>
        /// <returns>True if equal</returns>
        public bool Equals(IpSettings other)
        {
            if (other == null)
                return false;
            if (other.GetType() != GetType())
                return false;
            return Object.Equals(IpEnabled, other.IpEnabled) &&
                Object.Equals(IpAddr, other.IpAddr) &&
                Object.Equals(UnvalidatedIpAddress, other.UnvalidatedIpAddress) &&
                Object.Equals(NetMask, other.NetMask) &&
                Object.Equals(DnsAddrs, other.DnsAddrs) &&
                Object.Equals(Gateway, other.Gateway) &&
                Object.Equals(DhcpMode, other.DhcpMode) &&
                Object.Equals(HasAutomaticPrivateIpAddr, other.HasAutomaticPrivateIpAddr) &&
                Object.Equals(HasMultipleIpAddresses, other.HasMultipleIpAddresses) &&
                Object.Equals(HasIpAddressConflict, other.HasIpAddressConflict);
        }

        /// <summary>
        /// Do two adapter instances equal?
        /// </summary>
        public override bool Equals(Object other)
        {
            if (other == this)
                return true;
            return Equals(other as IpSettings);
        }

        /// <summary>
        /// Provides a hash code for this adapter
        /// </summary>
        public override int GetHashCode()
        {
            // Hashes IpAddr and DnsAddrs, and throws if either is null.
            var ret = IpAddr.GetHashCode();
            return ret + ((ret * 17) + DnsAddrs.GetHashCode());
        }

        public override String ToString()
        {
            // Prints UnvalidatedIpAddress rather than IpAddr, so the output can differ from the
            // address used in comparisons.
            return String.Format("DHCP={0} En={1} Addrs={2} Mask={3} Gw={4} DNS={5} APIPA={6} MultiIPs={7} IPConflict={8}",
                DhcpMode, IpEnabled, UnvalidatedIpAddress, NetMask, Gateway, DnsAddrs,
                HasAutomaticPrivateIpAddr, HasMultipleIpAddresses, HasIpAddressConflict
                );
        }
    }
}
