using System.ComponentModel.Composition;
using PRIRORA.TempestDante.IODevice;
using DanteFacade;

namespace PRIRORA.DanteStageBox.Driver
{
    /// <summary>
    /// Describes a Dante Device that can be attached to a device host such as a controller
    /// </summary>
    /// <remarks>
    /// DeviceDriverClassifications a special type of device parameters that relates more to the capabilities of the particular device,
    /// whereas regular device parameters relate to the state of the device.
    /// </remarks>
    [Export(typeof(SixteenInStageBoxClassification))]
    [Export(typeof(DanteDeviceClassification))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public sealed class SixteenInStageBoxClassification : DanteDeviceClassification
    {
        /// <summary>
        /// This is the same text as the DeviceClassificationAttribute on SixteenInStageBox, so a
        /// change to one title should be made to the other as well.
        /// </summary>
        public const string Title = "16 In Dante Stage Box";
        /// <summary>
        /// Initializes a new instance of the <see cref="SixteenInStageBoxClassification"/> class.
        /// </summary>
        public SixteenInStageBoxClassification()
			: base(Title)
        {
        }

        /// <summary>
        /// The Dante model id that identifies this device.
        /// </summary>
        private static readonly Id64 modelId = new Id64(0x00, 0x00, 0x00, 0x00, 0x00, 0x0B, 0x17, 0x8C);
        /// <summary>
		/// Determines whether the specified device is of this classification.
		/// </summary>
		/// <param name="device">The discoved Dante device</param>
		/// <returns>
		///   <c>true</c> if the specified attributes is of this classification; otherwise, <c>false</c>.
		/// </returns>
        /// <remarks>
        /// Used to determine if a discovered Dante Device should be a device type
        /// </remarks>
        protected override bool CheckBrowsedDevice(DanteFacade.Browsing.Device device)
        {
            // The comparison uses modelId as the receiver, so a null device.ModelId is passed as
            // the argument rather than dereferenced.
            return modelId.Equals(device.ModelId);
        }
    }
}
