/*
 * Manages slot domains beneath the logicals sub-hosts supplied by a LogicalSubHostRegistrar. Slots
 * are listed across all sub-hosts and looked up only when their sub-host exists. A new slot is
 * created at the first free index under the owning host's sub-host, which is created on demand,
 * and a slot is removed by deregistering its address.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace SolraLor
{
	internal sealed class LogicalSlotRegistrar : DomainRegistrarBase
    {
        private readonly LogicalSubHostRegistrar subHosts;

		internal LogicalSlotRegistrar(LogicalSubHostRegistrar subHostRegistrar)
		{
            this.subHosts = subHostRegistrar;
		}

		/// <summary>
		/// Collects the general-style subdomains of every sub-host; the Cast throws if any of them
		/// is not a Slot.
		/// </summary>
		public Slot[] Slots => this.subHosts.SubHosts.SelectMany(this.GetSlotDomains).Cast<Slot>().ToArray();

		public bool IsRegisteredSlot(Address logicalDeviceSlotAddress)
		{
			// The IsSlot check short-circuits, so a non-slot address returns false without
			// reaching the assertion in GetSlot.
			return logicalDeviceSlotAddress.IsSlot && GetSlot(logicalDeviceSlotAddress) != null;
		}

		public Slot GetSlot(Address logicalDeviceSlotAddress)
		{
			PriroraAssert.Assert(logicalDeviceSlotAddress.IsSlot, "logicalDeviceSlotAddress.IsSlot");
			// The slot address's sub-host number is reused as a HostID to look up the sub-host.
			var hostId = new HostID(logicalDeviceSlotAddress.SubHost);
			if (subHosts.GetSubHost(hostId) == null) return null;
			return Domains.GetDomain(logicalDeviceSlotAddress) as Slot;
		}

		public Slot CreateSlot(LogicalDevice logicalDevice)
		{
			PriroraAssert.Assert(logicalDevice != null, "logicalDevice != null");
            SubHost subHost = this.subHosts.GetSubHost(logicalDevice.OwningHostId, true);
			if (subHost == null) throw new System.InvalidOperationException("Failed to recover logicals sub-host domain");

			ushort slotIndex = this.Domains.GetFirstFreeIndex(subHost);
			// A free index of 0 means indices 1 to 65534 are all taken, and in that case no Slot
			// is constructed.
			Slot slot = slotIndex != 0 ? new Slot(subHost, slotIndex, logicalDevice.Name, PRIRORA.NetworkTypes.IODevice.Arrangement.General) : default;
			if (!Domains.RegisterDomain(slot)) throw new System.InvalidOperationException("Failed to register new slot domain");
			return slot;
		}

		public bool RemoveSlot(Slot slot)
		{
			PriroraAssert.Assert(slot != null);
			Address slotAddress = slot.Address;
			if (!IsRegisteredSlot(slotAddress)) return false;
			var deRegistered = Domains.Deregister(new[] { slotAddress }).ToList();
			if (deRegistered.Count == 0)
			{
				throw new System.InvalidOperationException("Valid slot domain could not be de-registered");
			}
			return true;
		}

		private IEnumerable<Domain> GetSlotDomains(SubHost subHost)
		{
			return Domains.GetSubDomains(subHost.Address, RoutingAssignerArgs.IoStyle.General, Signals.None);
		}
	}
}
