using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.TempestDante.IODevice.ViewModels
{
    /// <summary>
    /// The ownership controls of a device, channel or output.
    /// </summary>
    public interface IOwnership
    {
        LedSwitchAssignerControlViewModel LocalOwnershipSwitch { get; }
    }
}
