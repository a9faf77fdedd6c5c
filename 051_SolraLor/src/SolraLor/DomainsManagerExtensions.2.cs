/*
 * Finds the smallest index from 1 to 65534 that no general-style subdomain of the parent uses, and
 * returns 0 when all are taken because FirstOrDefault yields the default.
 */
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes;

namespace SolraLor
{
	internal static class DomainsManagerExtensions
	{
		public static ushort GetFirstFreeIndex(this DomainsManager domainsManager, Domain parent)
		{
			ushort[] array = (from d in domainsManager.GetSubDomains(parent.Address, RoutingAssignerArgs.IoStyle.General, Signals.None)
				select d.Index).ToArray();
			return (from i in Enumerable.Range(1, 65534)
				select (ushort)i).Except(array).FirstOrDefault();
		}
	}
}
