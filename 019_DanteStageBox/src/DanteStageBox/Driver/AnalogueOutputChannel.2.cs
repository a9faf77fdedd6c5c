/*
 * Builds analogue output channel drivers for a slot and exposes each channel's Name and Label
 * parameters by parameter id. CreateChannels makes one channel per index, and each channel hands
 * its base a destination-style audio domains builder with width 1. The parameters are looked up
 * again on every property read, and Trace returns one trace source shared by every instance.
 */
using System.Linq;
using PRIRORA.DanteStageBox;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.UtilsLib;

namespace DanteStageBox.Driver
{
    /// <summary>
    /// Analogue output channel driver, built only through CreateChannels.
    /// </summary>
    internal sealed class AnalogueOutputChannel : AudioOutputChannel<AnalogueOutputParameterId>
    {
        private AnalogueOutputChannel(Slot slot, int channelIndex)
            : base(new AudioChannelDomainsBuilder(slot, channelIndex, 1, IoStyle.Destination))
        {
        }

        /// <summary>
        /// Static, so every analogue output channel logs through this single source.
        /// </summary>
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("DanteStageBox.Driver.OutputChannelDriver");

        public static AnalogueOutputChannel[] CreateChannels(Slot slot, ushort count)
        {
            PriroraAssert.Assert(slot != null, "slot != null");
            // Enumerable.Range(1, count) yields 1..count, so indexes are 1-based: count 4 gives
            // channels 1, 2, 3 and 4, and count 0 gives an empty array.
            AnalogueOutputChannel[] returnValue = Enumerable.Range(1, count).Select(index => new AnalogueOutputChannel(slot, index)).ToArray();
            PriroraAssert.Assert(returnValue.Length == count, "returnValue.Length == count");
            PriroraAssert.Assert(PriroraAssert.ForAll(returnValue, c => c != null), "PriroraAssert.ForAll(returnValue, c => c != null)");
            return returnValue;
        }

        public override StringDeviceParameter NameParameter
        {
            get
            {
                // The lookup is by id, so the base must have created a Name parameter for this
                // channel; the assert checks that it did.
                StringDeviceParameter parameter = GetDeviceParameter<StringDeviceParameter>(AnalogueOutputParameterId.Name);
                PriroraAssert.Assert(parameter != null);
                return parameter;
            }
        }

        public override StringDeviceParameter LabelParameter
        {
            get
            {
                StringDeviceParameter parameter = GetDeviceParameter<StringDeviceParameter>(AnalogueOutputParameterId.Label);
                PriroraAssert.Assert(parameter != null);
                return parameter;
            }
        }

        public override SeverityTraceSource Trace
        {
            get
            {
                return traceSource;
            }
        }
    }
}
