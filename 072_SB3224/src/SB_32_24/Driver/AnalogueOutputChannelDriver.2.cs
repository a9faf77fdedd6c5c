/*
 * Models each analogue output channel of a slot as a destination-style audio channel whose name
 * and label parameters are looked up by AnalogueOutputParameterId. Build creates one instance per
 * channel number from 1 to count. The constructor only hands the domains builder to the base, so
 * there are no gain handlers or ownership enforcer here, in contrast to the analogue input driver.
 */
using PRIRORA.WelveZo.Ownership;
using PRIRORA.IODevice.Parameter;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SB_32_24;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.UtilsLib;
using System.Linq;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace SB_32_24.Driver
{
    /// <summary>
    /// Output channel driver.
    /// </summary>
    internal sealed class AnalogueOutputChannelDriver : AudioOutputChannel<AnalogueOutputParameterId>
    {
        /// <summary>
        /// Shared by every instance and returned by Trace.
        /// </summary>
        private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("SB_32_24.Driver.AnalogueOutputChannelDriver");

        /// <summary>
        /// count is the 1-based channel number supplied by Build, passed with 1 and the Destination
        /// style.
        /// </summary>
        private AnalogueOutputChannelDriver(Slot slot, int count)
            : base(new AudioChannelDomainsBuilder(slot, count, 1, IoStyle.Destination))
        {
        }

        /// <summary>
        /// Builds an array of output channels to represent all Analogue Output channels.
        /// </summary>
        /// <param name="slot">The slot in which the device is registered.</param>
        /// <param name="count">The number of outputs.</param>
        /// <returns>The analogue output channels.</returns>
        public static AnalogueOutputChannelDriver[] Build(Slot slot, ushort count)
        {
            PriroraAssert.Assert(slot != null, "slot != null");
            // For example, count 2 builds channels 1 and 2, while count 0 builds an empty array.
            var returnValue = Enumerable.Range(1, count).Select(channel => new AnalogueOutputChannelDriver(slot, channel)).ToArray();
            PriroraAssert.Assert(returnValue.Length == count, "returnValue.Length == count");
            PriroraAssert.Assert(returnValue.All(channel => channel != null), "returnValue.All(!null)");
            return returnValue;
        }

        /// <summary>
        /// Gets the name parameter.
        /// </summary>
        public override StringDeviceParameter NameParameter
        {
            get
            {
                // Both string accessors look the parameter up by id and assert that it exists.
                var returnValue = GetDeviceParameter<StringDeviceParameter>(AnalogueOutputParameterId.Name);
                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            }
        }

        /// <summary>
        /// Gets the label parameter.
        /// </summary>
        public override StringDeviceParameter LabelParameter
        {
            get
            {
                var returnValue = GetDeviceParameter<StringDeviceParameter>(AnalogueOutputParameterId.LocalLabel);
                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            }
        }

        /// <summary>
        /// Returns the shared static source rather than a per-instance one.
        /// </summary>
        public override SeverityTraceSource Trace
        {
            get
            {
                return TraceSource;
            }
        }
    }
}
