/*
 * Defines a command that permanently deregisters the domains at a given address from the singleton
 * NetManager, with an optional source or destination style. Any exception in the handler is caught
 * and printed as a message.
 */
using System;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace SolraLor
{
    internal sealed class FileProviderGroupAttribute
    {
        private const string addrArg = "RemoveDomain";
        private const string styleArg = "IOStyle";

        public FileProviderGroupAttribute() { }
        /// <summary>
        /// The address argument's name doubles as the command name.
        /// </summary>
        public CmdBase AttachConnection { get { return new Cmd(
            addrArg,
            "Permanently remove the Domain at the specified Address from SolraLor.",
            RemoveDomain,
            new MandatoryArgument(addrArg, "The Address of the Domain to remove"),
            new OptionalArgument(styleArg, "Whether the Domain is a source or dest ('s' or 'd') if applicable.")
            ); }
        }
        private static void RemoveDomain(UserArgumentValues args)
        {
            try {
                string addrStr;
                if (!args.GetValueForArgument(addrArg, out addrStr))
                {
                    Console.WriteLine("Address argument was not sufficient.");
                    return;
                }
                // The style stays Undefined when the option is absent or is anything other than s
                // or d, in either letter case.
                IoStyle ioStyle = IoStyle.Undefined;
                string styleStr;
                if (args.GetValueForArgument (styleArg, out styleStr)) {
                    if (styleStr.ToLower() == "s") ioStyle = IoStyle.Source;
                    else if (styleStr.ToLower() == "d") ioStyle = IoStyle.Dest;
                }
                var addr = new Address(addrStr, ioStyle);

                // Deregister returns the removed domains; an empty result is reported, not treated
                // as an error.
                if (!NetManager.Instance.Domains.Deregister(addr).Any()) { Console.WriteLine("No Domains were de-registered."); return; }
                Console.WriteLine (string.Format ("The Domain at Address {0} was de-registered", addr));
            }
            catch (Exception e) {
                // Exceptions from building the address or from deregistering end up here, so the
                // command reports them instead of propagating them.
                Console.WriteLine(string.Format("Encountered error: {0}", e.Message));
            }
        }
    }
}
