using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.Assigner
{
    /// <summary>
    /// Shows a device's audio sample rate.
    /// </summary>
    public class SampleRateAssignerControlViewModel : EnumAssignerControlViewModel<SampleRate>
    {
    }
}
