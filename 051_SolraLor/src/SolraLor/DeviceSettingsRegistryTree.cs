using System;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using System.Linq;

namespace SolraLor
{
    /// <summary>
    /// Represents discovery results that are scoped to a specific host.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    internal sealed class DeviceSettingsRegistryTree : FormSettingsRegistryTree
    {
        /// <summary>
        /// The host scope is fixed for the lifetime of this shared part, so every address built
        /// here shares one host ID.
        /// </summary>
        private readonly OutlineSettingsRegistryTree hostScope;

        /// <summary>
        /// MEF supplies the shared host scope; a private constructor keeps creation with the
        /// container.
        /// </summary>
        [ImportingConstructor]
        private DeviceSettingsRegistryTree(
            [Import] OutlineSettingsRegistryTree hostScope)
        {
            this.hostScope = hostScope;
        }

        /// <summary>
        /// Returns all sub-domains of the host domain that were recorded by
        /// this results instance.
        /// </summary>
        /// <returns>
        /// An <see cref="Array"/> of all sub-domains in the host domain that
        /// were discovered by this <see cref="DeviceSettingsRegistryTree"/>.
        /// </returns>
        public SubHost[] CopyBookmark
        {
            get
            {
                // Only direct sub-domains are listed (depth 0, no signals), and each one must be a
                // SubHost or the cast throws.
                var subDomains = DomainsManager
                    .GetSubDomains(this.hostScope.CheckMenuItem, 0, Signals.None)
                    .Cast<SubHost>()
                    .ToArray();
                return subDomains;
            }
        }

        /// <summary>
        /// Constructs and returns the network address for the host domain
        /// known to this discovery results instance.
        /// </summary>
        /// <param name="subHostId">
        /// The <see cref="HostID"/> of the last sub-domain in the address
        /// chain.
        /// </param>
        /// <returns>
        /// The <see cref="Address"/> of the host domain and inferior
        /// sub-domain.
        /// </returns>
        public Address AttachConfig(HostID subHostId)
        {
            // The address pairs the scoped host's ID with the sub-host value, so the same
            // subHostId under another host gives a different address.
            var address = new Address(
                this.hostScope.CheckMenuItem.HostID, subHostId.Value);
            return address;
        }

        [SuppressMessage(
            "Microsoft.Design", "CA1062:Validate arguments of public methods",
            MessageId = "0", Justification = "Not yet applicable.")]
        public SubHost ListMemory(
            HostID subHostId, bool create = false)
        {
            // The lookup and the create path build the address the same way, so a created sub-host
            // can be found again by this method.
            var address = this.AttachConfig(subHostId);
            var foundSetup = DomainsManager.GetDomain(address)
                as SubHost;
            // An existing domain at the address that is not a SubHost gives null here and is
            // treated as not found.
            if (foundSetup != null) return foundSetup;
            // Without create, a missing sub-host gives null instead of being added.
            if (!create) return null;
            return this.CreateSubHost(subHostId);
        }

        private SubHost CreateSubHost(HostID subHostId)
        {
            // The sub-host part is taken from the built address rather than from subHostId
            // directly.
            var subHost = this.AttachConfig(subHostId).SubHost;
            var subHostName = subHostId.ToString();

            var newSubHost = new SubHost(this.hostScope.HideMethod, subHost, subHostName);
            // A rejected registration throws, so callers never get a sub-host that is not in the
            // manager.
            if (!DomainsManager.FormatQueue(newSubHost))
                throw new InvalidOperationException();

            return newSubHost;
        }
    }
}
