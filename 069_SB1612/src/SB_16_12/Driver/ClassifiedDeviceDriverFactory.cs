/*
 * Base for driver factories that report typeof(T) as the device type and a classification fixed
 * when the subclass calls the protected constructor. Both values stay unchanged for the factory's
 * lifetime.
 */
using System;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;

namespace SB_16_12.Driver
{
    internal abstract class ClassifiedDeviceDriverFactory<T> : DeviceDriverFactory
    {
        private readonly DanteDeviceClassification classification;

        protected ClassifiedDeviceDriverFactory(DanteDeviceClassification classification)
        {
            this.classification = classification;
        }

        public override DanteDeviceClassification DeviceClassification => classification;

        public override Type DeviceType => typeof(T);
    }
}
