using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.TempestDante.IODevice.ViewModels;

namespace PRIRORA.A32.ViewModels
{
    /// <summary>
    /// Builds the view model of each device the A32 driver classifies (written as the A16.D16 one;
    /// the first commit registers this handler and holds no A32 view models).
    /// </summary>
    [DeviceClassification("A32", false)]
    public sealed class A32_ClassificationHandler : DanteDeviceClassificationsHandler
    {
        protected override DanteDeviceViewModel BuildDanteDeviceViewModel()
        {
            return new A32_ViewModel();
        }
    }
}
