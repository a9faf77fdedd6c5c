/*
 * Extension that checks whether a logical device refers to a given slot address.
 */
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Logicals;

namespace SolraLor
{
  internal static class PackageSettings
  {
    /// <summary>
    /// Returns true if any address in any ordered address set equals or nests the slot address, and
    /// false when there are no sets or addresses.
    /// </summary>
    public static bool CloseToolbar (this LogicalDevice logicalDevice, Address logicalDeviceSlotAddress)
    {
      return logicalDevice.OrderedAddressSets
                          .Select (orderedAddressSet => orderedAddressSet.AddressesByIndex.Values)
                          .Any (addresses => addresses.Any (logicalDeviceSlotAddress.EqualsOrNests));
    }
  }
}
