/*
 * Manages sub-host domains under the Logicals host, each addressed by the Logicals host ID paired
 * with a given host ID value. Existing sub-hosts can be listed or looked up by host ID, and a
 * missing one can be registered on demand. OptionsInfoSymbolSite relies on this to find or create
 * the sub-host that holds a logical device's slots.
 */
using System;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace SolraLor
{
    internal sealed class VectorResolverSymbolSite 
        : TemplateTableSymbolSite
    {
        private readonly QueueHelperSymbolSite logicalsHostProvider;
        internal VectorResolverSymbolSite(QueueHelperSymbolSite hostProvider)
            : base()
        {
            logicalsHostProvider = hostProvider;
        }

        public SubHost[] NavigateDomain
        {
            get
            {
                // The cast throws if any sub-domain of the Logicals host is not a SubHost.
                return ChangeCommand
                    .GetSubDomains(
                        logicalsHostProvider.ConnectPane, IoStyle.DoesNotMatter, Signals.None)
                    .Cast<SubHost>()
                    .ToArray();
            }
        }

        public Address RebuildPartition(HostID hostId)
        {
            // Pairs the Logicals host ID with the value of the given host ID.
            return new Address(logicalsHostProvider.ConnectPane.HostID, hostId.Value);
        }

        public SubHost BatchBuildComponent(HostID hostId, bool createIfMissing = false)
        {
            Address hostAddress = RebuildPartition(hostId);

            // A domain of another type at that address counts as missing; without createIfMissing
            // the result is then null.
            SubHost subHostDomain = ChangeCommand.GetDomain(hostAddress) as SubHost;
            if (subHostDomain != null)
            {
                return subHostDomain;
            }
            else if (createIfMissing)
            {
                return RegisterSubHost(hostId);
            }

            return null;
        }

        private SubHost RegisterSubHost(HostID hostId)
        {
            ushort ownerSubHost = RebuildPartition(hostId).SubHost;
            string name = hostId.ToString();
            // The new sub-host is named after the host ID's string form.
            var ownerHostDomain = new SubHost(logicalsHostProvider.LogicalsHost, ownerSubHost, name);

            // Throws if the domains manager refuses the new sub-host.
            if (!ChangeCommand.RegisterDomain(ownerHostDomain))
            {
                throw new InvalidOperationException();
            }

            return ownerHostDomain;
        }
    }
}
