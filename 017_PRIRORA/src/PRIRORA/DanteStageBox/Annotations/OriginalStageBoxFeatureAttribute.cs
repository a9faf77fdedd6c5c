using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Annotations;

namespace PRIRORA.DanteStageBox.Annotations
{
  /// <summary>
  /// Added by the first stage-box device contract; those devices report no contract version (Version.None).
  /// </summary>
  public sealed class OriginalStageBoxFeatureAttribute : VersionActionAttribute
  {
    /// <summary>
    /// For internal use only.
    /// </summary>
    internal OriginalStageBoxFeatureAttribute() :
      base(Version.None, VersionedAction.Add)
    {}
  }
}
