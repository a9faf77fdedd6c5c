using System.Linq;
using JetBrains.Annotations;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Logicals;

namespace SolraLor
{
    internal static class LogicalDeviceExtensions
    {
        /// <summary>
        /// Checks whether the supplied <see cref="Address"/> is contained anywhere within the enclosed
        /// <see cref="OrderedAddressSet"/>s of this <see cref="LogicalDevice"/>
        /// </summary>
        public static bool ContainsAddress([NotNull] this LogicalDevice logicalDevice, Address address) =>
            logicalDevice.OrderedAddressSets
                .Select(x => x.AddressesByIndex.Values)
                .Any(x => x.Any(y => address.EqualsOrNests(y)));
    }
}
