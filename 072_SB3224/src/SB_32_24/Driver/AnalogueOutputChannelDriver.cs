using System;
using System.Linq;

using PRIRORA.SolraLor.Domains;
using PRIRORA.Severity;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.UtilsLib;
using PRIRORA.SB_32_24;

namespace SB_32_24.Driver
{
    /// <summary>
    /// Implements a <see cref="IAudioChannelIO"/> analogue output channel.
    /// </summary>
    /// <seealso cref="ISidecarDanteChannelIO" />
    sealed class AnalogueOutputChannelDriver : AudioOutputChannel<AnalogueOutputParameterId>
    {
        /// <summary>
        /// Initialises a new instance of the <see cref="AnalogueOutputChannelDriver"/> class.
        /// </summary>
        /// <param name="slot">Slot through which the <see cref="AnalogueOutputChannelDriver"/> will access the <see cref="SB_32_24"/>.</param>
        /// <param name="number">Number of the analogue output channel implemented by this instance.</param>
        AnalogueOutputChannelDriver(Slot slot, int number)
            : base(new AudioChannelDomainsBuilder(slot, number, 1, IoStyle.TransmitOnly))
        { }

        /// <summary>
        /// Trace for Dante analogue output channel number.
        /// </summary>
        static readonly SeverityTraceSource trace =
                                    new SeverityTraceSource("SB_32_24.Driver.AnalogueOutputChannelDriver");

        /// <summary>
        /// Using the <see cref="Slot"/> specified by <c>slot</c>, create an array of analogue output channel instances.
        /// </summary>
        /// <param name="slot">Slot through which the <see cref="AnalogueOutputChannelDriver"/> will access the hardware device.</param>
        /// <param name="count">Number of analogue output channel instances to be created.</param>
        public static AnalogueOutputChannelDriver[] Allocate(Slot slot, ushort count)
        {
            // A null slot fails the assert here, before any channel is built.
            PriroraAssert.Assert(slot != null, "slot != null");

            // Numbering starts at 1, so a count of 8 gives outputs 1 to 8, and a count of 0 gives
            // an empty array.
            var returnValue = Enumerable.Range(1, (int)count).Select(number => new AnalogueOutputChannelDriver(slot, number)).ToArray();

            PriroraAssert.Assert(returnValue.Length == count, "returnValue.Length == count");
            PriroraAssert.Assert(PriroraAssert.ForAll(returnValue, aspect => aspect != null), "returnValue.All(!null)");

            return returnValue;
        }

        /// <summary>
        /// Gets the channel name in the Dante network.
        /// </summary>
        /// <value>The name of the stream.</value>
        public sealed override StringDeviceParameter NameParameter
        {
            get
            {
                // The getter asserts rather than returning null, so callers can rely on a value.
                StringDeviceParameter returnValue = GetDeviceParameter<StringDeviceParameter>(AnalogueOutputParameterId.Name);

                PriroraAssert.Assert(returnValue != null);

                return returnValue;
            }
        }

        /// <summary>
        /// Gets the text label for the device.
        /// </summary>
        /// <value>The text label for the device.</value>
        public sealed override StringDeviceParameter LabelParameter
        {
            get
            {
                // The label id is separate from the name id, so the two can differ.
                StringDeviceParameter returnValue = GetDeviceParameter<StringDeviceParameter>(AnalogueOutputParameterId.Label);

                PriroraAssert.Assert(returnValue != null);

                return returnValue;
            }
        }

        /// <summary>
        /// Gets  the trace used by this class.
        /// </summary>
        /// <value>The <see cref="SeverityTraceSource"/> instance used by this class.</value>
        public sealed override SeverityTraceSource Trace
        {
            // One static trace is shared by every output channel instance.
            get { return (trace);  }
        }
    }
} // namespace SB_32_24.Driver
