/*
 * Provides a RemoveDomain command that takes an address string plus an optional source or dest
 * hint, builds an Address and deregisters the matching domain from the NetManager singleton. The
 * result of deregistration decides which message is printed.
 */
using System;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.CmdInterp;

namespace SolraLor.Domains
{
	internal sealed class ComponentDesignerMethodTree
	{
		private const string RemoveDomainArg = "RemoveDomain";
		private const string IoStyleArg = "IOStyle";

		public ComponentDesignerMethodTree()
		{
		}

		/// <summary>
		/// Command that permanently removes a domain.
		/// </summary>
		public CmdBase RebuildServer
		{
			get
			{
				// A new Cmd is constructed on every read of this property; the command and its
				// mandatory argument share the name RemoveDomain.
				return new Cmd(RemoveDomainArg, "Permanently remove the Domain at the specified Address from SolraLor.", Execute,
					new MandatoryArgument(RemoveDomainArg,
						"The Address of the Domain to remove"),
					new OptionalArgument(IoStyleArg,
						"Whether the Domain is a source or dest ('s' or 'd') if applicable."));
			}
		}

		private static void Execute(UserArgumentValues args)
		{
			try
			{
				if (!args.GetValueForArgument(RemoveDomainArg, out string addressStr))
				{
					Console.WriteLine("Address argument was not sufficient.");
					return;
				}

				// The default is kept when no IOStyle argument is given. It is also kept for any
				// value other than s or d in either case, so 'x' means FirstSourceLastDest.
				var ioStyle = RoutingAssignerArgs.IoStyle.FirstSourceLastDest;
				if (args.GetValueForArgument(IoStyleArg, out string ioStyleStr))
				{
					if (ioStyleStr.ToLower() == "s")
					{
						ioStyle = RoutingAssignerArgs.IoStyle.Source;
					}
					else if (ioStyleStr.ToLower() == "d")
					{
						ioStyle = RoutingAssignerArgs.IoStyle.Dest;
					}
				}

				Address address = new Address(addressStr, ioStyle);

				// Deregister takes a batch and returns what it removed; an empty result means
				// nothing matched the address.
				var removed = NetManager.Instance.Domains.Deregister(new[] { address });
				if (!removed.Any())
				{
					Console.WriteLine("No Domains were de-registered.");
					return;
				}
				Console.WriteLine($"The Domain at Address {address} was de-registered");
			}
			catch (Exception e)
			{
				// Failures, including any thrown while building the Address, are printed instead
				// of propagated.
				Console.WriteLine("Encountered error: " + e.Message);
			}
		}
	}
}
