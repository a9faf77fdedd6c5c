/*
 * Wraps a Dante device driver as device event data and gives it back typed through DanteDevice.
 */
using PRIRORA.UtilsLib;

using PRIRORA.IODevice;

namespace PRIRORA.TempestDante.IODevice
{
    public class DanteDeviceEventArgs : DeviceEventArgs
    {
        public DanteDeviceEventArgs(DanteDeviceDriver danteDevice)
            : base(danteDevice)
        {
        }

        public DanteDeviceDriver DanteDevice => DeviceDriver as DanteDeviceDriver;
    }
}
