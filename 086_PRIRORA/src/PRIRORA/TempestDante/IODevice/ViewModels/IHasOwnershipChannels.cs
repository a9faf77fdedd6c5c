using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.TempestDante.IODevice.ViewModels
{
    /// <summary>
    /// The device ownership controls that act on all channels at once.
    /// </summary>
    public interface IHasOwnershipChannels
    {
        LedSwitchAssignerControlViewModel OwnAllUnownedChannels { get; }

        LedSwitchAssignerControlViewModel OwnOrTakeAllChannels { get; }

        LedSwitchAssignerControlViewModel ReleaseAllOwnedChannels { get; }
    }
}
