using MixedFormatDriver = PRIRORA.MixedFormatStageBox.Driver;
using DanteFacade;
using PRIRORA;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.MixedFormatStageBox.Driver;
using PRIRORA.MixedFormatStageBox.Driver.Construction;
using PRIRORA.MixedFormatStageBox.Annotations;

namespace PRIRORA.A32.Driver
{
	/// <summary>
    /// Defines a <c>class</c> representing a <see cref="DeviceDriver"/>.
	/// </summary>
	[DeviceClassificationAttribute("A32", false)]
	[MixedFormatDriver.DeviceSpecification(32, 32, new ushort[] { }, false, 0, 0, true, 0, 0, 1, 2, 0, ImplementsPriroraConMonProtocol = true)]
	[DeviceContracts]
	public sealed class DeviceDriver : MixedFormatDriver.DeviceDriver
	{
        // All setup is done by the stage box base driver; this type only overrides its options.
        public DeviceDriver(IHostsDevices host, ushort indexOnHost) : base(host, indexOnHost) { }

		#region ---OPTIONS---
		/// <summary>
		/// The tracesource for this driver
		/// This one traces Error events
		/// </summary>
		private static readonly SeverityTraceSource trace = new SeverityTraceSource("A32.Driver.DeviceDriver");

		/// <summary>
		/// The tracesource for this driver
		/// This one traces Information events
		/// </summary>
		private static readonly SeverityTraceSource info = new SeverityTraceSource("A32.Driver.DeviceDriver(info)", System.Diagnostics.SourceLevels.Information);
        #endregion

        /// <summary>
        /// Expose the trace source.
        /// </summary>
        public override SeverityTraceSource Trace { get { return trace; } }
        /// <summary>
        /// Expose the info trace source.
        /// </summary>
        public override SeverityTraceSource InfoTrace { get { return info; } }

        /// <summary>
        /// This device doesn't announce overheating.
        /// </summary>
        public override bool ShouldAnnounceOverheating => false;

        /// <summary>
        /// The class creating the device driver
        /// </summary>
        internal sealed class Factory : DriverFactory<DeviceDriver>
        {
			/// <summary>
			/// Constructor
			/// </summary>
			internal Factory(DeviceClassification classification) : base(classification) { }

			/// <summary>
			/// Create a device driver
			/// </summary>
			protected override DeviceDriverBase CreateDevice(IHostsDevices host, ushort indexOnHost)
            {
                // Each call returns a new driver, so every host and index pair gets its own
                // instance.
                return new DeviceDriver(host, indexOnHost);
            }
        }
	}
}
