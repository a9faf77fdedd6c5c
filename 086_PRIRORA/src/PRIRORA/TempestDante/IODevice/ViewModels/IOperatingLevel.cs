using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.TempestDante.IODevice.ViewModels
{
    /// <summary>
    /// The operating level of a device.
    /// </summary>
    public interface IOperatingLevel
    {
        RealAsIntAssignerControlViewModel Value { get; }
    }
}
