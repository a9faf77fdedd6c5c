/*
 * Provides the RemoveDomain command, which de-registers domains from the NetManager singleton at
 * an address built from the user's text and an optional io style. The constant RemoveDomain serves
 * both as the command name and as the name of its mandatory argument.
 */
using System;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes;

namespace SolraLor
{
    internal sealed class ProcessSitePaneEditor
    {
        private const string RemoveDomain = "RemoveDomain";

        private const string IOStyle = "IOStyle";

        public CmdBase ConnectDevice => new Cmd(RemoveDomain, "Permanently remove the Domain at the " +
                                                                        "specified Address from SolraLor.", Execute,
                new MandatoryArgument(RemoveDomain, "The Address of the Domain to remove"),
                new OptionalArgument(IOStyle, "Whether the Domain is a source or dest " +
                                                          "('s' or 'd') if applicable."));


        private static void Execute( UserArgumentValues args ) {
            try {
                if (!args.GetValueForArgument(RemoveDomain, out string name)) {
                    Console.WriteLine("Address argument was not sufficient.");
                    return;
                }

                var ioStyle = RoutingAssignerArgs.IoStyle.Unknown;

                // Only 's' and 'd' are recognised, in either case; any other value, or no value,
                // leaves the style Unknown.
                if (args.GetValueForArgument(IOStyle, out string ioStyleString)) {
                    if (ioStyleString.ToLower() == "s")
                        ioStyle = RoutingAssignerArgs.IoStyle.Input;
                    else if (ioStyleString.ToLower() == "d")
                        ioStyle = RoutingAssignerArgs.IoStyle.Output;
                }

                var address = new Address(name, ioStyle);

                // The result is enumerated for emptiness only; an empty sequence means nothing was
                // removed at this address.
                var removed = NetManager.Instance.Domains.Deregister(address);

                if (!removed.Any()) {
                    Console.WriteLine("No Domains were de-registered.");
                    return;
                }

                // The message names the address once, even when more than one domain was removed.
                Console.WriteLine($"The Domain at Address {address} was de-registered");
            }
            catch ( Exception e ) {
                Console.WriteLine("Encountered error: " + e.Message);
            }
        }
    }
}
