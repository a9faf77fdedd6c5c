using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Logicals;

namespace SolraLor
{
  /// <summary>
  /// Static helper class providing support for determining if a <see cref="LogicalDevice"/> fully
  /// contains <see cref="Address"/> either directly within its component component collection or any
  /// other address nested within said accepted address.
  /// </summary>
  internal static class QueueDictionaryActivityService
  {
    /// <summary>
    /// Extension method providing support for determining if the containing logicalDevice fully
    /// contains <see cref="Address"/> either directly within its component component collection or any
    /// other address nested within said accepted address.
    /// </summary>
    /// <param name="containingDevice">
    /// The containing <see cref="LogicalDevice"/> whose physical component addresses are to
    /// be examined for containment of the provided address.
    /// </param>
    /// <param name="address">
    /// A physical (non-host) address to which containment is to be determined for the specified
    /// logical device container.
    /// </param>
    /// <returns>
    /// True if the specified address nests within any of the logical device having
    /// the element nested within it or it is an element within any of the components
    /// in the rced to the containing logical device, false otherwise.
    /// </returns>
    public static bool BuildMemory(this LogicalDevice containingDevice, Address address)
    {
      // Get all of the component addresses for all of the OrderedAddressSets and check if (a) any
      // of the comonent addresses equals the specified address exactly or (b) any of the component 
      // addresses contain the specified address within its domain.
      return containingDevice.OrderedAddressSets.Select(addressSet => addressSet.AddressesByIndex.Values)
        .Any(addresses => addresses.Any(address.EqualsOrNests));
    }
  }
}
