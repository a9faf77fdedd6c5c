/*
 * Builds the driver objects for one slot's digital output channels, grouped by component. The
 * static factory creates one domains provider per component and derives each channel's own
 * provider from it. Each channel works out its mono channel number once, at construction, and
 * looks up its name and label parameters by id.
 */
using System.Linq;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.TalbeVik.IO;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.UtilsLib;

namespace PRIRORA.SB_32_24.Driver
{

	internal sealed class DigitalOutputChannel
	: AudioOutputChannel<DigitalOutputParameterId>
	{
		/// <summary>
		/// Derived in the constructor from the base class's IO index and its first component's
		/// index, and never changed afterwards.
		/// </summary>
		private readonly ushort _channelNumber;

		private DigitalOutputChannel(IProvidesChannelDomains domainsProvider)
		: base(domainsProvider)
		{
			_channelNumber = AesAudioHelpers.GetMonoChannelNumber(NetIO.Index, NetComponents.First().Index);
		}

		private static readonly SeverityTraceSource category = new SeverityTraceSource(
		"SB_32_24.Driver.DigitalOutputChannelDriver");

		public static DigitalOutputChannel[] CreateDigitalOutputChannels(Slot slot, ushort count)
		{
			PriroraAssert.Assert(slot != null, nameof(slot) + " != null");
			// Integer division means an odd count still covers only count/2 components (5 gives
			// components 1 and 2), so the result holds count/2 times the entries in NumbersInPair;
			// the length assertion below flags any mismatch with count.
			DigitalOutputChannel[] returnValue = Enumerable.Range(1, count / 2).SelectMany(componentIndex =>
			{
				// One provider is shared by every channel of the same component; each channel gets
				// the sub-provider for its position in the pair.
				var domainsProvider = new AesAudioChannelDomainsProvider(slot, (uint)componentIndex, IoStyle.Output, 1u);
				return AesAudioHelpers.NumbersInPair.Select(channel => new DigitalOutputChannel(domainsProvider.GetDomainsProvider(channel)));
			}).ToArray();
 
			PriroraAssert.Assert(returnValue.Length == count, nameof(returnValue) + ".Length == " + nameof(count));
			PriroraAssert.Assert(PriroraAssert.ForAll(returnValue, x => x != null), nameof(returnValue) + ".All(!null)");
			return returnValue;
		}

		public override ushort Number { get { return _channelNumber; } }

		public override StringDeviceParameter NameParameter
		{
			get
			{
				// Looked up by id on every access rather than cached; the assertion requires the
				// parameter to exist once the channel is built.
				StringDeviceParameter parameter = GetDeviceParameter<StringDeviceParameter>(DigitalOutputParameterId.Name);
				PriroraAssert.Assert(parameter != null);
				return parameter;
			}
		}

		public override StringDeviceParameter LabelParameter
		{
			get
			{
				StringDeviceParameter parameter = GetDeviceParameter<StringDeviceParameter>(DigitalOutputParameterId.Label);
				PriroraAssert.Assert(parameter != null);
				return parameter;
			}
		}

		public override SeverityTraceSource Trace { get { return category; } }
	}

}
