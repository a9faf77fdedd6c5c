/*
 * Base for device classifications that all report the same static manufacturer id, while each
 * subclass passes its own name to the base constructor.
 */
namespace PRIRORA.TempestDante.IODevice
{
    public abstract class PriroraDeviceClassification : DanteDeviceClassification
    {
        #region Construction and allocation
        protected PriroraDeviceClassification(string name)
            : base(name)
        {
        }

        private static readonly string manufacturerId = "PRIRORA";
        #endregion

        public override string ManufacturerId
        {
            get { return manufacturerId; }
        }
    }
}
