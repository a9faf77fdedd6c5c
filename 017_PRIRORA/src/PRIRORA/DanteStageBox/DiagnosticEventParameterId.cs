/*
 * Defines a diagnostic event's single parameter: a read-only count mapped to
 * ParameterId.EventCount.
 */
using System.ComponentModel;
using PRIRORA.WelveZo;
using PRIRORA.DanteStageBox.Annotations;

namespace PRIRORA.DanteStageBox
{
    [VersionTwoPointZeroStageBoxFeature]
    public enum DiagnosticEventParameterId
    {
        [ParameterId(ParameterId.EventCount)]
        [ReadOnly(true)]
        Count = 0
    }
}
