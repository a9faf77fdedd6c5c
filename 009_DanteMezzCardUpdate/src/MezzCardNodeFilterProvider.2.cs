using System.Linq;

using DanteFacade.Browsing;

using PRIRORA.DanteUpdateServer;
using PRIRORA.TempestDante;

namespace DanteMezzCard.Update
{
	/// <summary>
	/// Registers a filter that looks for devices whose model ID is among the supported models.
	/// </summary>
	internal sealed class MezzCardNodeFilterProvider : IProvidesNodeFilters
	{
		/// <inheritdoc />
		public NodeFilter[] Filters
			=> new[] { new NodeFilter(IsSupportedDevice) };

		private bool IsSupportedDevice(NetworkNode node)
		{
			// Nodes that are not a Device, or report no model ID, yield null here and are rejected
			// before the comparison.
			var modelId = (node as Device)?.ModelId;

			// Equality is checked per supported ID, so adding a model needs only a new yield in
			// SupportedModels.
			return modelId != null && SupportedModels.ModelIds.Any(id => id.Equals(modelId));
		}
	}
}
