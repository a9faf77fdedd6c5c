/*
 * Manages one slot domain per logical device, placed under the sub-host of the device's owning
 * host. Slots are listed from each sub-host's sub-domains, created at the first free index under
 * their sub-host, and removed by deregistering their address. The sub-host registrar supplies the
 * sub-hosts and creates them when a slot needs one.
 */
namespace SolraLor
{
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.NetworkTypes;
using System;
using System.Linq;

internal sealed class LogicalSlotRegistrar : DomainRegistrarBase
{
  private readonly LogicalSubHostRegistrar subHosts;

  internal LogicalSlotRegistrar(LogicalSubHostRegistrar subHosts)
  {
    this.subHosts = subHosts;
  }

  public Slot[] Slots
  {
    get
    {
      // Every sub-domain of every logicals sub-host is cast to Slot, which throws if any one is
      // not a Slot.
      return this.subHosts.SubHosts.SelectMany<SubHost, Domain>(new Func<SubHost, System.Collections.Generic.IEnumerable<Domain>>(this.GetSlotDomains)).Cast<Slot>().ToArray<Slot>();
    }
  }

  public bool IsLogicalSlot(Address address)
  {
    return address.IsSlot && this.GetSlot(address) != null;
  }

  public Slot GetSlot(Address address)
  {
    // The address's sub-host number is turned back into a HostID, matching how sub-host addresses
    // carry the owning host's value. The domain lookup happens only if that sub-host already
    // exists.
    HostID hostId = new HostID(address.SubHost);
    if (this.subHosts.GetSubHost(hostId, false) == null)
      return null;
    return this.Domains.GetDomain(address) as Slot;
  }

  public Slot CreateSlot(LogicalDevice device)
  {
    SubHost subHost = this.subHosts.GetSubHost(device.OwningHostId, true);
    if (subHost == null)
      throw new InvalidOperationException("Failed to recover logicals sub-host domain");
    // Zero means no index from 1 to 65534 is free under this sub-host.
    ushort num = DomainIndexAllocator.FindFreeIndex(this.Domains, subHost);
    Slot domain = num != (ushort) 0 ? new Slot(subHost, num, device.Name, PRIRORA.NetworkTypes.IODevice.Arrangement.Logicals) : (Slot) null;
    if (!this.Domains.RegisterDomain(domain))
      throw new InvalidOperationException("Failed to register new slot domain");
    return domain;
  }

  public bool RemoveSlot(Slot slot)
  {
    Address address = slot.Address;
    if (!this.IsLogicalSlot(address))
      return false;
    // An empty result from Deregister, for an address just confirmed as a logical slot, is treated
    // as an error.
    if (this.Domains.Deregister(new Address[] { address }).Count == 0)
      throw new InvalidOperationException("Valid slot domain could not be deregistered");
    return true;
  }

  private System.Collections.Generic.IEnumerable<Domain> GetSlotDomains(SubHost subHost)
  {
    return this.Domains.GetSubDomains(subHost.Address, RoutingAssignerArgs.IoStyle.LocalIn, Signals.None);
  }
}
}
