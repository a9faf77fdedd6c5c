/*
 * Defines the RemoveDomain console command. It reads an address and an optional source or
 * destination style from the user arguments, builds an Address and asks the NetManager singleton's
 * domain registry to deregister it, then reports the result on the console. The handler catches
 * any exception and prints its message, so a failed removal does not escape the command.
 */
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolraLor 
{
    /// <summary>
    /// Makes a remove domain command.
    /// </summary>
    internal sealed class Route_DM 
    {
        /// <summary>
        /// The command name is also used as the name of its mandatory address argument.
        /// </summary>
        private const string RemoveDomainName = "RemoveDomain";

        private const string IoStyleArg   = "IOStyle";

      public Route_DM() 
      {
      }
      
      public CmdBase Command 
      {
            get 
            {
                return new Cmd( RemoveDomainName, "Permanently remove the Domain at the specified Address from SolraLor.", RemoveDomain, 
                    new MandatoryArgument( RemoveDomainName, "The Address of the Domain to remove" ),
                    new OptionalArgument(  IoStyleArg,   "Whether the Domain is a source or dest ('s' or 'd') if applicable." )
                );
            }
        }

        private static void RemoveDomain( UserArgumentValues args ) 
        {
            try 
            {
                string addrString;
                if( !args.GetValueForArgument( RemoveDomainName, out addrString )) 
                {
                    Console.WriteLine( "Address argument was not sufficient." );
                    return;
                }

                IoStyle style = IoStyle.NotSpecified;
                string styleString;
                if( args.GetValueForArgument( IoStyleArg, out styleString )) 
                {
                    // Matching ignores case, and any other value, such as 'x', leaves the style as
                    // NotSpecified instead of failing.
                    if      ( styleString.ToLower() == "s" ) {
                        style = IoStyle.SourceOnly;
                    }
                    else if ( styleString.ToLower() == "d" ) {
                        style = IoStyle.DestinationOnly;
                    }
                }

                Address addr = new Address( addrString, style);

                // Deregister takes a batch of addresses, so the single address is wrapped in an
                // array. An empty result means nothing matched, and that is reported in place of
                // the success line.
                IEnumerable<Domain> deregistered = NetManager.Instance.Domains.Deregister( new Address[]{ addr });
                if( !deregistered.Any() ) 
                {
                    Console.WriteLine( "No Domains were de-registered." );
                    return;
                }

                Console.WriteLine( string.Format( "The Domain at Address {0} was de-registered", addr ));
            }
            catch( Exception ex ) 
            {
                Console.WriteLine( "Encountered error: " + ex.Message );
            }
        }
    }
}
