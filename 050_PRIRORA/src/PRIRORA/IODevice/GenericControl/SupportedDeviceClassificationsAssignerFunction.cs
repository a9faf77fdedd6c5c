using System.Linq;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;

namespace PRIRORA.IODevice.GenericControl
{
    /// <summary>
    /// Assigner function that provides status information that reflects the support of device driver extensions
    /// within the presence of an device host.
    /// </summary>
    public sealed class SupportedDeviceClassificationsAssignerFunction : OutputOnlyAssignerFunction
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public SupportedDeviceClassificationsAssignerFunction(
            AssignerRegularity regularity, int regular, int index, IHostsDevices devicesHost)
            : base(
            "SupportedDeviceClassifications", regularity, regular, index, DisplayAs.DisplayAsIODeviceClassifications,
            new ClassificationsValueEventArgs(devicesHost.SupportedClassifications.ToArray()))
        {
            devicesHost.SupportedClassificationsChanged += OnSupportedClassificationsChanged;
        }

        private void OnSupportedClassificationsChanged(object sender, DeviceClassificationsEventArgs deviceClassificationsEventArgs)
        {
            // Sends the classifications from the event rather than re-reading the host.
            SendToDisplays(new ClassificationsValueEventArgs(deviceClassificationsEventArgs.Classifications));
        }
    }
}
