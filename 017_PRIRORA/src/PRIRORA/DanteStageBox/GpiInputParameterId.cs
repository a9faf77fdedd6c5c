/*
 * Defines a GPI input's single parameter, its read-only state mapped to ParameterId.GpiState.
 */
using System.ComponentModel;
using PRIRORA.WelveZo;
using PRIRORA.DanteStageBox.Annotations;
using PRIRORA.IODevice.Behaviours;

namespace PRIRORA.DanteStageBox
{
    [OriginalStageBoxFeature]
    public enum GpiInputParameterId
    {
        [ParameterId(ParameterId.GpiState)]
        [ReadOnly(true)]
        State = 0
    }
}
