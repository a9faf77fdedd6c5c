using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Annotations;

namespace PRIRORA.SB_32_24
{
    /// <summary>
    /// Device-level parameters of the compensated unit.
    /// </summary>
    public enum CompensatedDeviceParameterId
    {
        [ParameterId(ParameterId.OperatingLevel)]
        ClockSelect,
        OverloadOr,
        LatchedOr,

        [ParameterId(ParameterId.Owner)]
        OwnerName,

        [ParameterId(ParameterId.Owner)]
        [ProvidesLocalOwnershipState]
        OwnershipState,

        SoftwareResetRequest,

        // Read by the compensated view model (074); no device parameter stands behind it.
        AnyAttentionEngaged
    }
}
