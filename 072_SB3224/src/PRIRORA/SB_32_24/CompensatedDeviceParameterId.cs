using PRIRORA.WelveZo.Annotations;

namespace PRIRORA.SB_32_24
{
    /// <summary>
    /// Device-level parameters of the compensated unit.
    /// </summary>
    public enum CompensatedDeviceParameterId
    {
        ClockSelect,
        OverloadOr,
        LatchedOr,

        OwnerName,

        [ProvidesLocalOwnershipState]
        OwnershipState,

        SoftwareResetRequest
    }
}
