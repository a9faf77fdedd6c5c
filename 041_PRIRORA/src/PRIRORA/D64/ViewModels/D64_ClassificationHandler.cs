using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.TempestDante.IODevice.ViewModels;

namespace PRIRORA.D64.ViewModels
{
    /// <summary>
    /// Declares the existence of the D64 device to the IO Net framework, and defines how to create an instance of the device and
    /// element(s) within it for control purposes.
    /// </summary>
    [DeviceClassification(nameof(PRIRORA.D64), false)]
    public sealed class D64_ClassificationHandler : DanteDeviceClassificationsHandler
    {
        #region Methods

        /// <summary>
        /// Called by the base handler to create the view model for a discovered device; each call
        /// returns a new instance with 64 input and 64 output channels.
        /// </summary>
        protected override DanteDeviceViewModel BuildDanteDeviceViewModel() => new D64_ViewModel();

        #endregion
    }
}
