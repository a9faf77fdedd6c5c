/*
 * Manages slot domains for logical devices, each slot living under the Logicals sub-host of the
 * device's owning host. Creating a slot makes that sub-host if needed, picks the lowest free
 * sub-domain index and registers the slot. Removing a slot deregisters it only after checking that
 * it is a logical slot. A DomainsManager extension supplies the free index.
 */
using System.Linq;

using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UtilsLib;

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
    internal static class DomainsManagerIndexExtensions
    {
        /// <summary>
        /// Returns the lowest index from 1 to 65534 that no sub-domain of domain uses, or 0 when
        /// all are taken. Example: sub-domains at 1, 2 and 4 give 3; no sub-domains give 1.
        /// </summary>
        public static ushort
            FindFreeSubDomainIndex(this DomainsManager manager, Domain domain)
        {
            var ushortsAcquired = manager.GetSubDomains(domain.Address)
                .Select(subDomain => subDomain.Index).ToArray();

            return Enumerable.Range(1, 65534).Select(index => (ushort) index)
                .Except(ushortsAcquired).FirstOrDefault();
        }
    }



    // ReSharper disable once InconsistentNaming
    internal sealed class LogicalSlotManager : DomainFactoryBase
    {
        #region Private fields

        private readonly LogicalsSubHostProvider subHostProvider;

        #endregion

        #region Construction

        // ReSharper disable once InconsistentNaming
        internal LogicalSlotManager(LogicalsSubHostProvider provider) => subHostProvider = provider;

        #endregion

        #region Public methods

        // ReSharper disable once InconsistentNaming
        public Slot[] Slots =>
            subHostProvider.SubHosts.SelectMany(GetSlotDomains).Cast<Slot>().ToArray();

        /// <summary>
        /// IsSlot is tested first, so GetLogicalSlot, which asserts IsSlot, is never reached with a
        /// non-slot address.
        /// </summary>
        public bool IsLogicalSlot(Address address) =>
            address.IsSlot && GetLogicalSlot(address) != null;

        public Slot GetLogicalSlot(Address slotAddress)
        {
            PriroraAssert.Assert(slotAddress.IsSlot, "logicalDeviceSlotAddress.IsSlot");

            // The slot address's sub-host part is reused as the owning host ID, following how the
            // sub-host provider places sub-hosts.
            var logicalDeviceSubHostAddressProper = new HostID(slotAddress.SubHost);

            // The sub-host is not created here; a slot under an unknown owner is not logical and
            // yields null.
            return subHostProvider.GetSubHost(logicalDeviceSubHostAddressProper) == null
                ? null
                : DomainManager.GetDomain(slotAddress) as Slot;
        }

        // ReSharper disable once InconsistentNaming
        public Slot CreateSlot(LogicalDevice logicalDevice)
        {
            PriroraAssert.Assert(logicalDevice != null, "logicalDevice != null");

            // Passing true creates the owner's Logicals sub-host on first use.
            var logicalsSubHost = subHostProvider.GetSubHost(logicalDevice.OwningHostId, true);

            if (logicalsSubHost == null)
            {
                throw new System.InvalidOperationException(
                    "Failed to recover logicals sub-host domain");
            }

            // Zero means every index from 1 to 65534 is already taken.
            var newSlotIndex =
                DomainManager.FindFreeSubDomainIndex(logicalsSubHost);

            Slot domain = newSlotIndex != 0
                ? new Slot(logicalsSubHost, newSlotIndex, logicalDevice.Name,
                    Arrangement.Logicals)
                : null;

            if (!DomainManager.RegisterDomain(domain))
            {
                throw new System.InvalidOperationException(
                    "Failed to register new slot domain");
            }

            return domain;
        }

        public bool RemoveSlot(Slot slot)
        {
            PriroraAssert.Assert(slot != null);

            var sourceAddress = slot.Address;

            if (!IsLogicalSlot(sourceAddress))
            {
                return false;
            }

            // An address that passed IsLogicalSlot is expected to deregister at least one domain;
            // an empty result is raised as an exception, not returned as false.
            if (DomainManager.Deregister(sourceAddress).Count == 0)
            {
                throw new System.InvalidOperationException(
                    "Valid slot domain could not be de-registered");
            }

            return true;
        }

        /// <summary>
        /// Returns every sub-domain of the sub-host; Slots casts each one to Slot.
        /// </summary>
        private System.Collections.Generic.IEnumerable<Domain>
            GetSlotDomains(SubHost subHost) =>
            DomainManager.GetSubDomains(subHost.Address);

        #endregion
    }
}
