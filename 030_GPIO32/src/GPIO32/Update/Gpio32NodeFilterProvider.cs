/*
 * Supplies one node filter that accepts only network nodes that are Devices whose model id matches
 * an id from ModelIdsProvider.
 */
using DanteFacade;
using DanteFacade.Browsing;
using PRIRORA.TempestDante;
using System;
using System.Linq;

namespace GPIO32.Update
{
    internal sealed class Gpio32NodeFilterProvider : PRIRORA.DanteUpdateServer.IProvidesNodeFilters
    {
        public Gpio32NodeFilterProvider()
        {
        }
        public PRIRORA.TempestDante.NodeFilter[] Filters
        {
            get
            {
                // Each read builds a new array and a new filter.
                return new PRIRORA.TempestDante.NodeFilter[]
                {
                    new PRIRORA.TempestDante.NodeFilter(new Func<NetworkNode, bool>(this.IsSupportedDevice))
                };
            }
        }
        /// <summary>
        /// Nodes that are not Devices, and devices with no model id, are rejected before any
        /// comparison.
        /// </summary>
        private bool IsSupportedDevice(NetworkNode node)
        {
            Device device = node as Device;
            Id64 modelId = (device != null) ? device.ModelId : null;
            // Both ids are cast to ByteArrayId and compared with Equals, and Any stops at the
            // first match.
            return (ByteArrayId)modelId != (ByteArrayId)null && PRIRORA.GPIO32.Update.ModelIdsProvider.SupportedModelIds.Any(new Func<Id64, bool>(supportedId => ((ByteArrayId)supportedId).Equals((ByteArrayId)modelId)));
        }
    }
}
