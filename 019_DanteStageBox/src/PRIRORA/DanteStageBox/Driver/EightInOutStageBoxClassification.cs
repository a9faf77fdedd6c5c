/*
 * Identifies the eight-in, eight-out stage box among browsed Dante devices by comparing each
 * device's model id with one fixed 64-bit id. MEF exports it under both the general classification
 * type and its own type with the Shared policy. The driver factory, which imports the concrete
 * type, therefore gets the same instance as code that imports the general one.
 */
using PRIRORA.TempestDante.IODevice;
using System.ComponentModel.Composition;
using PRIRORA.DanteStageBox.Driver;


namespace PRIRORA.DanteStageBox.Driver
{
    [System.ComponentModel.Composition.PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.Shared)]
    [Export(typeof(DanteDeviceClassification))]
    [Export(typeof(EightInOutStageBoxClassification))]
    public sealed class EightInOutStageBoxClassification : DanteDeviceClassification
    {
        /// <summary>
        /// Same text as the driver's DeviceClassification attribute; it is passed to the base
        /// constructor.
        /// </summary>
        public const string Title = "8 I/O Dante Stage Box";

        public EightInOutStageBoxClassification()
            : base(Title)
        {

        }

        protected override bool CheckBrowsedDevice(DanteFacade.Browsing.Device device)
        {
            // True only when the browsed device's model id equals the stored one.
            return modelId.Equals(device.ModelId);
        }

        static readonly DanteFacade.Id64 modelId = new DanteFacade.Id64(
                                                                          new byte[]
                                                                              {
                                                                                  0x00, 
                                                                                  0x00, 
                                                                                  0x00, 
                                                                                  0x00, 
                                                                                  0x00, 
                                                                                  0x0B, 
                                                                                  0x17, 
                                                                                  0x8B
                                                                              });
    }
}
