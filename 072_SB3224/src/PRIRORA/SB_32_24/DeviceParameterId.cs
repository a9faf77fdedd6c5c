using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Annotations;

namespace PRIRORA.SB_32_24
{
    /// <summary>
    /// Device-level parameters of the unit. The ownership macros carry
    /// <see cref="ChannelOwnershipMacroAttribute"/>.
    /// </summary>
    public enum DeviceParameterId
    {
        [ParameterId(ParameterId.OperatingLevel)]
        DigitalInputCount,

        AnySignalOverload,

        [SwitchMacro(false)]
        ClearAllAttention,

        AnyAttention,

        [SwitchMacro(true)]
        GainCompensationDirectionSelect,

        [ParameterId(ParameterId.Owner)]
        OwnerName,

        [ParameterId(ParameterId.Owner)]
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
