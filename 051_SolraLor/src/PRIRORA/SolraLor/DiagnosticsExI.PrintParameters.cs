using System;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace PRIRORA.SolraLor
{
    /// <summary>
    /// Holds context-specific Diagnostics.
    /// </summary>
    internal sealed class DiagRemoveDomain
    {
        private const string removeDomainCmdName = "RemoveDomain";
        private const string ioStyleName = "IOStyle";

        /// <summary>
        /// Holds no state; the command works through NetManager.Instance.
        /// </summary>
        public DiagRemoveDomain()
        { }

        /// <summary>
        /// Gets a CmdBase to use to globally and permanently remove a Domain from SolraLor.  It should only be used to
        /// remove erroneous domains; that is, those which should not exist.  One use case may have been for use with
        /// intraconnect, where containers would remain registered for all 3 styles of domain.  This is no longer the
        /// case, so the use of this diagnostic is highly questionable.
        /// </summary>
        public CmdBase Command
        {
            get
            {
                // The address argument shares its name with the command, and RemoveDomain reads it
                // by that same name.
                return new Cmd(removeDomainCmdName, "Permanently remove the Domain at the specified Address from SolraLor.",
                    RemoveDomain,
                    new MandatoryArgument(removeDomainCmdName, "The Address of the Domain to remove"),
                    new OptionalArgument(ioStyleName, "Whether the Domain is a source or dest ('s' or 'd') if applicable."));
            }
        }

        private static void RemoveDomain(UserArgumentValues args)
        {
            try
            {
                string rawAddressStr;
                if (!args.GetValueForArgument(removeDomainCmdName, out rawAddressStr))
                {
                    Console.WriteLine("Address argument was not sufficient.");
                    return;
                }

                // Any value other than "s" or "d" is ignored and leaves the style as None rather
                // than raising an error.
                IoStyle ioStyle = IoStyle.None;
                string ioStyleRead;
                if (args.GetValueForArgument(ioStyleName, out ioStyleRead))
                {
                    // Comparison is case-insensitive, so "S" and "D" are accepted.
                    if (ioStyleRead.ToLower() == "s")
                        ioStyle = IoStyle.Source;
                    else if (ioStyleRead.ToLower() == "d")
                        ioStyle = IoStyle.Destination;
                }

                // The raw string goes straight to the Address constructor with no digit or name
                // check, unlike ResolveDomain, so a domain name is not resolved here.
                Address address = new Address(rawAddressStr, ioStyle);

                // Deregister takes a batch; success means at least one domain came back as
                // removed.
                bool removedAny = NetManager.Instance.Domains.Deregister(new[] { address })
                    .Any();

                if (!removedAny)
                {
                    Console.WriteLine("No Domains were de-registered.");
                    return;
                }

                Console.WriteLine($"The Domain at Address {address} was de-registered");
            }
            catch (Exception ex)
            {
                // Any exception, including a malformed address from the constructor, is reported
                // as a single line and the console loop continues.
                Console.WriteLine("Encountered error: " + ex.Message);
            }
        }
    }
}
