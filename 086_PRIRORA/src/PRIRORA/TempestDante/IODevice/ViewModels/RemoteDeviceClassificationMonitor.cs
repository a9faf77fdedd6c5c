/*
 * Classification monitor set to per-remote-IO-device regularity with AssignerFunctionsHelper's
 * functions location; its behaviour comes from the base monitor.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.IODevice.ClientControl;
using PRIRORA.TempestDante.ViewModels;

namespace PRIRORA.TempestDante.IODevice.ViewModels
{
    public class RemoteDeviceClassificationMonitor :
        IndexedDeviceClassificationsMonitor
    {
        public RemoteDeviceClassificationMonitor() :
            base(AssignerRegularity.PerRemoteIODevice, AssignerFunctionsHelper.FunctionsLocation)
        {
        }
    }
}
