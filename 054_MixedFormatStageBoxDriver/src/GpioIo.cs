/*
 * Defines the GPIO channel drivers for a slot. Each one builds its base from a
 * GpiChannelDomainsBuilder for the given slot and channel number. The input is a source, and both
 * outputs are destinations. Only GpioOutputDriver adds a LocalOwnershipEnforcer in the Gpo domain
 * and disposes it; the other two only supply their trace source.
 */
using System.ComponentModel.Composition;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.IODevice;
using PRIRORA.SolraLor.Domains;
using PRIRORA.MixedFormatStageBox;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Ownership;

namespace MixedFormatStageBox.Driver
{
	internal sealed class GpioInputDriver : DanteDeviceIO<GpioInputParameterId>
	{
		private static readonly SeverityTraceSource tracer = new SeverityTraceSource("MixedFormatStageBox.Driver.GpioInputDriver");

		// Other public properties...

		public override SeverityTraceSource Trace => tracer;

		// HIDDEN...
		#pragma warning disable 108
		#pragma warning disable 114

		public GpioInputDriver(Slot slot, int channelNumber)
			: base(new GpiChannelDomainsBuilder(slot, channelNumber, IoStyle.Source))
		{
		}
	}

	/// <summary>
	/// GPIO output that takes part in ownership: it exposes the enforcer's context through IOwnable
	/// and reports Gpo as its domain.
	/// </summary>
	internal sealed class GpioOutputDriver : DanteDeviceIO<GpioOutputParameterId>, IOwnable
	{
		private static readonly SeverityTraceSource tracer = new SeverityTraceSource("MixedFormatStageBox.Driver.GpioOutputDriver");

		// IOwnable interface...

		IOwnershipContext IOwnable.OwnershipContext => ownershipEnforcer.OwnershipContext;

		// Other public properties...

		public override SeverityTraceSource Trace => tracer;

		public override DomainId? OwnershipDomainId => DomainId.Gpo;

		// HIDDEN...
		#pragma warning disable 108
		#pragma warning disable 114

		// ReSharper disable InconsistentNaming
		/// <summary>
		/// Used by Tempest Dante IO <see cref="DanteDeviceIO{TId}"/>s to access their parameters in support code.
		/// </summary>
		private readonly LocalOwnershipEnforcer<GpioOutputParameterId> ownershipEnforcer;
		// ReSharper restore InconsistentNaming

		protected override void Dispose(bool disposing)
		{
			// The try/finally ensures base.Dispose runs even if disposing the enforcer throws. The
			// enforcer is released only when disposing is true.
			try
			{
				if (disposing)
				{
					// Managed objects...
					ownershipEnforcer.Dispose();
				}
				// Unmanaged objects...
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
		public GpioOutputDriver(Slot slot, int channelNumber)
			: base(new GpiChannelDomainsBuilder(slot, channelNumber, IoStyle.Destination))
		{
			// The enforcer is built after the base constructor has set up the parameters it wraps.
			ownershipEnforcer = this.BuildLocalOwnershipEnforcer();
		}
	}

	/// <summary>
	/// Destination GPIO channel with its own parameter id type and no ownership enforcer or Dispose
	/// override.
	/// </summary>
	internal sealed class GpioOutputWithoutOwnershipDriver : DanteDeviceIO<GpioOutputWithoutOwnershipParameterId>
	{
		private static readonly SeverityTraceSource tracer = new SeverityTraceSource("MixedFormatStageBox.Driver.GpioOutputWithoutOwnershipDriver");

		// Other public properties...

		public override SeverityTraceSource Trace => tracer;

		// HIDDEN...
		#pragma warning disable 108
		#pragma warning disable 114

		public GpioOutputWithoutOwnershipDriver(Slot slot, int channelNumber)
			: base(new GpiChannelDomainsBuilder(slot, channelNumber, IoStyle.Destination))
		{
		}
	}
}
