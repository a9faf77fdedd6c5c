using System.Linq;

using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Logicals;

#pragma warning disable 1591
// ReSharper disable UnusedMember.Global
// ReSharper disable MemberCanBePrivate.Global
// ReSharper disable UnusedAutoPropertyAccessor.Global
// ReSharper disable IntroduceOptionalParameters.Global
// ReSharper disable MemberCanBeProtected.Global
// ReSharper disable UnusedParameter.Local

#nullable enable

namespace SolraLor
{
    internal static class LogicalDeviceAddressExtensions
    {
        /// <summary>
        /// True when any address in any of the device's ordered sets equals or nests within the
        /// given address.
        /// </summary>
        public static bool
            ContainsAddress(this LogicalDevice logicalDevice,
                Address address)
        {
            return logicalDevice.OrderedAddressSets
                .Select(addressSet => addressSet.AddressesByIndex.Values)
                .Any(addresses => addresses.Any(address.EqualsOrNests));
        }
    }
}
