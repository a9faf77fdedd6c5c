/*
 * Defines the RemoveDomain console command, which deregisters the domain at a given address from
 * the NetManager singleton. The handler builds an Address from the address text and an optional
 * source or dest style, then reports whether any domain was removed.
 */
using PRIRORA.CmdInterp;
using System;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.NetworkTypes;

namespace SolraLor
{
    /// <summary>
    /// A class to register SolraLor commands.
    /// </summary>
    internal sealed class PageAttributeOutlineAttribute
    {
        /// <summary>
        /// Gets the command that removes a domain.
        /// </summary>
        public CmdBase ShowNetwork
        {
            get
            {
                // The constant RemoveDomain serves both as the command name and as the name of its
                // mandatory address argument.
                return new Cmd(
                    RemoveDomain,
                    "Permanently remove the Domain at the specified Address from SolraLor.",
                    AttachWindow,
                    new MandatoryArgument(
                        RemoveDomain,
                        "The Address of the Domain to remove"
                    ),
                    new OptionalArgument(
                        IOStyle,
                        "Whether the Domain is a source or dest ('s' or 'd') if applicable."
                    )
                );
            }
        }

        #region Constructors

        public PageAttributeOutlineAttribute()
        {
        }

        #endregion

        private static void AttachWindow(UserArgumentValues userParameters)
        {
            try
            {
                if (false == userParameters.GetValueForArgument(RemoveDomain, out string addressText))
                {
                    Console.WriteLine("Address argument was not sufficient.");
                    return;
                }

                // The style stays None when the argument is missing or is anything other than 's'
                // or 'd'; the comparison ignores case, so 'S' also selects Source.
                var ioStyle = RoutingAssignerArgs.IoStyle.None;
                if (userParameters.GetValueForArgument(IOStyle, out string ioStyleText))
                {
                    if (ioStyleText.ToLower() == "s")
                    {
                        ioStyle = RoutingAssignerArgs.IoStyle.Source;
                    }
                    else if (ioStyleText.ToLower() == "d")
                    {
                        ioStyle = RoutingAssignerArgs.IoStyle.Dest;
                    }
                }

                // The style chosen above becomes part of the address passed to Deregister.
                var address = new Address(addressText, ioStyle);

                // Deregister takes a sequence of addresses and returns a sequence; an empty result
                // is reported as no domain removed.
                if (false == NetManager.Instance.Domains.Deregister(new[] { address }).Any())
                {
                    Console.WriteLine("No Domains were de-registered.");
                    return;
                }

                Console.WriteLine(string.Format("The Domain at Address {0} was de-registered", address));
            }
            catch (Exception exc)
            {
                Console.WriteLine("Encountered error: " + exc.Message);
            }
        }

        /// <summary>
        /// Argument names.
        /// </summary>
        private const string RemoveDomain = "RemoveDomain";
        private const string IOStyle = "IOStyle";
    }
}
