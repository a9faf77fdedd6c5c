/*
 * Exports the MEF driver factory for the sixteen-input stage box. Composition supplies the shared
 * classification and range builder provider through the importing constructor. The factory reports
 * DeviceClassification and DeviceType, and CreateDevice builds each SixteenInStageBox.
 */
using System;
using System.ComponentModel.Composition;
using PRIRORA.IODevice.Control;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.SolraLor;
using PRIRORA.IODevice;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.DanteStageBox.Driver;
using PRIRORA.DanteStageBox;
using DanteStageBox.Driver;

namespace DanteStageBox.Driver
{
    [Export(typeof(DeviceDriverFactory))]
    class SixteenInStageBoxDriverFactory : DeviceDriverFactory
    {
        private readonly SixteenInStageBoxClassification classification;
        private readonly ParameterRangeBuilderProvider rangeBuilderProvider;
        [ImportingConstructor]
        public SixteenInStageBoxDriverFactory([Import] SixteenInStageBoxClassification classification, [Import] ParameterRangeBuilderProvider rangeBuilderProvider) 
        {
            this.classification = classification;
            this.rangeBuilderProvider = rangeBuilderProvider;
        }

        public override DanteDeviceClassification DeviceClassification
        {
            // Returned as the base DanteDeviceClassification; because that part is shared, this is
            // the same instance it exports.
            get { return classification; }
        }
        public override Type DeviceType
        {
            get { return typeof(SixteenInStageBox); }
        }
       
        protected override DeviceDriverBase CreateDevice(IHostsDevices host, ushort indexOnHost)
        {
            // Every device created here receives the same provider instance, so they all share one
            // range builder.
            return new SixteenInStageBox(host, indexOnHost, rangeBuilderProvider);
        }
    }
}
