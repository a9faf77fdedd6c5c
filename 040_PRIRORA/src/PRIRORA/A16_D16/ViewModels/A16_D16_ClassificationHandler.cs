/*
 * Maps devices classified as A16.D16 to a new A16_D16_ViewModel by overriding the base handler's
 * view-model factory method.
 */
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.TempestDante.IODevice.ViewModels;

namespace PRIRORA.A16_D16.ViewModels
{
    [DeviceClassification("A16.D16", false)]
    public sealed class A16_D16_ClassificationHandler : DanteDeviceClassificationsHandler
    {
        protected override DanteDeviceViewModel BuildDanteDeviceViewModel()
        {
            return new A16_D16_ViewModel();
        }
    }
}
