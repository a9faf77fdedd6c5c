using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Annotations;

namespace PRIRORA.DanteStageBox.Annotations
{
  /// <summary>
  /// Added by stage-box device contract 1.0.
  /// </summary>
  public sealed class VersionOneStageBoxFeatureAttribute : VersionActionAttribute
  {
    /// <summary>
    /// For internal use only.
    /// </summary>
    internal VersionOneStageBoxFeatureAttribute() :
      base(new Version(1, 0), VersionedAction.Add)
    {}
  }
}
