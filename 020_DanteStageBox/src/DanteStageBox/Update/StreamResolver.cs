/*
 * Supplies one network-node filter that keeps only devices whose model ID is in ModelIdsProvider's
 * supported list.
 */
using DanteFacade;
using DanteFacade.Browsing;
using System.Linq;
using PRIRORA.DanteStageBox.Update;
using PRIRORA.DanteUpdateServer;
using PRIRORA.TempestDante;

namespace DanteStageBox.Update
{
  internal sealed class StreamResolver : IProvidesNodeFilters
  {
    public StreamResolver()
    {
    }

    public NodeFilter[] Filters
    {
      get
      {
        // Each read of Filters builds a new array and a new filter.
        return new NodeFilter[]
        {
          new NodeFilter(delegate(NetworkNode node)
          {
            Device device;
            Id64 modelId;
            // A node that is not a Device, or has a null ModelId, fails before the list is
            // searched; a match needs Equals to be true for some supported ID.
            return (modelId = (device = node as Device) != null ? device.ModelId : null) != null &&
              ModelIdsProvider.SupportedModelIds.Any(supportedId => supportedId.Equals(modelId));
          }),
        };
      }
    }
  }
}
