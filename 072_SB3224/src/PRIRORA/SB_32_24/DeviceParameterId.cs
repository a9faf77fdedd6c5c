using PRIRORA.WelveZo.Annotations;

namespace PRIRORA.SB_32_24
{
    /// <summary>
    /// Device-level parameters of the unit. The ownership macros carry
    /// <see cref="ChannelOwnershipMacroAttribute"/>.
    /// </summary>
    public enum DeviceParameterId
    {
        DigitalInputCount,
        IsAttached,
        UserParameterChanged,
        ActiveDefaultGain,
        ChannelLedMode,

        OwnerName,

        [ProvidesLocalOwnershipState]
        OwnerState,

        [ChannelOwnershipMacro]
        OwnAllUnownedDomains,

        [ChannelOwnershipMacro]
        OwnOrTakeAllDomains,

        [ChannelOwnershipMacro]
        ReleaseAllOwnedDomains,

        SamplingRate,
        RemoteMute,
        ResetAllLabels
    }
}
