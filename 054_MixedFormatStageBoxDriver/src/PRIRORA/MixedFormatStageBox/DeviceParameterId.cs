using System.ComponentModel;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Annotations;
using PRIRORA.IODevice.Behaviours;

namespace PRIRORA.MixedFormatStageBox
{
    /// <summary>
    /// Settings of the mixed-format stage box as a whole; the members are the names its parameter factory lookup registers.
    /// </summary>
    public enum DeviceParameterId
    {
        /// <summary>
        /// The global line-only gain enable, grouped into the auto-snapshot of every mic and line-gain input.
        /// </summary>
        [Snapshotted]
        BufferSize = 0,

        /// <summary>
        /// The logical OR of every channel's signal overload flag.
        /// </summary>
        [ReadOnly(true)]
        OwnershipManagement = 1,

        [ParameterId(ParameterId.Owner)]
        [ReadOnly(true)]
        OwnerName = 2,

        [ParameterId(ParameterId.Owner)]
        [ProvidesLocalOwnershipState]
        [Snapshotted]
        LocalOwnershipState = 3,

        [ChannelOwnershipMacro]
        OwnAllUnownedChannels = 4,

        [ChannelOwnershipMacro]
        OwnOrTakeAllChannels = 5,

        [ChannelOwnershipMacro]
        ReleaseAllOwnedDomains = 6,

        [GpoOwnershipMacro]
        OwnAllUnownedControls = 7,

        [GpoOwnershipMacro]
        OwnOrTakeAllControls = 8,

        [GpoOwnershipMacro]
        ReleaseAllOwnedControls = 9,

        [SubjectToOwnership]
        [Snapshotted]
        Mute = 10,

        [SubjectToOwnership]
        ResetDevice = 11,

        /// <summary>
        /// The control read by 055's OperatingLevelViewModel; the device registers no parameter for it.
        /// </summary>
        OperatingLevelValue = 12,
    }
}
