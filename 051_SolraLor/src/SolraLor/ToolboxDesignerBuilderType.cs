/*
 * Extension that tells whether a logical device refers to an address. It scans every address of
 * every ordered address set and returns true as soon as EqualsOrNests holds for one of them.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Logicals;

namespace SolraLor
{
	internal static class ToolboxDesignerBuilderType
	{
		public static bool ClearCommand(this LogicalDevice logicalDevice, Address address)
		{
			OrderedAddressSet[] orderedAddressSets = logicalDevice.OrderedAddressSets;
			return orderedAddressSets.Select<OrderedAddressSet, Dictionary<ushort, Address>.ValueCollection>(addressSet => addressSet.AddressesByIndex.Values).Any<Dictionary<ushort, Address>.ValueCollection>(addresses => addresses.Any<Address>(address.EqualsOrNests));
		}
	}
}
