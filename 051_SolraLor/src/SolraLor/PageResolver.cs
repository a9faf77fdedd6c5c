/*
 * Defines a console command that permanently deregisters the domain at a given address from the
 * NetManager singleton. GenerateAspect builds a fresh Cmd on each read. Its handler reads the
 * mandatory address text and an optional source or destination flag, combines them into an
 * Address, and reports whether Deregister removed anything. Errors are caught and their message
 * printed.
 */
using System;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.NetworkTypes;

namespace SolraLor
{
    /// <summary>
    /// The remove domain console command.
    /// </summary>
    sealed class PageResolver
    {
        #region Private Fields

        /// <summary>
        /// This string serves both as the command name and as the name of its address argument.
        /// </summary>
        const string s_AddressID = "RemoveDomain";
        const string s_IoStyleID = "IOStyle";
        #endregion

        #region Public Properties
        public CmdBase GenerateAspect => new Cmd
            (
                s_AddressID
                , "Permanently remove the Domain at the specified Address from SolraLor."
                , RemoveDomain
                , new Argument[]
                {
                    new MandatoryArgument
                    (
                        s_AddressID,
                        "The Address of the Domain to remove"
                    ),

                    new OptionalArgument
                    (
                        s_IoStyleID,
                        "Whether the Domain is a source or dest ('s' or 'd') if applicable."
                    ),
                }
            );
        #endregion

        #region Private Methods
        static void RemoveDomain(UserArgumentValues args)
        {
            try
            {
                if (!args.GetValueForArgument(s_AddressID, out string addrStr))
                {
                    Console.WriteLine("Address argument was not sufficient.");
                    return;
                }

                // The style stays NotApplicable when the IOStyle argument is absent or holds
                // anything other than s or d.
                RoutingAssignerArgs.IoStyle ioStyle = RoutingAssignerArgs.IoStyle.NotApplicable;

                if (args.GetValueForArgument(s_IoStyleID, out string ioStyleStr))
                {
                    // The comparison goes through ToLower, so upper-case S and D are accepted as
                    // well.
                    if (ioStyleStr.ToLower() == "s")
                    {
                        ioStyle = RoutingAssignerArgs.IoStyle.Source;
                    }
                    else if (ioStyleStr.ToLower() == "d")
                    {
                        ioStyle = RoutingAssignerArgs.IoStyle.Destination;
                    }
                }

                Address addr = new Address(addrStr, ioStyle);
                // Deregister is given a one-element batch, and an empty returned sequence is
                // reported as nothing having been removed.
                if (!NetManager.Instance.Domains.Deregister(new[] { addr }).Any())
                {
                    Console.WriteLine("No Domains were de-registered.");
                    return;
                }

                Console.WriteLine($"The Domain at Address {addr} was de-registered");
            }
            catch (Exception e)
            {
                Console.WriteLine("Encountered error: " + e.Message);
            }
        }
        #endregion
    }
}
