/*
 * Manages slot domains that sit under the per-host sub-hosts kept by SelectionQueue. It lists
 * every slot and finds a slot only when its sub-host exists. It allocates a new slot for a logical
 * device at the first free index of that device's sub-host, creating the sub-host if needed. It
 * deregisters slots that it can find.
 */
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    internal sealed class TemplateProvider : DirectoryToken
    {
        private readonly SelectionQueue selectionQueue;

        internal TemplateProvider(SelectionQueue selectionQueue)
        {
            this.selectionQueue = selectionQueue;
        }

        public Slot[] UnregisterCommand
        {
            get
            {
                // Every child of every sub-host is cast to Slot, so a child of any other type
                // throws here.
                return    selectionQueue.UnregisterNetwork.SelectMany(GetSubHostDomains).Cast<Slot>().ToArray();
            }
        }

        public bool ListOptions(PRIRORA.SolraLor.Address logicalDeviceSlotAddress)
        {
            return     logicalDeviceSlotAddress.IsSlot && HideDomain(logicalDeviceSlotAddress) != null;
        }

        public Slot HideDomain(PRIRORA.SolraLor.Address logicalDeviceSlotAddress)
        {
            PriroraAssert.Assert(logicalDeviceSlotAddress.IsSlot, "logicalDeviceSlotAddress.IsSlot");
            var subHostId = new HostID(logicalDeviceSlotAddress.SubHost);
            // The sub-host number inside the slot address is reused as a host ID; if no sub-host
            // exists for it, the slot lookup is skipped and null is returned.
            return               selectionQueue.FormatLine(subHostId, false) == null ? null : DeleteIcon.GetDomain(logicalDeviceSlotAddress)     as Slot;
        }

        public Slot SortEditor(LogicalDevice logicalDevice)
        {
            PriroraAssert.Assert(logicalDevice != null, "logicalDevice != null");
            var subHost = selectionQueue.FormatLine(logicalDevice.OwningHostId, true);

            if (subHost == null)
            {
                throw new System.InvalidOperationException("Failed to recover logicals sub-host domain");
            }

            var slotIndex  = DeleteIcon.RemoveMenuItem(subHost);
            // A result of 0 from RemoveMenuItem means no index in 1..65534 is free, and in that
            // case slot stays null.
            var slot = slotIndex != 0 ? new Slot(subHost, slotIndex, logicalDevice.Name) : null;
            if (DeleteIcon.RegisterDomain(slot))
                return slot;

            throw new System.InvalidOperationException("Failed to register new slot domain");
        }


        public bool  SaveBuilder(Slot slot)
        {
            PriroraAssert.Assert(slot != null);

            var address = slot.Address;
            // A slot that cannot be found returns false without any deregistration attempt; a
            // found slot for which Deregister reports zero removals throws.
            if (!ListOptions(address))
            {
                return     false;
            }

            if (DeleteIcon.Deregister(new[] {address}).Count == 0)
            {
                throw new System.InvalidOperationException("Valid slot domain could not be de-registered");
            }

            return true;

        }


        private System.Collections.Generic.IEnumerable<Domain> GetSubHostDomains(SubHost subHost)
        {
            return         DeleteIcon.GetSubDomains(subHost.Address, default(RoutingAssignerArgs.IoStyle), Signals.None);
        }

    }
}
