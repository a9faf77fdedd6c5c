/*
 * Defines PAIRaffinity, which turns a name or address into a domain and prints the address of the
 * domain paired with it in the affinity registry. ActionStackActivityService.BuildMemory performs
 * the resolution: TryResolveAddress parses input that starts with a digit as an address and
 * resolves any other input as a domain name, and the domain is then looked up by that address.
 * Each failing step prints its own message and returns null or false, so the command simply stops.
 */
using System;
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Diagnostics;
using PRIRORA.SolraLor.Diagnostics.Affinity;
using PRIRORA.SolraLor.Domains;

namespace SolraLor
{
    [Export(typeof(Command))]
    internal sealed class SymbolContextActivityService : Command
    {
        private const string AddressArgument = "address";
        private readonly NetManager netManager;

        [ImportingConstructor]
        private SymbolContextActivityService(NetManager netManager)
        {
            this.netManager = netManager;
        }

        public override CmdBase Cmd
        {
            get
            {
                return new Cmd("PAIRaffinity",
                    "Get the address of the domain which is paired to that of the supplied address.",
                    ShowPairedDomain,
                    new MandatoryArgument(AddressArgument, "The Address (or Domain name) to query."));
            }
        }

        private void ShowPairedDomain(UserArgumentValues args)
        {
            string name;
            args.GetValueForArgument(AddressArgument, out name);
            if (name == null)
                return;

            // BuildMemory has already printed the specific reason before this generic message
            // appears.
            Domain domain = ActionStackActivityService.BuildMemory(name, netManager);
            if (domain == null)
            {
                Console.WriteLine("Could not resolve domain.");
                return;
            }

            // The registry is keyed by the resolved domain's address, not by the raw input text.
            Domain pairedDomain = netManager.Domains.AffinityRegistry.Lookup(domain.Address);
            if (pairedDomain == null)
            {
                Console.WriteLine("No affinities registered to {0}.", domain.Address);
                return;
            }

            Console.WriteLine(pairedDomain.Address.ToString());
        }
    }

    /// <summary>
    /// Name-to-domain resolution used by the PAIRaffinity command; it writes errors to the console
    /// itself.
    /// </summary>
    internal static class ActionStackActivityService
    {
        internal static Domain BuildMemory(string name, NetManager netManager)
        {
            Address address;
            // On failure TryResolveAddress has already printed why, so this returns null without a
            // further message.
            if (!TryResolveAddress(name, netManager, out address))
                return null;

            // Try to find and return the domain.
            Domain domain = netManager.Domains.GetDomain(address);
            if (domain == null)
            {
                Console.WriteLine("Error: failed to find domain with address '{0}'",
                    address);
                return null;
            }

            return domain;
        }

        /// <summary>
        /// Input such as "1abc" goes to Address.TryParse, while "abc" or an empty string goes to
        /// the name resolver. Returns false after printing a message, and true when the address is
        /// usable.
        /// </summary>
        private static bool TryResolveAddress(string name, NetManager netManager, out Address address)
        {
            // Try to resolve the target name into an SolraLor address.
            if (name.Length > 0 && Char.IsDigit(name[0]))
            {
                // Assume we are parsing an address.
                if (!Address.TryParse(name, out address))
                {
                    Console.WriteLine("Unable to resolve '{0}' as address.", name);
                    return false;
                }
            }
            else
            {
                address = netManager.Domains.Resolve(
                    new DomainName(name));
                // A fully masked address is treated as the resolver's not-found result.
                if (address.IsFullyMasked)
                {
                    Console.WriteLine("Unable to resolve '{0}'.", name);
                    return false;
                }
            }
            return true;
        }
    }
}
