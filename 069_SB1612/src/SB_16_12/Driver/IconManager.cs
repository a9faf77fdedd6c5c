/*
 * Generic base for device driver factories: a subclass passes its classification to the
 * constructor, and the reported device type is simply the type argument T.
 */
using System;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;

namespace SB_16_12.Driver
{
    internal abstract class IconManager<T> : DeviceDriverFactory
    {
        readonly DanteDeviceClassification _classification;

        protected IconManager(DanteDeviceClassification classification) => _classification = classification;

        public override DanteDeviceClassification DeviceClassification => _classification;

        public override Type DeviceType => typeof (T);
    }
}
