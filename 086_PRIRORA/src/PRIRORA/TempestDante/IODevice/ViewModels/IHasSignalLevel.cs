using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.TempestDante.IODevice.ViewModels
{
    /// <summary>
    /// Implemented by channels that show a signal clip flag.
    /// </summary>
    public interface IHasSignalLevel
    {
        LedSwitchAssignerControlViewModel SignalLevelClipFlag { get; }
    }
}
