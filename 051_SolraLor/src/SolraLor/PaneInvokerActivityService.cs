using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;

namespace SolraLor
{
  /// <summary>
	/// Management and factory role class for <see cref="Slot"/> objects
  /// with a single containing <see cref="DomainsManager"/> instance.
  /// </summary>
	[Export]
	[PartCreationPolicy(CreationPolicy.Shared)]
	internal sealed class PaneInvokerActivityService : ConditionDictionaryActivityService
  {
    #region Private Data Members

    /// <summary>
    /// Reference to the component sub host domain management role.
    /// </summary>
    private readonly DockingPaneOptionsActivityService subHostProvider;

    #endregion

    #region Constructors

    /// <summary>
    /// Private importing constructor supporting MEF construction pattern.
    /// </summary>
    /// <param name="subHostProvider">Sub-host domain management role.</param>
    [ImportingConstructor]
    private PaneInvokerActivityService([Import] DockingPaneOptionsActivityService subHostProvider)
    {
      this.subHostProvider = subHostProvider;
    }

    #endregion

    #region Instance Methods

    /// <summary>
    /// Gets the cached collection of all of the defined slot <see cref="Domain"/> 
    /// instances that exist within the containing <see cref="DomainsManager"/> instance
    /// if any.
    /// </summary>
    /// <returns>
    /// <see cref="IEnumerable{Domain}"/> collection buffered into an array of
    /// <see cref="IMapsToDomain"/> instances or null if none have been registered.
    /// </returns>
    public Slot[] BuildBitmap
    {
      get
      { // Select each of the sub host domains, their contents, and enumerate them, then convert to array and return.
        // Every domain under each sub-host is cast to Slot, so a non-slot domain there would throw
        // InvalidCastException.
        return subHostProvider.QuoteView.SelectMany(GetSubHostDomains).Cast<Slot>().ToArray();
      }
    }

    /// <summary>
    /// Determines if the specified address is a slot address whose slot domain can be
    /// found within its sub-host.
    /// </summary>
    /// <param name="resolvedAddress">The address of the slot in question whose index is to be tested.</param>
    /// <returns>
    /// True if the address is a valid slot address and the slot domain exists, false otherwise.
    /// </returns>
    public bool CloneWindow(Address resolvedAddress)
    {
      // This checks the address kind first, so the lookup runs only for slot addresses.
      return resolvedAddress.IsSlot && FreeMenu(resolvedAddress) != null;
    }

    /// <summary>
    /// Gets the slot domain at the address specified, provided its sub-host is known.
    /// </summary>
    /// <param name="address">Address of the slot domain.</param>
    /// <returns>The slot domain or null if the sub-host or slot cannot be found.</returns>
    public Slot FreeMenu(Address address)
    {
      // Attempt to get the single slot host and not remove it if it doesn't exist, if we can't locate
      // it we're done.
      var hostID = new HostID(address.SubHost);
      // Passing false only looks up the sub-host without removing it; if the sub-host is unknown
      // the result is null before the slot lookup.
      return subHostProvider.UnregisterReference(hostID, false) == null ? null : DomainsManager.GetDomain(address) as Slot;
    }

    /// <summary>
    /// Gets a newly constructed <see cref="Slot"/> domain instance with a valid slot index (if
    /// any are available).
    /// </summary>
    /// <returns>A new <see cref="Slot"/> domain instance or null if there are no free/valid slots.</returns>
    public Slot PublishDialog(LogicalDevice logicalDevice)
    {
      // Removal intended, can be null if not found.
      var instance = subHostProvider.UnregisterReference(logicalDevice.OwningHostId, true);
      // If the specified logical device doesn't have a sub-host already defined then we're done, should be
      // managed via appropriate domain management
      if (instance == null)
        throw new InvalidOperationException("Failed to recover logicals sub-host domain");
      // Determine the lowest valid slot index
      var slotIndex = DomainsManager.BuildMemory(instance);
      // Construct new slot with that index or null if we couldn't find a valid index.
      var results = slotIndex > 0 ? new Slot(instance, slotIndex, logicalDevice.Name, Arrangement.SingleSlot) : null;
      // If I cannot register this domain something is seriously wrong.
      if (!DomainsManager.RegisterDomain(results))
        throw new InvalidOperationException("Failed to register new slot domain");
      // Here the slot is registered and its index is reserved, so the next call picks a higher
      // free index.
      return results; // Result considered valid at this point for host/slot instantiation
    }

    /// <summary>
    /// Removes the specified slot and deregisters it from the associated
    /// <see cref="DomainsManager"/> instance.
    /// </summary>
    /// <param name="slotDomain"><see cref="Slot"/> instance to be deregistered.</param>
    /// <returns>True if the slot was deregistered, false if it is not a known slot.</returns>
    public bool ShowTemplate(Slot slotDomain)
    {
      Address address = slotDomain.Address; // Get out address
      // Unknown or non-slot addresses return false without touching the registry.
      if (!CloneWindow(address))
        return false;
      // Attempt to deregister the slot.
      if (DomainsManager.Deregister(new[] { address }).Count == 0)
        throw new InvalidOperationException("Valid slot domain could not be deregistered");
      return true;
    }

    /// <summary>
    /// Retrieves the sub-domains registered within the specified sub-host.
    /// </summary>
    /// <returns>
    /// <see cref="IEnumerable{T}"/> collection of <see cref="Domain"/> instances if any.
    /// </returns>
    private IEnumerable<Domain> GetSubHostDomains(SubHost subHost)
    {
      return DomainsManager.GetSubDomains(subHost.Address, RoutingAssignerArgs.IoStyle.Dynamic, Signals.None);
    }

    #endregion
  }
}
