using System.ComponentModel;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Annotations;
using PRIRORA.IODevice.Behaviours;

namespace PRIRORA.MixedFormatStageBox
{
    /// <summary>
    /// Settings of a GPO line on a device whose GPOs have no ownership.
    /// </summary>
    public enum GpioOutputWithoutOwnershipParameterId
    {
        [ParameterId(ParameterId.GpoState)]
        [Snapshotted]
        Value = 0,
    }
}
