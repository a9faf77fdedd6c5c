/*
 * Tells whether a logical device refers to an address. It returns true if the given address
 * EqualsOrNests any address in any of the device's ordered address sets, and false when the device
 * has no sets or no addresses.
 */
namespace SolraLor
{
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Logicals;
using System;
using System.Collections.Generic;
using System.Linq;

internal static class LogicalDeviceAddressing
{
  public static bool References(this LogicalDevice device, Address address)
  {
    return Enumerable.Select<OrderedAddressSet, Dictionary<ushort, Address>.ValueCollection>(device.OrderedAddressSets, (OrderedAddressSet set) => set.AddressesByIndex.Values).Any<Dictionary<ushort, Address>.ValueCollection>((Dictionary<ushort, Address>.ValueCollection values) => ((IEnumerable<Address>) values).Any<Address>(new Func<Address, bool>(address.EqualsOrNests)));
  }
}
}
