/*
 * Manages slot domains that live under the logicals sub-hosts provided by AspectType. It
 * enumerates all slots, checks and fetches a slot by address, adds a new slot at the lowest free
 * index under a device's sub-host, creating that sub-host if needed, and deregisters slots.
 */
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.UtilsLib;

namespace SolraLor
{
  internal sealed class ServerContext : ControlProvider
  {
    private readonly AspectType aspectType;

    internal ServerContext (AspectType aspectType)
    {
      this.aspectType = aspectType;
    }

    /// <summary>
    /// Gathers the sub-domains of every sub-host; Cast throws InvalidCastException if any of them
    /// is not a Slot.
    /// </summary>
    public Slot[] SaveMemory =>
      aspectType.ResolveDomain.SelectMany (ClearDirectory).Cast<Slot>().ToArray();

    public bool ProcessStore (Address address)
    {
      // True only for a slot address whose sub-host exists and whose registered domain is a Slot.
      return address.IsSlot && EnableDisk (address) != null;
    }

    public Slot EnableDisk (Address slotAddress)
    {
      PriroraAssert.Assert (slotAddress.IsSlot, "logicalDeviceSlotAddress.IsSlot");

      // The sub-host part of the slot address is turned back into the host ID AspectType expects.
      var hostID = new HostID (slotAddress.SubHost);

      // The sub-host is looked up without being created, so a missing one yields null.
      return aspectType.ToggleServer (hostID) == null
               ? null
               : ResolveRegistry.GetDomain (slotAddress) as Slot;
    }

    public Slot InsertBuilder (LogicalDevice logicalDevice)
    {
      PriroraAssert.Assert (logicalDevice != null, "logicalDevice != null");
      // Passing true creates and registers the device's sub-host when it does not exist yet.
      var logicalDeviceSubHost = aspectType.ToggleServer (logicalDevice.OwningHostId, true);

      if (logicalDeviceSubHost == null)
        throw new System.InvalidOperationException ("Failed to recover logicals sub-host domain");

      // Picks the lowest unused index, for example 3 when slots 1, 2 and 4 exist.
      var freeSlotIndex = WindowTable.CloseToolbar (ResolveRegistry, logicalDeviceSubHost);

      var slotDomain = freeSlotIndex == 0
                         ? null
                         : new Slot (logicalDeviceSubHost, freeSlotIndex, logicalDevice.Name, Arrangement.Logicals);

      if (!ResolveRegistry.RegisterDomain (slotDomain))
      {
        throw new System.InvalidOperationException ("Failed to register new slot domain");
      }

      return slotDomain;
    }

    public bool DisableAddin (Slot slot)
    {
      PriroraAssert.Assert (slot != null);
      var address = slot.Address;

      // Addresses that do not resolve to a live slot return false without touching the registry.
      if (!ProcessStore (address))
        return false;

      // An empty result for an address just confirmed as registered is treated as an error.
      if (ResolveRegistry.Deregister (new[] { address })
                         .Count == 0)
      {
        throw new System.InvalidOperationException ("Valid slot domain could not be de-registered");
      }

      return true;
    }

    private System.Collections.Generic.IEnumerable<Domain> ClearDirectory (SubHost subHost)
    {
      return ResolveRegistry.GetSubDomains (subHost.Address, IoStyle.Input, PRIRORA.SolraLor.Signals.None);
    }
  }
}
