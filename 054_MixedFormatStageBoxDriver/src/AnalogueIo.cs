/*
 * Sets up the audio channel objects of one slot: analogue inputs (plain, with line gain, and with
 * mic gain plus phantom power), analogue outputs, and digital inputs and outputs built in pairs.
 * Each class has a static DetachDatabase that returns an array of new channels for a slot. The
 * private constructors pass the channel's domains to the base class. Input classes then attach
 * their gain handlers and a LocalOwnershipEnforcer, and call RefreshName last. Classes that own
 * disposables release them in Dispose(true) inside try/finally, so base.Dispose still runs if one
 * of those calls throws.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.IODevice;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.MixedFormatStageBox;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.Severity;
using PRIRORA.TalbeVik.IO;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Ownership;
using PRIRORA.UtilsLib;

namespace MixedFormatStageBox.Driver
{
	/// <summary>
	/// Plain analogue input channel: a source with name and label parameters and an ownership
	/// enforcer, owned in the Control domain.
	/// </summary>
	internal sealed class PartitionQueue : AudioInputChannel<AnalogueInputParameterId>, ITransmittedChannel, IOwnable
	{
		private static readonly SeverityTraceSource tracer = new SeverityTraceSource("MixedFormatStageBox.Driver.AnalogueInputChannelDriver");

		// Public class methods...

		public static PartitionQueue[] DetachDatabase(Slot slot, ushort number, ushort startNumber = 1)
		{
			// Range yields `number` consecutive channel numbers from startNumber, for example
			// startNumber 3 and number 4 give channels 3, 4, 5 and 6. A number of 0 gives an empty
			// array, and every channel shares the same slot. The Select lambda runs only when
			// ToArray enumerates.
			return Enumerable
				.Range(startNumber, number)
				.Select(currentMemory => new PartitionQueue(slot, currentMemory))
				.ToArray();
		}

		// IOwnable interface...

		IOwnershipContext IOwnable.OwnershipContext => handlerMap.OwnershipContext;

		// Other public properties...

		public override StringDeviceParameter NameParameter => GetDeviceParameter<StringDeviceParameter>(AnalogueInputParameterId.Name);
		public override StringDeviceParameter LabelParameter => GetDeviceParameter<StringDeviceParameter>(AnalogueInputParameterId.Label);

		public override SeverityTraceSource Trace => tracer;

		/// <summary>
		/// Ownership of this channel is checked against the Control domain, the same as the other
		/// analogue inputs; the digital input uses Clipping.
		/// </summary>
		public override DomainId? OwnershipDomainId => DomainId.Control;

		protected override void Dispose(bool disposing)
		{
			// The finally block makes sure base.Dispose runs even if disposing the enforcer
			// throws. When disposing is false, only the base class is called.
			try
			{
				if (disposing)
				{
					// Managed objects...
					handlerMap.Dispose();
				}
				// Unmanaged objects...
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		// HIDDEN...
		#pragma warning disable 108
		#pragma warning disable 114

		// ReSharper disable InconsistentNaming
		/// <summary>
		/// Used by Tempest Dante IO <see cref="DanteDeviceIO{TId}"/>s to access their parameters in support code.
		/// </summary>
		private readonly LocalOwnershipEnforcer<AnalogueInputParameterId> handlerMap;
		// ReSharper restore InconsistentNaming

		private PartitionQueue(Slot slot, int currentMemory)
			: base(new AudioChannelDomainsBuilder(slot, currentMemory, 1, IoStyle.Source))
		{
			// The base constructor has already built the parameters by this point, so the enforcer
			// can wrap them. RefreshName runs last, once every field is assigned.
			handlerMap = this.BuildLocalOwnershipEnforcer();
			RefreshName();
		}
	}

	/// <summary>
	/// Analogue input with line gain: the same as PartitionQueue, plus a gain parameter driven by a
	/// GainAdjustmentHandler that applies LineGain.ConfigureLineGainRange.
	/// </summary>
	internal sealed class ReferenceEventArgs : AudioInputChannel<AnalogueInputWithLineGainParameterId>, ITransmittedChannel, IOwnable
	{
		private static readonly SeverityTraceSource tracer = new SeverityTraceSource("MixedFormatStageBox.Driver.AnalogueInputWithLineGainChannelDriver");

		// Public class methods...

		public static ReferenceEventArgs[] DetachDatabase(Slot slot, ushort number, ushort startNumber = 1)
		{
			return Enumerable
				.Range(startNumber, number)
				.Select(currentMemory => new ReferenceEventArgs(slot, currentMemory))
				.ToArray();
		}

		// IOwnable interface...

		IOwnershipContext IOwnable.OwnershipContext => handlerMap.OwnershipContext;

		// Other public properties...

		public override StringDeviceParameter NameParameter => GetDeviceParameter<StringDeviceParameter>(AnalogueInputWithLineGainParameterId.Name);
		public override StringDeviceParameter LabelParameter => GetDeviceParameter<StringDeviceParameter>(AnalogueInputWithLineGainParameterId.Label);

		/// <summary>
		/// Gain parameter of this channel, read from the base parameter store under the Gain id.
		/// The constructor hands it to the gain handler.
		/// </summary>
		internal GainDeviceParameter GenerateEmulator => GetDeviceParameter<GainDeviceParameter>(AnalogueInputWithLineGainParameterId.Gain);

		// Other public methods...

		public void CheckClient(IntDeviceParameter currentKeywords)
		{
			// Forwards the given int parameter to the gain handler as the second argument of
			// ConfigureDeviceGainRangeModifiers and passes null as the first. It needs addressSet,
			// which the constructor sets.
			addressSet.ConfigureDeviceGainRangeModifiers(null, currentKeywords);
		}

		public override SeverityTraceSource Trace => tracer;

		public override DomainId? OwnershipDomainId => DomainId.Control;

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					// Managed objects...
					handlerMap.Dispose();
				}
				// Unmanaged objects...
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		// HIDDEN...
		#pragma warning disable 108
		#pragma warning disable 114

		private readonly GainAdjustmentHandler addressSet;

		// ReSharper disable InconsistentNaming
		/// <summary>
		/// Used by Tempest Dante IO <see cref="DanteDeviceIO{TId}"/>s to access their parameters in support code.
		/// </summary>
		private readonly LocalOwnershipEnforcer<AnalogueInputWithLineGainParameterId> handlerMap;
		// ReSharper restore InconsistentNaming

		private ReferenceEventArgs(Slot slot, int currentMemory)
			: base(new AudioChannelDomainsBuilder(slot, currentMemory, 1, IoStyle.Source))
		{
			// The gain handler is created before the ownership enforcer and RefreshName. It takes
			// this channel's gain parameter and the line-gain range method.
			addressSet = new GainAdjustmentHandler(GenerateEmulator, LineGain.ConfigureLineGainRange);
			handlerMap = this.BuildLocalOwnershipEnforcer();
			RefreshName();
		}
	}

	/// <summary>
	/// Analogue input with mic gain and phantom power. The gain handler uses
	/// MicGain.ConfigureMicGainRange, and a MicModeAutoReadOnlyHandler is attached for the
	/// channel's lifetime.
	/// </summary>
	internal sealed class NodeConverter : AudioInputChannel<AnalogueInputWithMicParameterId>, ITransmittedChannel, IOwnable
	{
		private static readonly SeverityTraceSource tracer = new SeverityTraceSource("MixedFormatStageBox.Driver.AnalogueInputWithMicChannelDriver");

		// Public class methods...

		public static NodeConverter[] DetachDatabase(Slot slot, ushort number, ushort startNumber = 1)
		{
			return Enumerable
				.Range(startNumber, number)
				.Select(currentMemory => new NodeConverter(slot, currentMemory))
				.ToArray();
		}

		// IOwnable interface...

		IOwnershipContext IOwnable.OwnershipContext => handlerMap.OwnershipContext;

		// Other public properties...

		public override StringDeviceParameter NameParameter => GetDeviceParameter<StringDeviceParameter>(AnalogueInputWithMicParameterId.Name);
		public override StringDeviceParameter LabelParameter => GetDeviceParameter<StringDeviceParameter>(AnalogueInputWithMicParameterId.Label);

		// Other public properties...

		internal GainDeviceParameter ClearCondition => GetDeviceParameter<GainDeviceParameter>(AnalogueInputWithMicParameterId.Gain);

		// Private properties...

		private SwitchDeviceParameter UncheckStub => GetDeviceParameter<SwitchDeviceParameter>(AnalogueInputWithMicParameterId.PhantomPower);

		// Other public methods...

		public void CheckClient(IntDeviceParameter currentKeywords)
		{
			// Same forwarding as the line-gain channel: null first, the given int parameter
			// second, this time to the mic gain handler.
			currentSyncObject.ConfigureDeviceGainRangeModifiers(null, currentKeywords);
		}

		public override SeverityTraceSource Trace => tracer;

		public override DomainId? OwnershipDomainId => DomainId.Control;

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					// Managed objects...
					previousPath.Dispose();
					// Both disposables created in the constructor are released here, the mic-mode
					// handler first and then the enforcer.
					handlerMap.Dispose();
				}
				// Unmanaged objects...
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		// HIDDEN...
		#pragma warning disable 108
		#pragma warning disable 114

		private readonly GainAdjustmentHandler currentSyncObject;
		/// <summary>
		/// Kept only as IDisposable so Dispose can release the MicModeAutoReadOnlyHandler created
		/// in the constructor.
		/// </summary>
		private readonly IDisposable previousPath;

		// ReSharper disable InconsistentNaming
		/// <summary>
		/// Used by Tempest Dante IO <see cref="DanteDeviceIO{TId}"/>s to access their parameters in support code.
		/// </summary>
		private readonly LocalOwnershipEnforcer<AnalogueInputWithMicParameterId> handlerMap;
		// ReSharper restore InconsistentNaming

		private NodeConverter(Slot slot, int currentMemory)
			: base(new AudioChannelDomainsBuilder(slot, currentMemory, 1, IoStyle.Source))
		{
			currentSyncObject = new GainAdjustmentHandler(ClearCondition, MicGain.ConfigureMicGainRange);
			// Registers the phantom-power switch as a channel gain-range modifier with the value
			// -30 and null as the third argument. This must follow the handler's creation on the
			// line above.
			currentSyncObject.ConfigureChannelGainRangeModifiers(UncheckStub, -30, null);
			// The handler receives this channel while the constructor is still running, before the
			// enforcer is set and before RefreshName.
			previousPath = new MicModeAutoReadOnlyHandler<AnalogueInputWithMicParameterId>(this);
			handlerMap = this.BuildLocalOwnershipEnforcer();
			RefreshName();
		}
	}

	/// <summary>
	/// Analogue output: a destination channel with name and label only. It has no ownership
	/// enforcer or gain handling and no Dispose override.
	/// </summary>
	internal sealed class IconType : AudioOutputChannel<AnalogueOutputParameterId>
	{
		private static readonly SeverityTraceSource tracer = new SeverityTraceSource("MixedFormatStageBox.Driver.AnalogueOutputChannelDriver");

		// Public class methods...

		public static IconType[] DetachDatabase(Slot slot, ushort number)
		{
			// Unlike the input factories, numbering always starts at 1 here, so number 4 gives
			// channels 1 to 4.
			PriroraAssert.Assert(slot != null, "slot != null");
			var returnValue = Enumerable
				.Range(1, number)
				.Select(currentMemory => new IconType(slot, currentMemory))
				.ToArray();
			// The length and non-null checks assert what Range and Select already produce for any
			// number, including 0.
			PriroraAssert.Assert(returnValue.Length == number, "returnValue.Length == count");
			PriroraAssert.Assert(PriroraAssert.ForAll(returnValue, c => c != null), "PriroraAssert.ForAll(returnValue, c => c != null)");
			return returnValue;
		}

		// Other public properties...

		public override StringDeviceParameter NameParameter
		{
			get
			{
				var returnValue = GetDeviceParameter<StringDeviceParameter>(AnalogueOutputParameterId.Name);
				// Every name and label getter on the output and digital classes asserts that the
				// base store has the parameter for this id.
				PriroraAssert.Assert(returnValue != null);
				return returnValue;
			}
		}
		public override StringDeviceParameter LabelParameter
		{
			get
			{
				var returnValue = GetDeviceParameter<StringDeviceParameter>(AnalogueOutputParameterId.Label);
				PriroraAssert.Assert(returnValue != null);
				return returnValue;
			}
		}

		public override SeverityTraceSource Trace => tracer;

		// HIDDEN...
		#pragma warning disable 108
		#pragma warning disable 114

		private IconType(Slot slot, int currentMemory)
			: base(new AudioChannelDomainsBuilder(slot, currentMemory, 1, IoStyle.Destination))
		{
		}
	}

	/// <summary>
	/// Digital input channel created from a per-channel domains provider rather than a builder. Its
	/// Number comes from GetMonoChannelNumber, and ownership uses the Clipping domain.
	/// </summary>
	internal sealed class ToolboxHelper : AudioInputChannel<DigitalInputParameterId>, ITransmittedChannel, IOwnable
	{
		private static readonly SeverityTraceSource tracer = new SeverityTraceSource("MixedFormatStageBox.Driver.DigitalInputChannelDriver");

		// Public class methods...

		public static ToolboxHelper[] DetachDatabase(Slot slot, ushort channelCount)
		{
			PriroraAssert.Assert(slot != null);
			// Each domain number from 1 to channelCount / 2 gets one
			// AesAudioChannelDomainsProvider, and one channel is made for each entry of
			// NumbersInPair. SelectMany then flattens the groups in domain order. Integer division
			// drops an odd remainder, for example 5 gives 2 domains.
			var result = Enumerable
				.Range(1, channelCount / 2)
				.Select(domainNumber =>
					{
						var providesChannelDomains = new AesAudioChannelDomainsProvider(slot, (uint)domainNumber, IoStyle.Source);
						return AesAudioHelpers
							.NumbersInPair
							.Select(domainMemberNumber => new ToolboxHelper(providesChannelDomains.GetDomainsProvider(domainMemberNumber)));
					}
				)
				.SelectMany(channels => channels)
				.ToArray();
			// The array length is checked against channelCount, so NumbersInPair multiplied by the
			// domain count must equal the requested count.
			PriroraAssert.Assert(result.Length == channelCount, "result.Length == channelCount");
			return result;
		}

		// IOwnable interface...

		IOwnershipContext IOwnable.OwnershipContext => handlerMap.OwnershipContext;

		// Other public properties...

		public override ushort Number => logEnabled;
		public override StringDeviceParameter NameParameter
		{
			get
			{
				var returnValue = GetDeviceParameter<StringDeviceParameter>(DigitalInputParameterId.Name);
				PriroraAssert.Assert(returnValue != null);
				return returnValue;
			}
		}
		public override StringDeviceParameter LabelParameter
		{
			get
			{
				var returnValue = GetDeviceParameter<StringDeviceParameter>(DigitalInputParameterId.Label);
				PriroraAssert.Assert(returnValue != null);
				return returnValue;
			}
		}

		public override SeverityTraceSource Trace => tracer;

		/// <summary>
		/// The digital input is owned in the Clipping domain, not in Control like the analogue
		/// inputs.
		/// </summary>
		public override DomainId? OwnershipDomainId => DomainId.Clipping;

		// HIDDEN...
		#pragma warning disable 108
		#pragma warning disable 114

		// ReSharper disable InconsistentNaming
		/// <summary>
		/// Used by Tempest Dante IO <see cref="DanteDeviceIO{TId}"/>s to access their parameters in support code.
		/// </summary>
		private readonly LocalOwnershipEnforcer<DigitalInputParameterId> handlerMap;
		// ReSharper restore InconsistentNaming

		private readonly ushort logEnabled;
		private ToolboxHelper(IProvidesChannelDomains providesChannelDomains)
			: base(providesChannelDomains)
		{
			// The mono channel number is computed once from the NetIO index and the first
			// NetComponents index. If NetComponents is empty, First throws. The result is stored
			// and returned by the Number override.
			logEnabled = AesAudioHelpers.GetMonoChannelNumber(NetIO.Index, NetComponents.First().Index);
			handlerMap = this.BuildLocalOwnershipEnforcer();
			RefreshName();
		}
	}

	/// <summary>
	/// Digital output: a destination built in pairs like ToolboxHelper, but without an ownership
	/// enforcer or Dispose override.
	/// </summary>
	internal sealed class StubTree : AudioOutputChannel<DigitalOutputParameterId>
	{
		private static readonly SeverityTraceSource tracer = new SeverityTraceSource("MixedFormatStageBox.Driver.DigitalOutputChannelDriver");

		// Public class methods...

		public static StubTree[] DetachDatabase(Slot slot, ushort channelCount)
		{
			PriroraAssert.Assert(slot != null, "slot != null");
			// Same domain-pair expansion as the digital input, with IoStyle.Destination. After the
			// length check, an extra assertion confirms that every element is non-null.
			var result = Enumerable
				.Range(1, channelCount / 2)
				.Select(domainNumber =>
					{
						var providesChannelDomains = new AesAudioChannelDomainsProvider(slot, (uint)domainNumber, IoStyle.Destination);
						return AesAudioHelpers
							.NumbersInPair
							.Select(domainMemberNumber => new StubTree(providesChannelDomains.GetDomainsProvider(domainMemberNumber)));
					}
				)
				.SelectMany(channels => channels)
				.ToArray();
			PriroraAssert.Assert(result.Length == channelCount);
			PriroraAssert.Assert(PriroraAssert.ForAll(result, _ => (null != _)));
			return result;
		}

		// Other public properties...

		public override ushort Number => valuesHeader;
		public override StringDeviceParameter NameParameter
		{
			get
			{
				var returnValue = GetDeviceParameter<StringDeviceParameter>(DigitalOutputParameterId.Name);
				PriroraAssert.Assert(returnValue != null);
				return returnValue;
			}
		}
		public override StringDeviceParameter LabelParameter
		{
			get
			{
				var returnValue = GetDeviceParameter<StringDeviceParameter>(DigitalOutputParameterId.Label);
				PriroraAssert.Assert(returnValue != null);
				return returnValue;
			}
		}

		public override SeverityTraceSource Trace => tracer;

		// HIDDEN...
		#pragma warning disable 108
		#pragma warning disable 114

		private readonly ushort valuesHeader;
		private StubTree(IProvidesChannelDomains providesChannelDomains)
			: base(providesChannelDomains)
		{
			// Fixed at construction from the base's NetIO and first NetComponents entry. The
			// Number override returns it in place of the base value.
			valuesHeader = AesAudioHelpers.GetMonoChannelNumber(NetIO.Index, NetComponents.First().Index);
		}
	}
}
