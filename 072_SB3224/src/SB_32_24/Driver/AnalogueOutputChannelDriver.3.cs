/*
 * Builds the analogue output (Tx) channel drivers for a slot, one per channel number from 1 to
 * count. The Name and Label parameters are looked up by ID on each access. Unlike the input
 * drivers, it holds no gain handlers or ownership state, so construction only passes a channel
 * domains builder to the base class.
 */
using System;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.SB_32_24;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Construction;
using System.Linq;

namespace SB_32_24.Driver
{
	/// <summary>
	/// Driver for SB_32_24 Analogue Output channels
	/// </summary>
	internal sealed class AnalogueOutputChannelDriver : AudioOutputChannel<PRIRORA.SB_32_24.AnalogueOutputParameterId>
	{
        /// <summary>
        /// A count of 0 yields an empty array. Otherwise element i holds channel i + 1.
        /// </summary>
        public static AnalogueOutputChannelDriver[] Create(Slot slot, ushort count)
        {
            PriroraAssert.Assert(slot != null, "slot != null");
            var returnValue = Enumerable.Range(1, count).Select(channelNumber => new AnalogueOutputChannelDriver(slot, channelNumber)).ToArray();
            PriroraAssert.Assert(returnValue.Length == count, "returnValue.Length == count");
            PriroraAssert.Assert(PriroraAssert.ForAll(returnValue, channel => channel != null), "returnValue.All(!null)");
            return returnValue;
        }

        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("SB_32_24.Driver.AnalogueOutputChannelDriver");

        /// <summary>
        /// The body is empty because all of the channel's parameters come from the domains builder
        /// given to the base class.
        /// </summary>
        private AnalogueOutputChannelDriver(Slot slot, int channelNumber)
            : base(new AudioChannelDomainsBuilder(
                slot, channelNumber, 1, IoStyle.Tx))
        {
        }

        #region NameParameter
        public override StringDeviceParameter NameParameter
        {
            get
            {
                // The lookup is repeated on every access, and the assertion catches a missing Name
                // entry.
                var returnValue = base.GetDeviceParameter<StringDeviceParameter>((PRIRORA.SB_32_24.AnalogueOutputParameterId)AnalogueOutputParameterId.Name);
                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            }
        } // NameParameter
        // LabelParameter
        
        public override StringDeviceParameter LabelParameter
        {
            get
            {
                var returnValue = base.GetDeviceParameter<StringDeviceParameter>((PRIRORA.SB_32_24.AnalogueOutputParameterId)AnalogueOutputParameterId.Label);
                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            }
        } // LabelParameter
        #endregion Base Parameters

        /// <summary>
        /// One static trace source is shared by every output channel instance.
        /// </summary>
        public override SeverityTraceSource Trace => traceSource;
	}
}
