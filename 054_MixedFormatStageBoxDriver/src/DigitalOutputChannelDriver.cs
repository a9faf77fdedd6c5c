/*
 * Creates AES digital output channel drivers for a slot, pair by pair. The flow mirrors the input
 * channels: pair numbers start at 1, each pair gets a destination-style
 * AesAudioChannelDomainsProvider, and each entry of AesAudioHelpers.NumbersInPair becomes a driver
 * built from that pair's per-channel domains. The output driver derives its mono channel number
 * from its net I/O and first component indices. It has no ownership enforcer and does not refresh
 * its name when constructed. Name and label come from the Name1 and Name2 parameters.
 */
using System.Collections.Generic;
using System.Linq;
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
using PRIRORA.UtilsLib;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace MixedFormatStageBox.Driver
{
    internal sealed class DigitalOutputChannelDriver : AudioOutputChannel<DigitalOutputParameterId>
    {
        private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("MixedFormatStageBox.Driver.DigitalOutputChannelDriver");
        private readonly ushort number;

        private DigitalOutputChannelDriver(IProvidesChannelDomains connection) : base(connection)
        {
            // The mono number combines the I/O's net index with the index of its first net
            // component, so at least one net component must exist.
            number = AesAudioHelpers.GetMonoChannelNumber(NetIO.Index, NetComponents.First().Index);
        }
        public static DigitalOutputChannelDriver[] CreateChannels(Slot slot, ushort channelCount)
        {
            var factory = new PairFactory {
                slot = slot
            };
            PriroraAssert.Assert(factory.slot != null, "slot != null");
            // Pair numbers run from 1 to channelCount / 2 with integer division, e.g. channelCount
            // 6 gives pairs 1..3 and channelCount 7 also gives 1..3. The asserts below check the
            // total count and that no entry is null.
            var result = Enumerable.Range(1, channelCount / 2).SelectMany(factory.CreatePair).ToArray();
            PriroraAssert.Assert(result.Length == channelCount);
            PriroraAssert.Assert(PriroraAssert.ForAll(result, a => a != null));
            return result;
        }

        public override ushort Number => number;

        public override StringDeviceParameter NameParameter
        {
            get
            {
                // The name is read from Name1; if it is missing, the assert fires and null is
                // still returned.
                var deviceParameter = GetDeviceParameter<StringDeviceParameter>(DigitalOutputParameterId.Name1);
                PriroraAssert.Assert(deviceParameter != null);
                return deviceParameter;
            }
        }

        public override StringDeviceParameter LabelParameter
        {
            get
            {
                // The label is read from Name2, with the same assert and null behaviour.
                var deviceParameter = GetDeviceParameter<StringDeviceParameter>(DigitalOutputParameterId.Name2);
                PriroraAssert.Assert(deviceParameter != null);
                return deviceParameter;
            }
        }

        public override SeverityTraceSource Trace => TraceSource;

        private sealed class PairFactory
        {
            public Slot slot;

            internal IEnumerable<DigitalOutputChannelDriver> CreatePair(int pairNumber) {
                // Each pair gets its own ChannelFactory, so both channels of a pair share one
                // domains provider for that pair number.
                var factory = new ChannelFactory {
                    domainsProvider = new AesAudioChannelDomainsProvider(slot, (uint)pairNumber, IoStyle.Destination, 1)
                };
                // The Select is deferred until the caller enumerates, which CreateChannels does
                // through ToArray.
                return AesAudioHelpers.NumbersInPair.Select(factory.CreateChannel);
            }

            private sealed class ChannelFactory
            {
                public AesAudioChannelDomainsProvider domainsProvider;

                internal DigitalOutputChannelDriver CreateChannel(ushort numberInPair) => new DigitalOutputChannelDriver(domainsProvider.GetDomainsProvider(numberInPair));
            }
        }
    }
}
