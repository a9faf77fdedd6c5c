using System.ComponentModel;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Annotations;
using PRIRORA.IODevice.Behaviours;

namespace PRIRORA.MixedFormatStageBox
{
    /// <summary>
    /// Settings of a GPI line.
    /// </summary>
    public enum GpioInputParameterId
    {
        [ParameterId(ParameterId.GpiState)]
        [ReadOnly(true)]
        Value = 0,
    }
}
