using System;
using System.Diagnostics.CodeAnalysis;

using System.Linq;
using DanteFacade.Browsing;
using PRIRORA.DanteUpdateServer;
using PRIRORA.GPIO32.Update;
using PRIRORA.TempestDante;
using PRIRORA.UtilsLib;


namespace GPIO32.Update
{
  /// <summary>
  /// Factory that provides this updater plugin with filter(s) based on this device itself.
  /// 
  /// The updater's device type is used to decide whether or not to filter.
  /// </summary>
  [SuppressMessage ("Style", "CC0044:No unused privates", Justification = "Provided via reflection loading.")]
  internal sealed class SupportedDeviceFilterProvider : IProvidesNodeFilters
  {
    #region IProvidesNodeFilters

    /// <summary>
    /// Gets the filters.
    /// Only returns one filter, which is IsSupported.
    /// </summary>
    /// <value>
    /// The filters.
    /// </value>
    public NodeFilter[] Filters => new[]
    {
      new NodeFilter (this.IsSupported)
    };

    #endregion


    /// <summary>
    /// Ascertains if the device is supported.
    /// </summary>
    /// <param name="node">The network node to check.</param>
    private bool IsSupported (NetworkNode node)
    {
      // A node that is not a Device leaves ModelId null, and the null check below then rejects it
      // before any model ID is compared.
      var matcher = new ModelIdMatcher 
      {
        ModelId = (node as Device)?.ModelId 
      };

      // The null test comes first so a non-device node is never matched against the supported
      // list; an empty list also yields false.
      return matcher.ModelId != null && ModelIdsProvider.SupportedModelIds.Any (matcher.Matches);
    }

    /// <summary>
    /// Compares supported model IDs against the model ID of a device. 
    /// </summary>
    private sealed class ModelIdMatcher
    {
      /// <summary>
      /// Gets or sets the model ID of the device. 
      /// </summary>
      public DanteFacade.Id64 ModelId    { get; set; }

      /// <summary>
      /// Whether or not the specified model ID equals the model ID of the device. 
      /// </summary>
      /// <param name="modelId">The model ID to compare.</param>
      public bool Matches (DanteFacade.Id64 modelId) =>
        modelId.Equals (this.ModelId);
    }
  }
}
