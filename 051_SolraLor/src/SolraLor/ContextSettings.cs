using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Logicals;

namespace SolraLor
{
    static class ContextSettings
    {
        /// <summary>
        /// Determine if a logical device has mapping to an IO address.
        /// </summary>
        /// <param name="logicalDevice">The concerned logical device.</param>
        /// <param name="ioAddress">IO address to verify the presence of.</param>
        /// <returns><c>True</c> if the logical device defines mapping to the given IO address.</returns>
        public static bool ContainsAddress(this LogicalDevice logicalDevice, Address ioAddress)
        {
            // True when any address of any ordered set equals the given address or nests within
            // it.
            return logicalDevice.OrderedAddressSets.Select(x => x.AddressesByIndex.Values).Any(x => x.Any(ioAddress.EqualsOrNests));
        }
    }
}
