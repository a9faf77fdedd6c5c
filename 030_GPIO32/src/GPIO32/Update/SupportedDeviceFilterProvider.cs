/*
 * Supplies one node filter that admits only browsed Dante devices whose model ID matches an entry
 * in ModelIdsProvider.
 */
using PRIRORA.DanteUpdateServer;
using PRIRORA.GPIO32.Update;
using PRIRORA.TempestDante;
using System.Linq;

namespace GPIO32.Update
{
	sealed class SupportedDeviceFilterProvider : IProvidesNodeFilters
	{
		public SupportedDeviceFilterProvider()
		{
		}

		public NodeFilter[] Filters
		{
			get
			{
				return new NodeFilter[]
				{
					new NodeFilter(IsSupportedDevice),
				};
			}
		}

		private bool IsSupportedDevice(DanteFacade.Browsing.NetworkNode node)
		{
			var device = node as DanteFacade.Browsing.Device;
			// Nodes that are not devices, and devices without a model ID, give null here and are
			// rejected before the list is searched.
			DanteFacade.Id64 modelId = device != null ? device.ModelId : null;

			return modelId != null && ModelIdsProvider.SupportedModelIds.Any(id => id.Equals(modelId));
		}
	}
}
