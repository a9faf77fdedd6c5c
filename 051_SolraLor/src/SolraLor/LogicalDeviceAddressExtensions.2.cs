/*
 * Reports whether any address in any of a logical device's ordered address sets satisfies
 * EqualsOrNests called on the given address.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using JetBrains.Annotations;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Logicals;

namespace SolraLor
{
    [SuppressMessage("ReSharper", "StyleCop.SA1402")]
    [SuppressMessage("ReSharper", "StyleCop.SA1649")]
    internal static class LogicalDeviceAddressExtensions
    {
        public static bool ReferencesAddress([NotNull] this LogicalDevice logicalDevice, Address address)
        {
            // Both Any calls stop at the first match. A device with no sets, or with only empty
            // sets, gives false.
            return logicalDevice.OrderedAddressSets.Select(addressSet => addressSet.AddressesByIndex.Values).Any(addresses => addresses.Any(address.EqualsOrNests));
        }
    }
}
