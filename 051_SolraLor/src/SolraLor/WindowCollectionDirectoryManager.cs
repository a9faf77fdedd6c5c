/*
 * Defines the RemoveDomain command, which builds an Address from the raw text and an optional
 * source or dest style. It then asks the NetManager singleton's domain registry to deregister that
 * address. The command object is rebuilt on each read of ConnectToolbox, and the handler is
 * static, so it keeps no state of its own. Exceptions, including any raised while building the
 * Address from bad text, are caught and printed.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using System;
using System.Linq;

namespace SolraLor
{
    internal sealed class WindowCollectionDirectoryManager
    {
        /// <summary>
        /// This one string is both the command name and the name of its mandatory address argument.
        /// </summary>
        private const string removeDomainName = "RemoveDomain";
        private const string ioStyleArgName = "IOStyle";

        public WindowCollectionDirectoryManager()
        { }
        
        public CmdBase ConnectToolbox
        {
            get 
            {
                return new Cmd(
                    name: removeDomainName,
                    description: "Permanently remove the Domain at the specified Address from SolraLor.",
                    action: HandleRemoveDomain,
                    args: new Argument[]
                    {
                        new MandatoryArgument(
                            argName: removeDomainName,
                            description: "The Address of the Domain to remove"),
                        new OptionalArgument(
                            argName: ioStyleArgName,
                            description: "Whether the Domain is a source or dest ('s' or 'd') if applicable.")
                    }); ;
            }
        } // ConnectToolbox

        private static void HandleRemoveDomain(UserArgumentValues args)
        {
            try
            {
                // Raw Address.
                if (!args.GetValueForArgument(removeDomainName, out string rawAddress))
                {
                    Console.WriteLine("Address argument was not sufficient.");
                    return;
                }

                // I/O Style.
                IoStyle ioStyle = IoStyle.NotIoSubdomain;
                // The style letter is compared after lowering, so S and s both give Source. Any
                // other text, or no argument at all, leaves NotIoSubdomain.
                if (args.GetValueForArgument(ioStyleArgName, out string ioStyleArg))
                {
                    if (ioStyleArg.ToLower() == "s")
                    {
                        ioStyle = IoStyle.Source;
                    }
                    else if (ioStyleArg.ToLower() == "d")
                    {
                        ioStyle = IoStyle.Dest;
                    }
                }

                // Parse Address.
                Address address = new Address(rawAddress, ioStyle);

                // Deregister.
                var removedDomains = NetManager.Instance.Domains.Deregister(new[] { address });
                // Deregister takes an array of addresses and returns what it removed. An empty
                // result means nothing was de-registered, so the success message prints only when
                // at least one domain came back.
                if (!removedDomains.Any())
                {
                    Console.WriteLine("No Domains were de-registered.");
                    return;
                }
                Console.WriteLine("The Domain at Address {0} was de-registered", address);
            }
            catch (Exception e)
            {
                Console.WriteLine("Encountered error: " + e.Message);
            }
        } // HandleRemoveDomain
    } // WindowCollectionDirectoryManager
} // SolraLor
