/*
 * Creates AES digital input channel drivers for a slot, pair by pair. CreateChannels walks pair
 * numbers starting at 1, and PairFactory.CreatePair gives each pair a source-style
 * AesAudioChannelDomainsProvider. A per-pair ChannelFactory turns each entry of
 * AesAudioHelpers.NumbersInPair into a driver built from that provider's per-channel domains.
 * During construction each driver derives its mono channel number, builds a local ownership
 * enforcer and refreshes its name. Name and label read the Name1 and Name2 parameters.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.SolraLor.Domains;
using PRIRORA.MixedFormatStageBox;
using PRIRORA.MixedFormatStageBox.Driver;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.TalbeVik.IO;
using AesAudioHelpers = PRIRORA.TalbeVik.IO.AesAudioHelpers;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Ownership;
using PRIRORA.UtilsLib;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace MixedFormatStageBox.Driver
{
    internal sealed class DigitalInputChannelDriver : AudioInputChannel<DigitalInputParameterId>, ITransmittedChannel, IOwnable
    {
        private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("MixedFormatStageBox.Driver.DigitalInputChannelDriver");
        private readonly LocalOwnershipEnforcer<DigitalInputParameterId> ownershipEnforcer;
        private readonly ushort number;

        private DigitalInputChannelDriver(IProvidesChannelDomains connection) : base(connection)
        {
            // The mono number comes from this I/O's net index combined with the index of its first
            // net component, so construction needs at least one net component.
            number = AesAudioHelpers.GetMonoChannelNumber(NetIO.Index, NetComponents.First().Index);
            ownershipEnforcer = this.BuildLocalOwnershipEnforcer();
            // RefreshName runs last, after the number and ownership enforcer are already set.
            RefreshName();
        }

        IOwnershipContext IOwnable.OwnershipContext => ownershipEnforcer.OwnershipContext;

        public static DigitalInputChannelDriver[] CreateChannels(Slot slot, ushort channelCount)
        {
            // The slot is held in a factory object rather than captured by a lambda, so CreatePair
            // can be passed as a method group to SelectMany.
            var factory = new PairFactory {
                slot = slot
            };
            PriroraAssert.Assert(factory.slot != null);
            // The pair range is 1 to channelCount / 2 with integer division, e.g. channelCount 8
            // gives pairs 1..4 and channelCount 5 gives pairs 1..2. The assert below then checks
            // that the flattened total equals channelCount.
            var result = Enumerable.Range(1, channelCount / 2).SelectMany(factory.CreatePair).ToArray();
            PriroraAssert.Assert(result.Length == channelCount, "result.Length == channelCount");
            return result;
        }

        public override ushort Number => number;

        public override StringDeviceParameter NameParameter
        {
            get
            {
                // The name is read from Name1; the assert flags a channel whose parameter set
                // lacks it, and the null would still be returned.
                var deviceParameter = GetDeviceParameter<StringDeviceParameter>(DigitalInputParameterId.Name1);
                PriroraAssert.Assert(deviceParameter != null);
                return deviceParameter;
            }
        }

        public override StringDeviceParameter LabelParameter
        {
            get
            {
                // The label is read from the Name2 parameter, with the same assert and null
                // behaviour as the name.
                var deviceParameter = GetDeviceParameter<StringDeviceParameter>(DigitalInputParameterId.Name2);
                PriroraAssert.Assert(deviceParameter != null);
                return deviceParameter;
            }
        }

        public override SeverityTraceSource Trace => TraceSource;

        public override DomainId? OwnershipDomainId => DomainId.DigitalInputChannel;

        private sealed class PairFactory
        {
            public Slot slot;

            internal IEnumerable<DigitalInputChannelDriver> CreatePair(int pairNumber) {
                // A new ChannelFactory per pair means every channel of one pair shares a single
                // domains provider for that pair number.
                var factory = new ChannelFactory {
                    domainsProvider = new AesAudioChannelDomainsProvider(slot, (uint)pairNumber, IoStyle.Source, 1)
                };
                // Select is lazy, so channels are only constructed when the caller enumerates;
                // CreateChannels forces this with ToArray.
                return AesAudioHelpers.NumbersInPair.Select(factory.CreateChannel);
            }

            private sealed class ChannelFactory
            {
                public AesAudioChannelDomainsProvider domainsProvider;

                internal DigitalInputChannelDriver CreateChannel(ushort numberInPair) => new DigitalInputChannelDriver(domainsProvider.GetDomainsProvider(numberInPair));
            }
        }
    }
}
