/*
 * Builds a "PAIRaffinity" command that turns text into a domain, looks up the domain paired with
 * it in the affinity registry, and prints that domain's address. BitmapAttribute does the
 * resolution. Text that starts with a digit is parsed as an address, and any other text is
 * resolved as a domain name. Each failure prints a message and ends the command.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;

namespace SolraLor
{
	/// <summary>
	/// Assistant to register commands with the cli.
	/// </summary>
	internal sealed class ViewProvider
	{
		private const string AddressArgument = "address";

		private readonly NetManager netManager;

		/// <summary>
		/// Construct an assistant.
		/// </summary>
		/// <param name="netManager">The Net Manager to work with.</param>
		internal ViewProvider(NetManager netManager)
		{
			this.netManager = netManager;
		}

		/// <summary>
		/// The command which will allow command line query of the paired domain.
		/// </summary>
		public CmdBase AddWindow
		{
			get
			{
				return new Cmd("PAIRaffinity", 
				               "Get the address of the domain which is paired to that of the supplied address.",
				               Execute,
				               new MandatoryArgument(AddressArgument,
				                                     "The Address (or Domain name) to query."));
			}
		}

		/// <summary>
		/// Execute the assistant
		/// </summary>
		private void Execute(UserArgumentValues arguments)
		{
			string addrString;
			arguments.GetValueForArgument(AddressArgument, out addrString);
			// A missing value ends the command silently.
			if (addrString == null)
				return;

			// determine the address
			Domain domain = BitmapAttribute.ConnectConfig(addrString, netManager);
			if (domain == null)
			{
				Console.WriteLine("Could not resolve domain.");
				return;
			}

			// The lookup is keyed by the resolved domain's address, not by the raw text.
			Domain result = netManager.Domains.AffinityRegistry.Lookup(domain.Address);
			if (result == null)
			{
				Console.WriteLine(string.Format("No affinities registered to {0}.", domain.Address));
				return;
			}
			Console.WriteLine(result.Address.ToString());
		}
	}

	static class BitmapAttribute
	{
		internal static Domain ConnectConfig(string text, NetManager netManager)
		{
			Address address;
			if (!TryResolveAddress(text, netManager, out address)) return null;

			var result = netManager.Domains.GetDomain(address);
			if (result == null)
			{
				// Uses the format overload of Console.WriteLine, so {0} is filled with the
				// address.
				Console.WriteLine("Error: failed to find domain with address '{0}'", address);
				return null;
			}
			return result;
		}
		
		private static bool TryResolveAddress(string text, NetManager netManager, out Address address)
		{
			// Only the first character decides the branch: "10.2" is parsed, while "pump" and the
			// empty string go to name resolution.
			if (text.Length > 0 && char.IsDigit(text[0]))
			{
				if (!Address.TryParse(text, out address))
				{
					Console.WriteLine("Unable to resolve '{0}' as address.", text);
					return false;
				}
			}
			else
			{
				address = netManager.Domains.Resolve(new DomainName(text));
				// A fully masked address is treated as a failed name lookup.
				if (address.IsFullyMasked)
				{
					Console.WriteLine("Unable to resolve '{0}'.", text);
					return false;
				}
			}
			return true;
		}
	}
}
