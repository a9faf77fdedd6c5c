using System;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes;

namespace SolraLor.Domains
{
	/// <summary>
	/// Finds the domain at the specified Address (see Address.ParseAddress) or with the specified domain name.
	/// </summary>
	internal static class DiskInvokerMethodTree
	{
		/// <summary>
		/// Returns null after printing the reason when the text does not resolve or no domain
		/// exists at the address; callers must check for null.
		/// </summary>
		internal static Domain PublishLine(string addressStr, NetManager solraLor)
		{
			if (!TryResolveAddress(addressStr, solraLor, out Address address))
			{
				return null;
			}

			Domain domain = solraLor.Domains.GetDomain(address);
			if (domain == null)
			{
				Console.WriteLine("Error: failed to find domain with address '{0}'", address);
				return null;
			}

			return domain;
		}

		private static bool TryResolveAddress(string addressStr, NetManager solraLor, out Address address)
		{
			// note that this might also be a domain name (though no domain names are binary-only)
			if ((addressStr.Length > 0) && char.IsDigit(addressStr[0]))
			{
				if (!Address.TryParse(addressStr, out address))
				{
					Console.WriteLine("Unable to resolve '{0}' as address.", addressStr);
					return false;
				}
			}
			else
			{
				address = solraLor.Domains.Resolve(new DomainName(addressStr), RoutingAssignerArgs.IoStyle.FirstSourceLastDest);
				// A fully masked address is how a failed name lookup is recognised.
				if (address.IsFullyMasked)
				{
					Console.WriteLine("Unable to resolve '{0}'.", addressStr);
					return false;
				}
			}

			return true;
		}
	}
}
