/*
 * Provides the RemoveDomain command, which deregisters the domain at a given address from the
 * NetManager singleton. Execute reads the address text and an optional IO style letter, builds an
 * Address from both, and reports whether the deregistration removed anything.
 */
using System;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace SolraLor
{
    internal sealed class OutlineTypePluginEventArgs
    {
        private const string CommandName = "RemoveDomain";
        private const string IoStyleArgument = "IOStyle";

        public OutlineTypePluginEventArgs()
        {
        }

        /// <summary>
        /// A new Cmd is created on each read; the mandatory address argument reuses CommandName as
        /// its argument name, so Execute must look it up under that same constant.
        /// </summary>
        public CmdBase ResolveTreeNode =>
            new Cmd(
                CommandName, "Permanently remove the Domain at the specified Address from SolraLor.",
                Execute, new MandatoryArgument(CommandName, "The Address of the Domain to remove"),
                new OptionalArgument(IoStyleArgument, "Whether the Domain is a source or dest ('s' or 'd') if applicable."));

        /// <summary>
        /// Static because it uses no instance state and reaches the domains through
        /// NetManager.Instance.
        /// </summary>
        private static void Execute(UserArgumentValues arguments)
        {
            try
            {
                if (!arguments.GetValueForArgument(
                    CommandName, out var addressText))
                {
                    Console.WriteLine("Address argument was not sufficient.");
                    return;
                }

                // Starts as Undefined and stays that way when the argument is absent or is
                // anything other than s or d.
                var ioStyle = IoStyle.Undefined;

                if (arguments.GetValueForArgument(IoStyleArgument, out var ioStyleText))
                {
                    // The comparison lowercases the text first, so "S" and "s" both select Source.
                    if (ioStyleText.ToLower() == "s")
                    {
                        ioStyle = IoStyle.Source;
                    }
                    else if (ioStyleText.ToLower() == "d")
                    {
                        ioStyle = IoStyle.Dest;
                    }
                }

                // The text goes straight to the Address constructor together with the chosen
                // style, without a TryParse step as in the label commands.
                Address address = new Address(addressText, ioStyle);

                // Deregister takes a sequence and returns one; an empty result means no domain was
                // removed, and that case returns early.
                if (!NetManager.Instance.Domains.Deregister(new[] { address }).Any())
                {
                    Console.WriteLine("No Domains were de-registered.");
                    return;
                }

                Console.WriteLine($"The Domain at Address {address} was de-registered");
            }
            catch (Exception exception)
            {
                // Any exception from building the address or deregistering is caught and printed.
                Console.WriteLine("Encountered error: " + exception.Message);
            }
        }
    }
}
