using System;
using PRIRORA.CmdInterp;

namespace PRIRORA.SolraLor
{
    /// <summary>
    /// Holds context-specific Diagnostics.
    /// </summary>
    internal sealed class DiagAffinity
    {
        private const string remoteNetAddressArgumentName = "address";
        private readonly NetManager netManager;

        internal DiagAffinity(NetManager netManager)
        {
            this.netManager = netManager;
        }

        /// <summary>
        /// Gets a CmdBase instance for obtaining the partner - that is, the SolraLor Domain with an affinity to the Domain - of a Domain addressed
        /// by the supplied Net address.
        /// </summary>
        public CmdBase Command
        {
            get
            {
                // Prints only the partner's address; the argument may be a numeric address or a
                // domain name.
                return new Cmd("PAIRaffinity", "Get the address of the domain which is paired to that of the supplied address.", Print,
                    new MandatoryArgument(remoteNetAddressArgumentName, "The Address (or Domain name) to query."));
            }
        }

        private void Print(UserArgumentValues args)
        {
            string addressLiteral;
            args.GetValueForArgument(DiagAffinity.remoteNetAddressArgumentName, out addressLiteral);
            // A missing argument ends the command with no output.
            if (addressLiteral == null)
                return;

            // ResolveDomain writes its own error before returning null, so this adds a second
            // line.
            Domains.Domain queriedDomain = DomainLookup.ResolveDomain(addressLiteral, netManager);
            if (queriedDomain == null)
            {
                Console.WriteLine("Could not resolve domain.");
                return;
            }

            // The affinity registry is keyed by the resolved domain's address, not the literal
            // typed by the user.
            Domains.Domain domain = netManager.Domains.AffinityRegistry.Lookup(queriedDomain.Address);
            if (domain == null)
            {
                Console.WriteLine(string.Format("No affinities registered to {0}.", queriedDomain.Address));
                return;
            }

            Console.WriteLine(domain.Address.ToString());
        }
    }
}
