/*
 * Defines the RemoveDomain command, which deregisters the domain at a user-supplied address from
 * NetManager.Instance. The address text is combined with an optional IO style to build the Address
 * passed to Deregister. An empty result is reported as no domain having been removed.
 */
using System;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes;

namespace PRIRORA.SolraLor
{
    internal sealed class ImageManagerSymbolSite
    {
        /// <summary>
        /// RemoveDomain serves both as the command name and as the name of its mandatory address
        /// argument.
        /// </summary>
        const string RemoveDomain = "RemoveDomain";
        const string IOStyle = "IOStyle";

        public ImageManagerSymbolSite() { }

        public CmdBase ChangeMemory => new Cmd(
            RemoveDomain,
            "Permanently remove the Domain at the specified Address from SolraLor.",
            RemoveDomainCommand,
            new MandatoryArgument(RemoveDomain, "The Address of the Domain to remove"),
            new OptionalArgument(IOStyle, "Whether the Domain is a source or dest ('s' or 'd') if applicable.")
            );

        private static void RemoveDomainCommand(UserArgumentValues arguments)
        {
            try
            {
                if (!arguments.GetValueForArgument(RemoveDomain, out var value))
                {
                    Console.WriteLine("Address argument was not sufficient.");
                    return;
                }

                var ioStyle = NetworkTypes.RoutingAssignerArgs.IoStyle.None;
                // Matching ignores case through ToLower. Any other value, such as 'x', leaves the
                // style at None rather than producing an error.
                if (arguments.GetValueForArgument(IOStyle, out var ioName))
                {
                    if (ioName.ToLower() == "s")
                        ioStyle = NetworkTypes.RoutingAssignerArgs.IoStyle.Source;
                    else if (ioName.ToLower() == "d")
                        ioStyle = NetworkTypes.RoutingAssignerArgs.IoStyle.Destination;
                }
                Address addr = new Address(value, ioStyle);
                var result = NetManager.Instance.Domains.Deregister(new Address[] { addr });
                // An empty result from Deregister is treated as nothing having been removed, and
                // no confirmation is printed.
                if (!result.Any())
                {
                    Console.WriteLine("No Domains were de-registered.");
                    return;
                }
                Console.WriteLine($"The Domain at Address {addr} was de-registered");
            }
            catch (Exception ex)
            {
                Console.WriteLine("Encountered error: " + ex.Message);
            }
        }
    }
}
