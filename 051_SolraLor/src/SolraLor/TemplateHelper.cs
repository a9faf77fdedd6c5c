/*
 * Provides a "RemoveDomain" command that builds an Address from the given text and an optional
 * source or destination flag, then deregisters the matching domains through NetManager.Instance.
 * This uses the manager singleton instead of an injected manager.
 */
using System;
using System.Linq;

using PRIRORA.NetworkTypes;

using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;

namespace SolraLor
{
    internal sealed class TemplateHelper
    {
        /// <summary>
        /// Also used as the key of the mandatory address argument, so the command and its argument
        /// share one name.
        /// </summary>
        private const string CommandName = "RemoveDomain";
        private const string IOStyleArgument = "IOStyle";

        public TemplateHelper() { }

        public CmdBase GenerateDialog
        {
            get
            {
                // A new Cmd is built on each read, bound to the static RemoveDomain handler.
                return new Cmd(CommandName, "Permanently remove the Domain at the specified Address from SolraLor.", RemoveDomain,
                        new MandatoryArgument(CommandName, "The Address of the Domain to remove", Array.Empty<object>()),
                        new OptionalArgument(IOStyleArgument, "Whether the Domain is a source or dest ('s' or 'd') if applicable.", Array.Empty<object>()));
            }
        }

        private static void RemoveDomain(UserArgumentValues args)
        {
            try
            {
                if (!args.GetValueForArgument(CommandName, out string addrString))
                {
                    Console.WriteLine("Address argument was not sufficient.");
                    return;
                }

                // Defaults to None. "s" or "S" selects InData and "d" or "D" selects OutData, and
                // any other text silently stays None.
                RoutingAssignerArgs.IoStyle iOStyle = RoutingAssignerArgs.IoStyle.None;
                if (args.GetValueForArgument(IOStyleArgument, out string ioString))
                {
                    if (ioString.ToLower() == "s")
                    {
                        iOStyle = RoutingAssignerArgs.IoStyle.InData;
                    }
                    else if (ioString.ToLower() == "d")
                    {
                        iOStyle = RoutingAssignerArgs.IoStyle.OutData;
                    }
                }

                // If the Address constructor throws on bad text, the catch below reports it.
                Address addr = new(addrString, iOStyle);
                System.Collections.Generic.IEnumerable<PRIRORA.SolraLor.Domains.Domain> removedDomains = NetManager.Instance.Domains.Deregister(addr);

                // Deregister returns the removed domains. Only emptiness is checked, so a single
                // success line prints even when several domains were removed.
                if (!removedDomains.Any())
                {
                    Console.WriteLine("No Domains were de-registered.");
                    return;
                }

                Console.WriteLine(string.Format("The Domain at Address {0} was de-registered", addr));
            }
            catch (Exception exc)
            {
                Console.WriteLine("Encountered error: " + exc.Message);
            }
        }
    }
}
