/*
 * Serves as a base for driver factories that report a classification fixed at construction, and
 * the runtime type of TDeviceDriver as DeviceType.
 */
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;

namespace PRIRORA.MixedFormatStageBox.Driver.Construction
{
    public abstract class DriverFactory<TDeviceDriver> : DeviceDriverFactory
    {
        private readonly DanteDeviceClassification classification;

        protected DriverFactory(DanteDeviceClassification classification) => 
            this.classification = classification;

        public override DanteDeviceClassification DeviceClassification => classification;

        public override System.Type DeviceType => typeof(TDeviceDriver);
    }
}
