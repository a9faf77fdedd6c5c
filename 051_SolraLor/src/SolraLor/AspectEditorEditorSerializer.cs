/*
 * Registers a console command that removes a Domain from the shared NetManager, given its Address
 * text and an optional source or destination hint. The callback reads the mandatory address and
 * maps the optional style letter to an IoStyle. It then builds an Address and reports whether
 * Deregister returned any removed entries. Every failure, including an exception, is written to
 * the console rather than thrown.
 */
using System;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.NetworkTypes;

namespace SolraLor
{
    sealed class AspectEditorEditorSerializer
    {
        const string removeDomain = "RemoveDomain";
        const string ioStyleArg = "IOStyle";

        public AspectEditorEditorSerializer()
        {
        }

        /// <summary>
        /// Each read of this property builds a new Cmd. The address argument reuses the command
        /// name as its key.
        /// </summary>
        public CmdBase PublishSelection =>
            new Cmd(
                removeDomain,
                "Permanently remove the Domain at the specified Address from SolraLor.",
                OnRemoveDomain,
                new MandatoryArgument(removeDomain, "The Address of the Domain to remove"),
                new OptionalArgument(ioStyleArg, "Whether the Domain is a source or dest ('s' or 'd') if applicable."));

        private static void OnRemoveDomain(UserArgumentValues args)
        {
            try
            {
                if (!args.GetValueForArgument(removeDomain, out var addressText))
                {
                    Console.WriteLine("Address argument was not sufficient.");
                    return;
                }

                // The style stays Unknown when the argument is absent or is anything other than s
                // or d. The comparison ignores case, so "S" maps to Source.
                RoutingAssignerArgs.IoStyle ioStyle = RoutingAssignerArgs.IoStyle.Unknown;
                if (args.GetValueForArgument(ioStyleArg, out var ioStyleText))
                {
                    if (ioStyleText.ToLower() == "s")
                    {
                        ioStyle = RoutingAssignerArgs.IoStyle.Source;
                    }
                    else if (ioStyleText.ToLower() == "d")
                    {
                        ioStyle = RoutingAssignerArgs.IoStyle.Destination;
                    }
                }

                Address address = new Address(addressText, ioStyle);
                // Deregister returns a sequence. An empty result means nothing matched the
                // address, and that is reported instead of success.
                if (!NetManager.Instance.Domains.Deregister(address).Any())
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
