using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.TempestDante.IODevice.ViewModels.Interfaces
{
    /// <summary>
    /// The clip flags of a gain-compensated input, before and after compensation.
    /// </summary>
    public interface IHasCompensationSignalClipFlags
    {
        LedSwitchAssignerControlViewModel CompensatedSignalClipFlag { get; }

        LedSwitchAssignerControlViewModel UncompensatedSignalClipFlag { get; }
    }
}
