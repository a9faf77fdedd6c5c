/*
 * Abstract base for device driver factories that stores the classification passed to its
 * constructor and reports it back unchanged. The device type it reports is the generic argument T.
 */
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using System;

namespace SB_32_24.Driver
{
    internal abstract class ActivityOptions<T> : DeviceDriverFactory
    {
        public override DanteDeviceClassification DeviceClassification { get { return currentKeywords; } }
        /// <summary>
        /// Subclasses fix the reported type by their choice of T; they never override this
        /// property.
        /// </summary>
        public override Type DeviceType { get { return typeof(T); } }

        protected ActivityOptions(DanteDeviceClassification currentKeywords)
        {
            this.currentKeywords = currentKeywords;
        }

        private readonly DanteDeviceClassification currentKeywords;
    }

}
