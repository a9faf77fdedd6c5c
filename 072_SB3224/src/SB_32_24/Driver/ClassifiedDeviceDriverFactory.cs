/*
 * Generic base for device driver factories that report the classification given once at
 * construction as their device classification.
 */
using System;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;

namespace SB_32_24.Driver
{
    internal abstract class ClassifiedDeviceDriverFactory<T> : DeviceDriverFactory
    {
        private readonly DanteDeviceClassification deviceClassification;

        protected ClassifiedDeviceDriverFactory(DanteDeviceClassification deviceClassification)
        {
            this.deviceClassification = deviceClassification;
        }

        public override DanteDeviceClassification DeviceClassification
        {
            get { return deviceClassification; }
        }

        public override Type DeviceType
        {
            // Comes from the type argument alone, so subclasses choose the device type just by
            // picking T, and no instance of T is created here.
            get { return typeof (T); }
        }
    }
}
