/*
 * A single process-wide registry, created on first use, that maps each VendorId to one
 * VendorMessageHandler. Lookup returns null for a vendor with no registered handler.
 */
using System;
using System.Collections.Generic;
using DanteFacade.ConMon;

namespace PRIRORA.DanteDotNet.ConMon
{
    public class VendorMessageHandlerCollection
    {
        private readonly Dictionary<VendorId, VendorMessageHandler> vendorMessageReceivedHandlers;

        /// <summary>
        /// Lazy in its default mode builds the instance only once, even when several threads ask
        /// for it at the same time.
        /// </summary>
        private static readonly Lazy<VendorMessageHandlerCollection> lazyInstance = new Lazy<VendorMessageHandlerCollection>( () => new VendorMessageHandlerCollection());
        public static VendorMessageHandlerCollection Instance => lazyInstance.Value;

        private VendorMessageHandlerCollection() => vendorMessageReceivedHandlers = new Dictionary<VendorId, VendorMessageHandler>();

        public void RegisterVendorMessageHandler( VendorMessageHandler vendorMessageHandler)
        {
            // A null handler is ignored, and a second handler for a VendorId that is already
            // registered is dropped without notice, so the first one stays in effect.
            if ( vendorMessageHandler == null || vendorMessageReceivedHandlers.ContainsKey( vendorMessageHandler.VendorId))
                return;

            vendorMessageReceivedHandlers.Add( vendorMessageHandler.VendorId, vendorMessageHandler);
        }

        public VendorMessageHandler GetHandler( VendorId vendorId)
        {
            if ( !vendorMessageReceivedHandlers.TryGetValue( vendorId, out VendorMessageHandler handler))
                return null;

            return handler;
        }
    }
}
