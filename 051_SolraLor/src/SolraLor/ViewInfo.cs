/*
 * Defines a "RemoveDomain" command that turns an address string and an optional source/dest flag
 * into an Address. It deregisters matching domains through the NetManager singleton and prints
 * whether any were removed.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using System.Linq;
using PRIRORA.SolraLor;

namespace SolraLor
{
	/// <summary>
	/// Assistant to register commands with the cli.
	/// </summary>
	internal sealed class ViewInfo
	{
		/// <summary>
		/// Serves as both the command name and the name of its mandatory address argument.
		/// </summary>
		private const string RemoveDomainName = "RemoveDomain";
		private const string IoStyleArgument = "IOStyle";

		public ViewInfo() { }
		
		/// <summary>
		/// The command which will allow command line removal of a domain.
		/// </summary>
		public CmdBase AddWindow
		{
			get
			{
				return new Cmd(RemoveDomainName, 
				               "Permanently remove the Domain at the specified Address from SolraLor.",
				               Execute,
				               new MandatoryArgument(RemoveDomainName,
				                                     "The Address of the Domain to remove"),
				               new OptionalArgument(IoStyleArgument,
				                                     "Whether the Domain is a source or dest ('s' or 'd') if applicable."));
			}
		}
		
		/// <summary>
		/// Execute the assistant
		/// </summary>
		private static void Execute(UserArgumentValues arguments)
		{
			try
			{
				string addrString;
				if (!arguments.GetValueForArgument(RemoveDomainName, out addrString))
					Console.WriteLine("Address argument was not sufficient.");
				else
				{
					// The style stays at its default when the argument is absent or is neither
					// letter. The comparison ignores case, so "D" maps to Target while "x" keeps
					// the default.
					IoStyle ioStyle = default(IoStyle);
					string ioStyleString;
					if ( arguments.GetValueForArgument(IoStyleArgument, out ioStyleString) )
					{
						if      ( ioStyleString.ToLower() == "s" ) ioStyle= IoStyle.Source;
						else if ( ioStyleString.ToLower() == "d" ) ioStyle = IoStyle.Target;
					}
				
					Address address = new Address(addrString, ioStyle);
					
					// Deregister returns the removed items, so an empty result means no domain
					// matched.
					if (!NetManager.Instance.Domains.Deregister(address).Any())
						Console.WriteLine("No Domains were de-registered.");
					else
						Console.WriteLine(string.Format("The Domain at Address {0} was de-registered", address));
				}
			}
			catch (Exception ex) { Console.WriteLine(string.Format("Encountered error: {0}", ex.Message)); }
		}
	}
}
