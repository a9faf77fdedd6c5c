using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace SolraLor
{
	/// <summary>
	/// Component factory responsible for vending out Io component instances given a
	/// minimum <see cref="Slot"/> component and zero-based index for communicating
	/// index information.
	/// </summary>
	[Export]
	[PartCreationPolicy(CreationPolicy.Shared)]
	internal sealed class StoreSettingsActivityService : ConditionDictionaryActivityService
  {
    #region Instance Methods

    /// <summary>
    /// Factory method used to create the default IO domain objects that descend from 
    /// the provided slot instance such that the instances created result in a slot's address
    /// space defined by the containing logical device's IO set.
    /// </summary>
    /// <param name="containingSlot"><see cref="Slot"/> into which <see cref="Io"/> will be added.</param>
    /// <param name="containingDevice"><see cref="LogicalDevice"/> containing <see cref="Io"/> ordered collection(s).</param>
    /// <returns>
    /// Constructed set of <see cref="IMapsToDomain"/> key value pairs consisting of the constructed
    /// Io address mapped to its associated <see cref="OrderedAddressSet"/> or empty map if the containingDevice
    /// has no associated IO or all addresses are invalid.
    /// </returns>
    public Dictionary<Io, OrderedAddressSet> IncreaseWindow(Slot containingSlot, LogicalDevice containingDevice)
    {
      // IO numbering follows the order of the device's address sets and is one-based; the third
      // set, at index 2, becomes IO 3.
      var ioMap =
        containingDevice.OrderedAddressSets.Select(
          (addressSet, index) => new { orderedComponentSet = addressSet, io = StoreSettingsActivityService.CreateIo(containingSlot, index, addressSet) })
          .ToDictionary(entry => entry.io, entry => entry.orderedComponentSet);
      // Register each of the Domains added that pertain to this factory object.
      Domain[] registrationFailures = DomainsManager.Register(ioMap.Keys.ToArray<Domain>()).ToArray();
      // Throw if any domains could not be registered.
      if (registrationFailures.Length > 0)
        throw new InvalidOperationException("Failed to register logical IO domains: " +
          registrationFailures.AsString(false, true, " "));
      // When registration fails this throws, and IO domains that did register are not rolled back.
      return ioMap;
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Factory method used to create a new instance of a <see cref="Io"/> that 
    /// contains (aggregates) the <see cref="Component"/> instances defined by the
    /// <see cref="OrderedAddressSet"/> specified.
    /// </summary>
    /// <param name="containingSlot">The <see cref="Slot"/> instance in which the new
    /// object will be added.</param>
    /// <param name="index">Index (position) within the containing slot at which the
    /// new object will be added.</param>
    /// <param name="ioPrototype">The <see cref="OrderedAddressSet"/> used to initialize 
    /// the new instance to be constructed.</param>
    /// <returns>
    /// A new instance default instance if the specified index is valid within the
    /// explicit constraints of the containing slot implementation via its defined
    /// AddressSpaceSize property.
    /// </returns>
    private static Io CreateIo(Slot containingSlot, int index, OrderedAddressSet ioPrototype)
    {
      // A cast to ushort wraps past 65535, so more than 65535 address sets would give duplicate or
      // zero indices.
      return new Io(containingSlot, (ushort)(index + 1), ioPrototype.IoStyle, ioPrototype.CarriedSignals.ToDescription(),
        ioPrototype.CarriedSignals, ioPrototype.SummingCount);
    }

    #endregion
  }
}
