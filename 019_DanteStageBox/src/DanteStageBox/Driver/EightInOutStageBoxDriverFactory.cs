/*
 * Tells the device framework how to recognise and build the eight-in, eight-out stage box. MEF
 * supplies the shared classification and a MenuItem of resources. The classification answers
 * DeviceClassification, and CreateDevice builds an EightInOutStageBoxDriver for a given host and
 * index.
 */
using System;
using System.ComponentModel.Composition;
using PRIRORA.DanteStageBox.Driver;
using PRIRORA.IODevice;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;


namespace DanteStageBox.Driver
{
    [Export(typeof(DeviceDriverFactory))]
    class EightInOutStageBoxDriverFactory : DeviceDriverFactory
    {
        readonly EightInOutStageBoxClassification classification;

        readonly MenuItem resources;

        [ImportingConstructor]
        public EightInOutStageBoxDriverFactory([Import] EightInOutStageBoxClassification classification, [Import] MenuItem resources)
        {
            this.classification = classification;
            this.resources = resources;
        }

        public override DanteDeviceClassification DeviceClassification
        {
            get
            {
                return classification;
            }
        }

        public override Type DeviceType
        {
            get
            {
                return typeof(EightInOutStageBoxDriver);
            }
        }

        protected override DeviceDriverBase CreateDevice(IHostsDevices host, ushort indexOnHost)
        {
            // Every driver this factory creates receives the same imported resources object.
            return new EightInOutStageBoxDriver(host, indexOnHost, resources);
        }
    }
}
