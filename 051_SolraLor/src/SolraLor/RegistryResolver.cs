/*
 * Implements RemoveDomain, which permanently de-registers the domain at a given address from the
 * singleton net manager. The command name and its mandatory address argument share one constant
 * string, and an optional IO style picks source or dest. The handler reads the address and
 * converts the style. It then builds an Address and reports whether deregistration removed
 * anything.
 */
using System;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.NetworkTypes;

namespace SolraLor
{
    internal sealed class RegistryResolver
    {
        private const string ArgCriteria = "RemoveDomain";
        private const string ArgDomainStyle = "IOStyle";

        public CmdBase ReplaceMemory
        {
            get
            {
                return new Cmd(
                    ArgCriteria,
                    "Permanently remove the Domain at the specified Address from SolraLor.",
                    ExtractAssembly,
                    new MandatoryArgument(ArgCriteria, "The Address of the Domain to remove"),
                    new OptionalArgument(ArgDomainStyle, "Whether the Domain is a source or dest ('s' or 'd') if applicable."));
            }
        }

        private static void ExtractAssembly(UserArgumentValues args)
        {
            try
            {
                if (!args.GetValueForArgument(ArgCriteria, out string addressString))
                {
                    Console.WriteLine("Address argument was not sufficient.");
                    return;
                }
                RoutingAssignerArgs.IoStyle styleConverted = RoutingAssignerArgs.IoStyle.None;
                // The comparison ignores case through ToLower. "s" or "S" selects Source, and "d"
                // or "D" selects Dest. Any other value, or no value, leaves the style as None.
                if (args.GetValueForArgument(ArgDomainStyle, out string style))
                {
                    if (style.ToLower() == "s")
                    {
                        styleConverted = RoutingAssignerArgs.IoStyle.Source;
                    }
                    else if (style.ToLower() == "d")
                    {
                        styleConverted = RoutingAssignerArgs.IoStyle.Dest;
                    }
                }
                Address address = new Address(addressString, styleConverted);
                // Deregister takes a collection and returns a sequence, and an empty result is
                // read as nothing removed. Any exception here or from building the Address is
                // caught below and only its message is printed.
                if (!NetManager.Instance.Domains.Deregister(new[] { address }).Any())
                {
                    Console.WriteLine("No Domains were de-registered.");
                    return;
                }

                Console.WriteLine($"The Domain at Address {address} was de-registered");
            }
            catch (Exception ex)
            {
                Console.WriteLine("Encountered error: " + ex.Message);
            }
        }
    }
}
