using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Diagnostics;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes;
using System.ComponentModel.Composition;

namespace SolraLor
{
    /// <summary>
    /// Command that displays the details of a specified affinity.
    /// </summary>
    [Export(typeof(Command))]
    sealed class AffinityCommand : Command
    {
        /// <summary>Name of mandatory argument for the affinity information.</summary>
        const string AddressArgument = "address";

        readonly NetManager netManager;

        /// <inheritdoc cref="IHasDiagnosticsCommand.Cmd"/>
        public override CmdBase Cmd
        {
            get
            {
                return new Cmd("PAIRaffinity",
                                "Get the address of the domain which is paired to that of the supplied address.",
                                Execute,
                                new MandatoryArgument(AddressArgument, "The Address (or Domain name) to query."));
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="netManager">The SolraLor emulator.</param>
        [ImportingConstructor]
        AffinityCommand(NetManager netManager)
        {
            this.netManager = netManager;
        }

        /// <summary>
        /// Execution delegate for the command.
        /// </summary>
        void Execute(UserArgumentValues arguments)
        {
            string address;
            // The return value is ignored; the null check below covers a missing argument.
            arguments.GetValueForArgument(AddressArgument, out address);
            if (address == null)
            {
                return;
            }

            // LookupDomain prints its own reason on failure, so this line follows that message.
            var domain = DomainLookup.LookupDomain(address, this.netManager);
            if (domain == null)
            {
                Console.WriteLine("Could not resolve domain.");
                return;
            }
            // Lookup uses the resolved domain's address, so giving a name or an address for the
            // same domain gives the same result.
            var target = this.netManager.Domains.AffinityRegistry.Lookup(domain.Address);
            if (target == null)
            {
                Console.WriteLine("No affinities registered to {0}.", domain.Address);
                return;
            }

            // Only the paired domain's address is printed, not its name.
            Console.WriteLine(target.Address.ToString());
        }
    }

    /// <summary>
    /// Helper functions for domain related commands.
    /// </summary>
    static class DomainLookup
    {
        /// <summary>
        /// Look up the domain associated with the given address or domain name.
        /// </summary>
        internal static Domain LookupDomain(string value, NetManager netManager)
        {
            // Prints a message and returns null on any failure, so callers only need the null
            // check.
            Address address;
            if (!TryResolveAddress(value, netManager, out address))
            {
                return null;
            }

            var domain = netManager.Domains.GetDomain(address);
            if (domain == null)
            {
                Console.WriteLine("Error: failed to find domain with address '{0}'", address);
                return null;
            }

            return domain;
        }

        static bool TryResolveAddress(string value, NetManager netManager, out Address address)
        {
            // The first character decides the route: input starting with a digit is only ever
            // parsed as an address, never resolved as a name. Empty input goes down the name
            // route.
            if (value.Length > 0 && char.IsDigit(value[0]))
            {
                // Argument starts with a number so we'll treat it an address.
                if (!Address.TryParse(value, out address))
                {
                    Console.WriteLine("Unable to resolve '{0}' as address.", value);
                    return false;
                }
            }
            else
            {
                // Otherwise we'll treat it as a domain name and try to resolve that.
                address = netManager.Domains.Resolve(new DomainName(value), default(PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle));
                // A fully masked address is how the resolver reports that the name was not found.
                if (address.IsFullyMasked)
                {
                    Console.WriteLine("Unable to resolve '{0}'.", value);
                    return false;
                }
            }
            return true;
        }
    }
}
