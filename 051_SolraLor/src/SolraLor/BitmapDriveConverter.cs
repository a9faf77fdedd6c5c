/*
 * Defines a command that removes one domain from the network manager by address. The handler reads
 * the address and an optional source or destination flag and builds an Address from them. It then
 * deregisters that address through the NetManager.Instance singleton and writes the outcome to the
 * console.
 */
using System;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes;
using Console = System.Console;

namespace SolraLor
{
	/// <summary>
	/// Registers the RemoveDomain command.
	/// </summary>
	internal sealed class BitmapDriveConverter
	{
		/// <summary>
		/// Also used as the name of the mandatory address argument, so the handler reads the
		/// address under this key.
		/// </summary>
		private const string commandName = "RemoveDomain";
		private const string ioStyleArgument = "IOStyle";

        /// <summary>
        /// A <see cref="CmdBase"/> representation of this command.
        /// </summary>
        public CmdBase CheckComponent =>
            new Cmd(
                commandName,
                "Permanently remove the Domain at the specified Address from SolraLor.",
                OnRemoveDomain,
                new MandatoryArgument(
                    commandName,
                    "The Address of the Domain to remove"),
                    new OptionalArgument(
                        ioStyleArgument,
                        "Whether the Domain is a source or dest ('s' or 'd') if applicable."));

        private static void OnRemoveDomain(UserArgumentValues arg)
		{
			try
			{
				if (!arg.GetValueForArgument(commandName, out var addrStr))
				{
					Console.WriteLine("Address argument was not sufficient.");
					return;
				}

				var ioStyle = RoutingAssignerArgs.IoStyle.IoNotApplicable;
				if (arg.GetValueForArgument(ioStyleArgument, out var ioStr))
				{
					// Lowercased so "S" and "D" also match; any other text leaves the style as
					// IoNotApplicable without a message.
					ioStr = ioStr.ToLower();
					if (ioStr == "s")
						ioStyle = RoutingAssignerArgs.IoStyle.IoSource;
					else if (ioStr == "d")
						ioStyle = RoutingAssignerArgs.IoStyle.IoDestination;
				}

				var addr = new Address(addrStr, ioStyle);

				// Deregister takes an array and returns a sequence; an empty result means no
				// domain was removed.
				if (!NetManager.Instance.Domains.Deregister(new[] { addr }).Any()){
                    Console.WriteLine("No Domains were de-registered.");
				}
				else
				{
                    Console.WriteLine ($"The Domain at Address {addr} was de-registered");
                }
			}
			catch (Exception ex)
			{
				// Any exception from parsing or deregistering is reported by its message rather
				// than propagated to the caller.
				Console.WriteLine("Encountered error: " + ex.Message);
			}
		}
	}
}
