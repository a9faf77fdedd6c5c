/*
 * Extension that finds the lowest child index from 1 to 65534 that none of a parent domain's
 * existing sub-domains uses.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes;

namespace SolraLor
{
	internal static class DeviceSettingsBuilderType
	{
		public static ushort SearchDevice(this DomainsManager domainsManager, Domain parentDomain)
		{
			ushort[] array;
			array = (
				from subDomain in domainsManager.GetSubDomains(parentDomain.Address, RoutingAssignerArgs.IoStyle.Default, Signals.None)
				select subDomain.Index).ToArray<ushort>();
			// Returns 0 when all of 1..65534 are taken. For example, used indices {1,2,4} give 3.
			return Enumerable.Range(1, 65534).Select<int, ushort>(index => (ushort)index).Except<ushort>(array).FirstOrDefault<ushort>();
		}
	}
}
