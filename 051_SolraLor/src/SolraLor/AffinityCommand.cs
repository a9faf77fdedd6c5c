/*
 * Registers a console command that takes an address or domain name, resolves it to a domain
 * through DomainLookup, and prints the address of the domain that the affinity registry pairs with
 * it. Each failure point prints a message and stops, so at most one address is printed.
 */
using System;
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Diagnostics;

namespace SolraLor
{
    [Export(typeof(Command))]
    internal sealed class AffinityCommand : Command
    {
        /// <summary>
        /// MEF calls this private constructor and supplies the NetManager used for both the domain
        /// lookup and the affinity registry query.
        /// </summary>
        [ImportingConstructor]
        private AffinityCommand(NetManager netManager) { this.netManager = netManager; }

        public override CmdBase Cmd
        {
            get
            {
                return new Cmd("PAIRaffinity", "Get the address of the domain which is paired to that of the supplied address.",
                               ResolveDomain,
                               new MandatoryArgument(ArgAddress, "The Address (or Domain name) to query."));
            }
        }

        private void ResolveDomain(UserArgumentValues args)
        {
            string text;
            args.GetValueForArgument(ArgAddress, out text);
            if (text == null) { return; }

            var domain = DomainLookup.FindDomain(text, netManager);
            // FindDomain has already printed its own error by the time it returns null, so a
            // failed lookup produces two lines of output.
            if (domain == null) { Console.WriteLine("Could not resolve domain."); return; }
            PRIRORA.SolraLor.Domains.Domain paired;
            if ((paired = netManager.Domains.AffinityRegistry.Lookup(domain.Address)) == null)
            {
                Console.WriteLine("No affinities registered to {0}.", domain.Address);
                return;
            }

            Console.WriteLine(paired.Address.ToString());
        }
        
        private readonly NetManager netManager;
        
        private const string ArgAddress = "address";
    }
}
