/*
 * Supplies one network-browsing filter that admits only Device nodes whose model ID equals an
 * entry in ModelIdsProvider's supported list.
 */
using System;
using DanteFacade.Browsing;
using System.Linq;
using PRIRORA.DanteUpdateServer;
using PRIRORA.PatchR.Update;
using PRIRORA.TempestDante;

namespace PatchR.Update
{
    internal sealed class SupportedDeviceFilterProvider : IProvidesNodeFilters
    {
        public SupportedDeviceFilterProvider() { }

        /// <summary>
        /// A new filter array is built on each read.
        /// </summary>
        public NodeFilter[] Filters { get { return new[] { new NodeFilter(IsSupportedDevice) }; } }

        private bool IsSupportedDevice(NetworkNode node)
        {
            // A node that is not a Device yields null, as does a Device without a model ID, and
            // either case is rejected below.
            var modelId = node as Device != null
                ? ((Device) node).ModelId
                : null;

            return modelId != null
                && ModelIdsProvider.SupportedModelIds.Any(supportedId => supportedId.Equals(modelId));
        }
    }
}
