/*
 * Provides the PAIRaffinity console command. It takes an address or domain name, resolves it to a
 * Domain through Route_DM_GA.LookupDomain, and prints the address of the domain paired with it in
 * the affinity registry.
 */
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.CmdInterp;
using System;

namespace SolraLor
{
    /// <summary>
    /// Replise command to get the <see cref="Affinity"/> groups.
    /// </summary>
    internal sealed class Route_PAIRaffinity 
    {
        private const string AddressArg = "address";

        private readonly NetManager netManager;

        internal Route_PAIRaffinity( NetManager manager ) 
        {
            netManager = manager;
        }

        public CmdBase Command
        {
            get 
            {
                return new Cmd( "PAIRaffinity", 
                    "Get the address of the domain which is paired to that of the supplied address.",
                    PrintAffinity, new MandatoryArgument( 
                        AddressArg, "The Address (or Domain name) to query."
                    )
                );
            }
        }

        private void PrintAffinity( UserArgumentValues args ) 
        {
            string addrString;
            // The return value is ignored, and only a null string stops the handler here, without
            // a message.
            args.GetValueForArgument( AddressArg, out addrString );
            if( addrString == null ) 
            {
                return;
            }

            Domain domain = Route_DM_GA.LookupDomain( addrString, netManager );
            // LookupDomain has already printed the specific reason, so this adds a second, general
            // line.
            if( domain == null ) 
            {
                Console.WriteLine( "Could not resolve domain." );
                return;
            }

            // The lookup uses the resolved domain's address rather than the raw input, so a name
            // and its numeric address give the same answer.
            Domain other = netManager.Domains.AffinityRegistry.Lookup( domain.Address );
            if( other == null ) 
            {
                Console.WriteLine( string.Format(
                    "No affinities registered to {0}.", domain.Address
                ));

                return;
            }

            Console.WriteLine( other.Address.ToString() );
        }
    }
}
