/*
 * Deregisters the domains at an address typed by the user. The command is exported through MEF
 * under the Command contract. Its handler builds an Address from the mandatory address text plus
 * an optional source/destination flag. It then asks the shared NetManager instance to deregister
 * that address and reports whether anything was removed.
 */
using System;
using System.Linq;
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Diagnostics;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace SolraLor
{
    /// <summary>
    /// Exporting under the Command contract lets a MEF composition container discover this command
    /// without explicit registration.
    /// </summary>
    [Export(typeof(Command))]
    internal sealed class RemoveDomainCommand : Command
    {
        private const string CommandName = "RemoveDomain";
        private const string IoStyleArgument = "IOStyle";

        public override CmdBase Cmd
        {
            get
            {
                return new Cmd(
                    CommandName,
                    "Permanently remove the Domain at the specified Address from SolraLor.",
                    Execute,
                    new MandatoryArgument(CommandName, "The Address of the Domain to remove"),
                    new OptionalArgument(IoStyleArgument, "Whether the Domain is a source or dest ('s' or 'd') if applicable."));
            }
        }

        private static void Execute(UserArgumentValues args)
        {
            try
            {
                string hostedAddress;
                if (args.GetValueForArgument(CommandName, out hostedAddress) == false)
                {
                    Console.WriteLine("Address argument was not sufficient.");
                    return;
                }

                // Without the flag, or with any value other than s or d, the address is built with
                // IoStyle.None.
                var ioStyle = IoStyle.None;
                string ioStyleValue;
                if (args.GetValueForArgument(IoStyleArgument, out ioStyleValue))
                {
                    // ToLower makes the match case-insensitive, so 'S' and 's' both select Source.
                    if (ioStyleValue.ToLower() == "s")
                    {
                        ioStyle = IoStyle.Source;
                    }
                    else if (ioStyleValue.ToLower() == "d")
                    {
                        ioStyle = IoStyle.Destination;
                    }
                }

                var Address = new Address(hostedAddress, ioStyle);
                var removedDomains = NetManager.Instance.Domains.Deregister(Address);
                // Deregister returns the removed domains. An empty result means nothing matched
                // the address and style.
                if (removedDomains.Any() == false)
                {
                    Console.WriteLine("No Domains were de-registered.");
                    return;
                }

                Console.WriteLine(string.Format("The Domain at Address {0} was de-registered", Address));
            }
            catch (Exception ex)
            {
                Console.WriteLine("Encountered error: " + ex.Message);
            }
        }
    }
}
