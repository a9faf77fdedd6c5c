using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

using PRIRORA.SolraLor;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform.Composition;

namespace PRIRORA.TempestDante.IODevice.Ownership
{
    /// <summary>
    ///     Looks up ownership context objects for Dante devices, by Dante address.
    /// </summary>
    [Export(typeof(DeviceComponentBuilder))]
    [Export(typeof(ILooksUpOwnershipContext))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public sealed class
        OwnershipContextLookup : DeviceComponentBuilder, ILooksUpOwnershipContext
    {
        /// <summary>
        /// Maps each domain address to the context covering it; several addresses can share one
        /// context. Guarded by locking the dictionary itself.
        /// </summary>
        private readonly Dictionary<Address, IOwnershipContext> ownershipContexts =
            new Dictionary<Address, IOwnershipContext>();

        /// <summary>Gets the ownership context for the device holding the given address.</summary>
        /// <param name="address">The address.</param>
        /// <returns>The ownership context, or <c>NULL</c> if no ownership context is available for the given address.</returns>
        public IOwnershipContext GetOwnershipContext(Address address)
        {
            Dictionary<Address, IOwnershipContext> lockObject = ownershipContexts;
            lock (lockObject)
            {
                // Returns null when no device has registered this address.
                return ownershipContexts.TryGetValueOrDefault(address, null);
            }
        }

        private void AddOwnershipContexts(DanteDeviceDriver danteDeviceDriver)
        {
            Dictionary<Address, IOwnershipContext> lockObject = ownershipContexts;
            lock (lockObject)
            {
                // Null contexts from the driver are skipped. A later device claiming the same
                // address replaces the earlier entry.
                foreach (IOwnershipContext ownershipContext in danteDeviceDriver.ChannelOwnershipContexts().WhereNotNull())
                {
                    foreach (Address address in
                        ownershipContext.SubjectDomains.Select(da => da.Address))
                    {
                        ownershipContexts[address] = ownershipContext;
                    }
                }
            }
        }

        private void RemoveOwnershipContexts(DanteDeviceDriver danteDeviceDriver)
        {
            // Removal is by address nesting under the host, not by context identity, so every
            // address under the removed device's host goes, whichever context added it.
            Address ownerIdentity = danteDeviceDriver.NetHost.Address;
            Dictionary<Address, IOwnershipContext> lockObject = ownershipContexts;
            lock (lockObject)
            {
                // Materialised with ToArray so the dictionary is not changed while its keys are
                // being enumerated.
                foreach (Address key in ownershipContexts.Keys.Where(ownerIdentity.Nests)
                    .ToArray())
                {
                    ownershipContexts.Remove(key);
                }
            }
        }

        /// <summary>
        ///     Handles the device being integrated into the entire Dante network by building the ownership context.
        /// </summary>
        /// <param name="danteDeviceDriver">The Dante device driver.</param>
        protected override void HandleDeviceIntegrated(DanteDeviceDriver danteDeviceDriver)
        {
            // The base handler runs first, then the contexts are registered.
            base.HandleDeviceIntegrated(danteDeviceDriver);
            AddOwnershipContexts(danteDeviceDriver);
        }

        /// <summary>
        ///     Handles the device being removed from the entire Dante netwrk by destroying the ownership context.
        /// </summary>
        /// <param name="danteDeviceDriver">The Dante device driver.</param>
        protected override void HandleDeviceRemoved(DanteDeviceDriver danteDeviceDriver)
        {
            // The base handler runs first; entries are removed after it, while lookups still see
            // them until this point.
            base.HandleDeviceRemoved(danteDeviceDriver);
            RemoveOwnershipContexts(danteDeviceDriver);
        }
    }
}
