/*
 * Describes the analogue output channels of one slot. The only way to get them is CreateChannels,
 * which builds a numbered array of them, and each channel is built on a unicast audio domain
 * builder for its slot and index. The Name and Label properties look up string device parameters
 * by id and assert that they exist. Trace returns a single trace source that all instances share.
 */
using System;
using System.Linq;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.DanteStageBox;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.TempestDante.IODevice.Ownership;
using PRIRORA.UtilsLib;

namespace DanteStageBox.Driver {
    internal sealed class AnalogueOutputChannel : AudioOutputChannel<AnalogueOutputParameterId>
    {
        /// <summary>
        /// The constructor is private, so every instance comes from CreateChannels with an index it
        /// assigns.
        /// </summary>
        private AnalogueOutputChannel(Slot slot, int index)
            : base(new AudioChannelDomainsBuilder(slot, index, 1, IoStyle.Unicast))
        {
        }
        
        /// <summary>
        /// Static, so every output channel writes to this one trace source.
        /// </summary>
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("DanteStageBox.Driver.OutputChannelDriver");
        
        public static AnalogueOutputChannel[] CreateChannels(Slot slot, ushort count)
        {
            PriroraAssert.Assert(slot != null, "slot != null");
            // Indexes run from 1 to count, so a count of 8 gives channels 1 to 8. A count of 0
            // gives an empty array, which still passes both assertions below.
            var returnValue = Enumerable.Range(1, count)
                                        .Select(index => new AnalogueOutputChannel(slot, index))
                                        .ToArray();
            PriroraAssert.Assert(returnValue.Length == count, "returnValue.Length == count");
            PriroraAssert.Assert(PriroraAssert.ForAll(returnValue, c => c != null), "PriroraAssert.ForAll(returnValue, c => c != null)");
            return returnValue;
        }
        
        public override StringDeviceParameter NameParameter
        {
            get 
            { 
                var returnValue 
                    = this.GetDeviceParameter<StringDeviceParameter>(AnalogueOutputParameterId.Name);
                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            }
        }

        public override StringDeviceParameter LabelParameter
        {
            get 
            { 
                var returnValue 
                    = this.GetDeviceParameter<StringDeviceParameter>(AnalogueOutputParameterId.Label);
                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            }
        }

        public override SeverityTraceSource Trace
        {
            get { return traceSource; }
        }
    }
}
