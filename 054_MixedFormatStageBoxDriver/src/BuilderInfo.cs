/*
 * Models one analogue output channel of a stage box and builds a numbered set of them for a slot.
 * PublishImage creates channels 1 through the requested count, each backed by an output-style
 * AudioChannelDomainsBuilder, and checks the result with assertions. The name and label properties
 * fetch string parameters from the base class by parameter id and assert they are present. Every
 * instance reports to one shared trace source.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;

using PRIRORA.SolraLor;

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
    internal sealed class BuilderInfo : AudioOutputChannel<AnalogueOutputParameterId>
    {
        /// <summary>
        /// Private, so channels are created only through PublishImage, which supplies the channel
        /// number.
        /// </summary>
        private BuilderInfo(PRIRORA.SolraLor.Domains.Slot captionList, int firstQuery)
            : base(new AudioChannelDomainsBuilder(captionList, firstQuery, 1, PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle.Output))
        {
        }

        private static readonly SeverityTraceSource firstQuery = new SeverityTraceSource("MixedFormatStageBox.Driver.AnalogueOutputChannelDriver");

        public static BuilderInfo[] PublishImage(PRIRORA.SolraLor.Domains.Slot captionList, ushort firstQuery)
        {
            PriroraAssert.Assert(captionList != null, "slot != null");
            // Range(1, count) numbers channels from 1, so a count of 4 gives channels 1, 2, 3 and
            // 4, and a count of 0 gives an empty array.
            var result = Enumerable.Range(1, firstQuery).Select(c => new BuilderInfo(captionList, c)).ToArray();
            PriroraAssert.Assert(result.Length == firstQuery, "returnValue.Length == count");
            PriroraAssert.Assert(PriroraAssert.ForAll(result, c => c != null), "PriroraAssert.ForAll(returnValue, c => c != null)");
            return result;
        }

        public override StringDeviceParameter NameParameter
        {
            get
            {
                var result = GetDeviceParameter<StringDeviceParameter>(AnalogueOutputParameterId.AnalogueOutputName);
                PriroraAssert.Assert(result != null);
                return result;
            }
        }

        public override StringDeviceParameter LabelParameter
        {
            get
            {
                var result = GetDeviceParameter<StringDeviceParameter>(AnalogueOutputParameterId.AnalogueOutputLabel);
                PriroraAssert.Assert(result != null);
                return result;
            }
        }

        public override SeverityTraceSource Trace
            => firstQuery;
    }
}
