using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.UtilsLib;

namespace PRIRORA.SB_16_12.ViewModels
{
    /// <summary>
    /// Classification handler for the SB 16.12 Compensated Edition
    /// </summary>
    [DeviceClassification("SB 16.12 B")]
    public sealed class SB_16_12_B_ClassificationHandler : DanteDeviceClassificationsHandler
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SB_16_12_B_ClassificationHandler"/> class.
        /// </summary>
        public SB_16_12_B_ClassificationHandler()
        {
        }

        /// <inheritdoc />
        protected override DanteDeviceViewModel BuildDanteDeviceViewModel()
        {
            // Returns the compensated rev B view model, whose classification string matches this
            // handler's.
            return new SB_16_12_B_ViewModel();
        }
    }
}
