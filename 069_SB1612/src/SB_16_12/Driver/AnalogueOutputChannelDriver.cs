/*
 * Drives an analogue output channel as a destination-style channel with no gain handling and no
 * ownership enforcement. CreateChannels builds the channels for a slot, and each one exposes its
 * name and label parameters and a trace source shared by the whole class.
 */
using System;
using System.Linq;
using PRIRORA.IODevice;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SB_16_12;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.UtilsLib;

namespace SB_16_12.Driver
{
    internal sealed class AnalogueOutputChannelDriver : AudioOutputChannel<AnalogueOutputParameterId>
    {
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("SB_16_12.Driver.AnalogueOutputChannelDriver");

        /// <summary>
        /// The body is empty, so all behaviour comes from the base built with IoStyle.Destination
        /// and the 1-based channel number.
        /// </summary>
        private AnalogueOutputChannelDriver(PRIRORA.SolraLor.Domains.Slot slot, int number) : base(new AudioChannelDomainsBuilder(slot, number, 1, PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle.Destination))
        {
        }

        /// <summary>
        /// Numbers the channels 1 to count on the given slot and asserts the result length and that
        /// no entry is null.
        /// </summary>
        public static AnalogueOutputChannelDriver[] CreateChannels(PRIRORA.SolraLor.Domains.Slot slot, ushort count) {
            PriroraAssert.Assert(slot != null, "slot != null");
            AnalogueOutputChannelDriver[] channels = Enumerable.Range(1, count).Select(number => new AnalogueOutputChannelDriver(slot, number)).ToArray();
            PriroraAssert.Assert(channels.Length == count, "returnValue.Length == count");
            PriroraAssert.Assert(PriroraAssert.ForAll(channels, channel => channel != null), "returnValue.All(!null)");
            return channels;
        }

        /// <summary>
        /// The name and label accessors look the parameter up by ID each time and assert that it
        /// exists.
        /// </summary>
        public override StringDeviceParameter NameParameter
        {
            get
            {
                StringDeviceParameter parameter = this.GetDeviceParameter<StringDeviceParameter>(AnalogueOutputParameterId.NameAttribute);
                PriroraAssert.Assert(parameter != null);
                return parameter;
            }
        }

        public override StringDeviceParameter LabelParameter
        {
            get
            {
                StringDeviceParameter parameter = this.GetDeviceParameter<StringDeviceParameter>(AnalogueOutputParameterId.LocalNameAttribute);
                PriroraAssert.Assert(parameter != null);
                return parameter;
            }
        }

        public override SeverityTraceSource Trace
        {
            get
            {
                return AnalogueOutputChannelDriver.trace;
            }
        }
    }
}
