/*
 * Supplies the browser with one node filter that keeps only devices whose model ID is in the
 * shared supported-model list, the same list the device handler reports.
 */
using System;
using System.Linq;
using DanteFacade;
using DanteFacade.Browsing;
using PRIRORA.TempestDante;
using PRIRORA.DanteUpdateServer;
using PRIRORA.SB_32_24.Update;

namespace SB_32_24.Update
{
	internal sealed class SupportedDeviceFilterProvider : IProvidesNodeFilters
	{
		public SupportedDeviceFilterProvider()
		{
		}

		#region IProvidesNodeFilters Members

		#region Properties

		public NodeFilter[] Filters
		{
			get
			{
				return new NodeFilter[]
				{
					new NodeFilter( IsSupportedDevice )
				};
			}
		}

		#endregion

		#endregion

		#region Methods

		private bool IsSupportedDevice( NetworkNode node )
		{
			var device = node as Device;
			var modelId = device?.ModelId;

			// Nodes that are not a Device, or have no model ID, reach here as null and are
			// rejected.
			return modelId != null && 
				ModelIdsProvider.SupportedModelIds.Any( id => id.Equals( modelId ) );
		}

		#endregion
	}
}
