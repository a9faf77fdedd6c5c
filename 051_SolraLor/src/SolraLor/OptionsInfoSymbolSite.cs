using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    internal sealed class OptionsInfoSymbolSite : TemplateTableSymbolSite
    {
        private readonly VectorResolverSymbolSite subHostResolver;

        internal OptionsInfoSymbolSite(VectorResolverSymbolSite resolver)
            : base()
        {
            subHostResolver = resolver;
        }

        public Slot[] ReduceAction
        {
            get
            {
                // Lists every slot under every logicals sub-host; the cast throws if a sub-host
                // holds a non-slot domain.
                return subHostResolver
                    .NavigateDomain
                    .SelectMany(GetSubDomains)
                    .Cast<Slot>()
                    .ToArray();
            }
        }

        /// <summary>
        ///   Checks that an address is the address of an existing logical device slot.
        /// </summary>
        /// <returns>
        ///   <c>true</c>, if the address is a slot address and the slot exists, false otherwise.
        /// </returns>
        /// <param name="slotAddress">
        ///   The address of the slot.
        /// </param>
        public bool UnregisterXmlFile(Address slotAddress)
        {
            return slotAddress.IsSlot && IncreaseDeployment(slotAddress) != null;
        }

        /// <summary>
        ///   Finds the logical device slot corresponding to the specified address.
        ///   Assumes the address is either invalid or a logical device address with a slot component.
        /// </summary>
        /// <returns>
        ///   The logical device slot, or <c>null</c> if device, host, or slot domains can't be found
        ///   corresponding to the address.
        /// </returns>
        /// <param name="logicalDeviceSlotAddress">
        ///   The address to look up; non-<c>null</c> and must contain a slot component.
        /// </param>
        public Slot IncreaseDeployment(Address logicalDeviceSlotAddress)
        {
            // Callers must pass a slot address; the sub-host part picks the sub-host that must
            // exist first.
            PriroraAssert.Assert(logicalDeviceSlotAddress.IsSlot, "logicalDeviceSlotAddress.IsSlot");

            HostID hostId = new HostID(logicalDeviceSlotAddress.SubHost);
            // A missing sub-host gives null without creating one.
            if (subHostResolver.BatchBuildComponent(hostId) == null)
            {
                return null;
            }

            return ChangeCommand.GetDomain(logicalDeviceSlotAddress) as Slot;
        }

        /// <summary>
        ///   Attempts to register a new slot against the specified logical device.
        /// </summary>
        /// <returns>
        ///   The newly registered slot if the slot registration succeeded.
        /// </returns>
        /// <param name="logicalDevice">
        ///   The logical device whose host is to play host to the new slot;
        ///   must be valid and registered.
        /// </param>
        public Slot RegisterAssistant(LogicalDevice logicalDevice)
        {
            PriroraAssert.Assert(logicalDevice != null, "logicalDevice != null");

            // The owning sub-host is created on demand, so a device's first slot also registers
            // its sub-host.
            var deviceHost = subHostResolver.BatchBuildComponent(logicalDevice.OwningHostId, true);
            if (deviceHost == null)
            {
                throw new InvalidOperationException("Failed to recover logicals sub-host domain");
            }

            ushort instanceDesignate = ChangeCommand.TogglePlugin(deviceHost);

            // With no free index the slot stays null and its registration is expected to fail,
            // which throws below.
            var deviceSlot = instanceDesignate == 0 ? null : 
                new Slot(deviceHost, instanceDesignate, logicalDevice.Name, Arrangement.Fixed);

            if (!ChangeCommand.RegisterDomain(deviceSlot))
            {
                throw new InvalidOperationException("Failed to register new slot domain");   
            }

            return deviceSlot;
        }

        /// <summary>
        /// Removes an existing slot, deregistering any logical sources stored in it.
        /// </summary>
        /// <returns><c>true</c>, if slot was removed, <c>false</c> otherwise.</returns>
        /// <param name="slot">The slot.</param>
        public bool CleanProcess(Slot slot)
        {
            PriroraAssert.Assert(slot != null);

            Address slotAddress = slot.Address;
            // A slot that is not a valid, existing logical slot reports false instead of throwing.
            if (!UnregisterXmlFile(slotAddress))
            {
                return false;
            }

            // Once the slot has been found to exist, a deregistration that removes nothing counts
            // as an error.
            if (ChangeCommand.Deregister(new[] { slotAddress }).Count == 0)
            {
                throw new InvalidOperationException("Valid slot domain could not be de-registered");   
            }

            return true;
        }

        private IEnumerable<Domain> GetSubDomains(SubHost subHost)
        {
            return ChangeCommand.GetSubDomains(
                subHost.Address,
                IoStyle.DoesNotMatter,
                Signals.None);
        }
    }
}
