using System.ComponentModel;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Annotations;
using PRIRORA.IODevice.Behaviours;

namespace PRIRORA.MixedFormatStageBox
{
    /// <summary>
    /// Settings of an AES input pair: its sample rate converter switch.
    /// </summary>
    public enum DigitalInputPairParameterId
    {
        [ParameterId(ParameterId.InputSrc)]
        [SubjectToOwnership]
        [Snapshotted]
        Value = 0,
    }
}
