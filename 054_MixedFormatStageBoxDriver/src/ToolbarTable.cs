/*
 * Models a digital output channel that comes from an AES pair and builds all of them for a slot.
 * PublishImage creates one output-style AesAudioChannelDomainsProvider per pair and one channel
 * per entry of AesAudioHelpers.NumbersInPair, then asserts the total count and that no entry is
 * null. Each channel computes its mono number once at construction and reports it through Number.
 * Name and label come from string parameters that are checked for null.
 */
using System.ComponentModel.Composition;
using System.Linq;

using PRIRORA.IODevice;
using PRIRORA.MixedFormatStageBox;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.UtilsLib;

#pragma warning disable CS0436

namespace MixedFormatStageBox.Driver
{
    internal sealed class ToolbarTable : AudioOutputChannel<DigitalOutputParameterId>
    {
        private ToolbarTable(IProvidesChannelDomains captionList)
            : base(captionList)
        {
            // First() throws when there are no network components, so each domains provider must
            // supply at least one. The result is cached for Number.
            nextLog = AesAudioHelpers.GetMonoChannelNumber(NetIO, NetComponents.First());
        }

        private static readonly SeverityTraceSource firstQuery = new SeverityTraceSource("MixedFormatStageBox.Driver.DigitalOutputChannelDriver");

        public static ToolbarTable[] PublishImage(PRIRORA.SolraLor.Domains.Slot captionList, ushort firstQuery)
        {
            PriroraAssert.Assert(captionList != null, "slot != null");
            // Integer division turns a count of 4 into pairs 1 and 2. The channels built from
            // those pairs must bring the asserted length back to 4.
            var result = Enumerable.Range(1, firstQuery / 2)
                                    .SelectMany(pair =>
                                    {
                                        var provider = new AesAudioChannelDomainsProvider(captionList, (uint)pair, PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle.Output, 1u);
                                        return AesAudioHelpers.NumbersInPair.Select(n => new ToolbarTable(provider.GetDomainsProvider(n)));
                                    })
                                    .ToArray();
            PriroraAssert.Assert(result.Length == firstQuery);
            PriroraAssert.Assert(PriroraAssert.ForAll(result, c => c != null));
            return result;
        }

        public override ushort Number
            => nextLog;

        public override StringDeviceParameter NameParameter
        {
            get
            {
                var result = GetDeviceParameter<StringDeviceParameter>(DigitalOutputParameterId.DigitalOutputName);
                PriroraAssert.Assert(result != null);
                return result;
            }
        }

        public override StringDeviceParameter LabelParameter
        {
            get
            {
                var result = GetDeviceParameter<StringDeviceParameter>(DigitalOutputParameterId.DigitalOutputLabel);
                PriroraAssert.Assert(result != null);
                return result;
            }
        }

        public override SeverityTraceSource Trace
            => firstQuery;

        private readonly ushort nextLog;
    }
}
