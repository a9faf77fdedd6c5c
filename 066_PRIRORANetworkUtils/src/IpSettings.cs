/*
 * Holds one adapter's IP configuration as plain mutable properties, with a copy constructor for
 * snapshots and value equality over all ten fields. AdapterSubnetValidation reads IpEnabled,
 * IpAddr and NetMask from it, and treats the DefaultSettingsIpAddress text as meaning no address.
 */
using System;

namespace PRIRORA.NetworkUtils
{
    /// <summary>
    /// IP adapter settings. This is most of what we get out of WMI/Win32_NetworkAdapterConfiguration
    /// for a particular adapter.
    /// </summary>
    public class IpSettings
    {
        /// <summary>
        /// Placeholder for unset addresses. The first constructor fills the mask, DNS and gateway
        /// with it, and the subnet check treats an IpAddr equal to this text as having no address.
        /// </summary>
        public const string DefaultSettingsIpAddress = "0.0.0.0";

        private bool ipEnabled;
        private string ipAddr;
        /// <summary>
        /// Stored apart from IpAddr. The first constructor sets both to the same value, but later
        /// assignments can make them differ, and ToString reports this one.
        /// </summary>
        private string unvalidatedIpAddress;
        private string netMask;
        private string dnsAddrs;
        private string gateway;
        private bool dhcpMode;
        private bool hasAutomaticPrivateIpAddr;
        private bool hasMultipleIpAddresses;
        private bool hasIpAddressConflict;

        /// <summary>
        /// A fresh instance is IP disabled, so the subnet check ignores it until IpEnabled is set.
        /// The ipAddr argument is stored unchanged in both address fields.
        /// </summary>
        public IpSettings(string ipAddr)
        {
            this.IpEnabled= false;
            this.IpAddr = ipAddr;
            this.UnvalidatedIpAddress = ipAddr;
            this.NetMask = DefaultSettingsIpAddress;
            this.DnsAddrs = DefaultSettingsIpAddress;
            this.Gateway = DefaultSettingsIpAddress;
            this.DhcpMode = false;
            this.HasAutomaticPrivateIpAddr = false;
            this.HasMultipleIpAddresses = false;
            this.HasIpAddressConflict = false;
        }

        /// <summary>
        /// Field-by-field copy. Strings are immutable, so sharing them does not couple the two
        /// objects. A null other throws NullReferenceException.
        /// </summary>
        public IpSettings(IpSettings other)
        {
            this.IpEnabled = other.IpEnabled;
            this.IpAddr = other.IpAddr;
            this.UnvalidatedIpAddress = other.UnvalidatedIpAddress;
            this.NetMask = other.NetMask;
            this.DnsAddrs = other.DnsAddrs;
            this.Gateway = other.Gateway;
            this.DhcpMode = other.DhcpMode;
            this.HasAutomaticPrivateIpAddr = other.HasAutomaticPrivateIpAddr;
            this.HasMultipleIpAddresses = other.HasMultipleIpAddresses;
            this.HasIpAddressConflict = other.HasIpAddressConflict;
        }

        public bool IpEnabled
        {
            get
            {
                return ipEnabled;
            }

            set
            {
                ipEnabled = value;
            }
        }

        public string IpAddr
        {
            get
            {
                return ipAddr;
            }

            set
            {
                ipAddr = value;
            }
        }

        public string UnvalidatedIpAddress
        {
            get
            {
                return unvalidatedIpAddress;
            }

            set
            {
                unvalidatedIpAddress = value;
            }
        }

        public string NetMask
        {
            get
            {
                return netMask;
            }

            set
            {
                netMask = value;
            }
        }

        public string DnsAddrs
        {
            get
            {
                return dnsAddrs;
            }

            set
            {
                dnsAddrs = value;
            }
        }

        public string Gateway
        {
            get
            {
                return gateway;
            }

            set
            {
                gateway = value;
            }
        }

        public bool DhcpMode
        {
            get
            {
                return dhcpMode;
            }

            set
            {
                dhcpMode = value;
            }
        }

        public bool HasAutomaticPrivateIpAddr
        {
            get
            {
                return hasAutomaticPrivateIpAddr;
            }

            set
            {
                hasAutomaticPrivateIpAddr = value;
            }
        }

        public bool HasMultipleIpAddresses
        {
            get
            {
                return hasMultipleIpAddresses;
            }

            set
            {
                hasMultipleIpAddresses = value;
            }
        }

        public bool HasIpAddressConflict
        {
            get
            {
                return hasIpAddressConflict;
            }

            set
            {
                hasIpAddressConflict = value;
            }
        }

        /// <summary>
        /// Simply the inverse of DhcpMode; there is no separate flag for static addressing.
        /// </summary>
        public bool StaticMode()
        {
            return !this.DhcpMode;
        }

        /// <summary>
        /// Compares every field, including UnvalidatedIpAddress. The exact type check means an
        /// instance of a derived class never equals a base instance.
        /// </summary>
        public bool Equals(IpSettings other)
        {
            if (other == null)
            {
                return false;
            }

            if (other.GetType() != this.GetType())
            {
                return false;
            }

            return Object.Equals(this.IpEnabled, other.IpEnabled) &&
                    Object.Equals(this.IpAddr, other.IpAddr) &&
                    Object.Equals(this.UnvalidatedIpAddress, other.UnvalidatedIpAddress) &&
                    Object.Equals(this.NetMask, other.NetMask) &&
                    Object.Equals(this.DnsAddrs, other.DnsAddrs) &&
                    Object.Equals(this.Gateway, other.Gateway) &&
                    Object.Equals(this.DhcpMode, other.DhcpMode) &&
                    Object.Equals(this.HasAutomaticPrivateIpAddr, other.HasAutomaticPrivateIpAddr) &&
                    Object.Equals(this.HasMultipleIpAddresses, other.HasMultipleIpAddresses) &&
                    Object.Equals(this.HasIpAddressConflict, other.HasIpAddressConflict);
        }

        public override bool Equals(object other)
        {
            if (Object.ReferenceEquals(other, this))
            {
                return true;
            }

            // An argument that is not an IpSettings becomes null through the as cast, and so
            // yields false.
            return this.Equals(other as IpSettings);
        }

        /// <summary>
        /// Uses only IpAddr and DnsAddrs, both of which Equals compares, so equal objects hash
        /// equally. The value works out to 18*h(IpAddr) + h(DnsAddrs). Both must be non-null, or
        /// this throws NullReferenceException.
        /// </summary>
        public override int GetHashCode()
        {
            int result = this.IpAddr.GetHashCode();
            return result + (result * 17 + this.DnsAddrs.GetHashCode());
        }

        public override string ToString()
        {
            // The address shown is UnvalidatedIpAddress, so a trace line can differ from IpAddr
            // when the two have been set differently.
            return string.Format("DHCP={0} En={1} Addrs={2} Mask={3} Gw={4} DNS={5} APIPA={6} MultiIPs={7} IPConflict={8}", 
                this.DhcpMode, this.IpEnabled, this.UnvalidatedIpAddress, this.NetMask, 
                this.Gateway, this.DnsAddrs, this.HasAutomaticPrivateIpAddr, 
                this.HasMultipleIpAddresses, this.HasIpAddressConflict);
        }
    }
}
