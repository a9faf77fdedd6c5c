using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Annotations;

namespace PRIRORA.DanteStageBox.Annotations
{
  /// <summary>
  /// Added by stage-box device contract 1.1.
  /// </summary>
  public sealed class VersionOnePointOneStageBoxFeatureAttribute : VersionActionAttribute
  {
    /// <summary>
    /// For internal use only.
    /// </summary>
    internal VersionOnePointOneStageBoxFeatureAttribute() :
      base(new Version(1, 1), VersionedAction.Add)
    {}
  }
}
