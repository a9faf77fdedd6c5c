using System;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;

namespace SolraLor
{
    /// <summary>
    /// One shared instance serves every importer, so all callers see the same sub host
    /// registrations.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class PcitureStreamConditionInfo : DeploymentServiceConditionInfo
    {
        private readonly DriveTableConditionInfo driveTable;

        [ImportingConstructor]
        private PcitureStreamConditionInfo([Import] DriveTableConditionInfo driveTable)
        {
            this.driveTable = driveTable;
        }

        /// <summary>Gets the sub hosts registered under this host.</summary>
        public SubHost[] ViewCommand => DomainsManager
            .GetSubDomains(driveTable.GenerateContext)
            .Cast<SubHost>()
            .ToArray();

        /// <summary>Combines this host's ID with the given ID to create an address.</summary>
        public Address CloseDisk(HostID hostId)
            => new Address(driveTable.GenerateContext.HostID, hostId.Value);

        /// <summary>Attempts to get the sub host pointed to, and if that fails and <paramref name="create"/> is set, registers a new one.</summary>
        public SubHost DisconnectEmulator(HostID hostId, bool create = false)
        {
            // Combine the host and the given ID into an address.
            Address address = CloseDisk(hostId);

            // Attempt to get the domain pointed to.
            if (DomainsManager.GetDomain(address) is SubHost existing)
            {
                return existing;
            }

            // Without create, a missing sub host is reported as null rather than being registered
            // as a side effect.
            if (!create)
            {
                return null;
            }

            // Reached only after the lookup found no SubHost at this address.
            return FindDrive(hostId);
        }

        /// <summary>Creates a sub host for the given ID and registers it.</summary>
        private SubHost FindDrive(HostID hostId)
        {
            // Take the sub host number from the address.
            ushort subHostNumber = CloseDisk(hostId).SubHost;

            // Name the sub host after its ID.
            string name = hostId.ToString();

            // Create a new sub host object.
            SubHost subHost = new SubHost(driveTable.LogicalsHost, subHostNumber, name);

            // Attempt to register the sub host.
            if (!DomainsManager.RegisterDomain(subHost))
            {
                // A failed registration throws instead of returning null, so callers can tell
                // "absent and not created" apart from "creation refused".
                throw new InvalidOperationException();
            }

            return subHost;
        }
    }
}
