/*
 * Models the compensated analogue inputs as audio input channels built from
 * CompensatedAudioChannelDomainsBuilder and looked up by CompensatedAnalogueInputParameterId. As
 * in the analogue input driver, the constructor pairs the mic and line gains with their
 * compensated counterparts in two gain adjustment handlers, adds phantom power to the mic handler,
 * and refreshes the name. There is no Auto mode handler and no ownership enforcer, and ownership
 * is reported in the Audio domain. A settable offset is added to the base channel number that the
 * channel reports.
 */
using PRIRORA.WelveZo.Ownership;
using PRIRORA.IODevice.Device.Engine;
using PRIRORA.IODevice.Parameter;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.SB_32_24;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace SB_32_24.Driver
{
    /// <summary>
    /// Input channel driver.
    /// </summary>
    internal sealed class CompensatedInputChannelDriver : 
        AudioInputChannel<CompensatedAnalogueInputParameterId>,
        ITransmittedChannel
    {
        private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("SB_32_24.Driver.CompensatedInputChannelDriver");
        private readonly GainAdjustmentHandler _gainAdjustmentHandler;
        private readonly GainAdjustmentHandler _lineGainAdjustmentHandler;
        /// <summary>
        /// Holds 0 until it is set, so the reported channel number equals the base number until
        /// then.
        /// </summary>
        private uint _compensatedChannelsOffset;

        /// <summary>
        /// count is the 1-based channel number supplied by Build, not a total.
        /// </summary>
        private CompensatedInputChannelDriver(Slot slot, int count)
            : base(new CompensatedAudioChannelDomainsBuilder(slot, count))
        {
            // Gain conversions for the Mic ADC.
            _gainAdjustmentHandler =
                new GainAdjustmentHandler(
                    new List<DecibelValueDeviceParameter>
                    {
                        GainParameter,
                        CompensatedGainParameter,
                    },
                    MicGain.ConfigureMicGainRange);
            // Adds the phantom switch as a channel-level range modifier of the mic handler, with
            // -30 and null as in the analogue input driver.
            _gainAdjustmentHandler.ConfigureChannelGainRangeModifiers(PhantomParameter, -30, null);

            // Gain conversions for the Line ADC.
            _lineGainAdjustmentHandler =
                new GainAdjustmentHandler(
                    new List<DecibelValueDeviceParameter>
                    {
                        LineGainParameter,
                        CompensatedLineGainParameter,
                    },
                    LineGain.ConfigureLineGainRange);

            // Runs after both handlers exist.
            RefreshName();
        }


        /// <summary>
        /// Builds an array of input channels to represent all Compensated Analogue Input channels.
        /// </summary>
        /// <param name="slot">The slot in which the device is registered.</param>
        /// <param name="count">The number of inputs.</param>
        /// <returns>The analogue input channels.</returns>
        public static CompensatedInputChannelDriver[] Build(Slot slot, ushort count)
        {
            PriroraAssert.Assert(slot != null, "slot != null");
            // Builds one channel per number from 1 to count, so count 4 builds channels 1 to 4,
            // and count 0 returns an empty array.
            var returnValue = Enumerable.Range(1, count).Select(channel => new CompensatedInputChannelDriver(slot, channel)).ToArray();
            PriroraAssert.Assert(returnValue.Length == count, "returnValue.Length == count");
            PriroraAssert.Assert(returnValue.All(channel => channel != null), "One or more result entries are null.");
            return returnValue;
        }

        /// <summary>
        /// Plain stored value with no range check; the number override below reads it on every
        /// call.
        /// </summary>
        public uint CompensatedChannelsOffset
        {
            get
            {
                return _compensatedChannelsOffset;
            }
            set
            {
                _compensatedChannelsOffset = value;
            }
        }

        public override ushort PriroraConMonComponentsChannelNumber
        {
            get
            {
                // The ushort base number and the uint offset add as a uint and are cast back to
                // ushort. For example, base 5 with offset 16 reports 21, and in an unchecked
                // context a sum above 65535 wraps around.
                return (ushort)(base.PriroraConMonComponentsChannelNumber + CompensatedChannelsOffset);
            }
        }

        /// <summary>
        /// Gets the name parameter.
        /// </summary>
        public override StringDeviceParameter NameParameter
        {
            get
            {
                // Every parameter accessor looks up its id and asserts that the lookup succeeded.
                var returnValue = GetDeviceParameter<StringDeviceParameter>(CompensatedAnalogueInputParameterId.Name);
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
                var returnValue = GetDeviceParameter<StringDeviceParameter>(CompensatedAnalogueInputParameterId.Label);
                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            }
        }

        /// <summary>
        /// Gets the <see cref="CompensatedAnalogueInputParameterId.Gain"/>
        /// <see cref="DecibelValueDeviceParameter"/>.
        /// </summary>
        internal GainDeviceParameter GainParameter
        {
            get
            {
                var returnValue = GetDeviceParameter<GainDeviceParameter>(CompensatedAnalogueInputParameterId.Gain);
                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            }
        }

        /// <summary>
        /// Gets the <see cref="CompensatedAnalogueInputParameterId.CompensatedGain"/>
        /// <see cref="DecibelValueDeviceParameter"/>.
        /// </summary>
        private CompensatedGainDeviceParameter CompensatedGainParameter
        {
            get
            {
                var returnValue = GetDeviceParameter<CompensatedGainDeviceParameter>(CompensatedAnalogueInputParameterId.CompensatedGain);
                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            }
        }

        /// <summary>
        /// Gets the <see cref="CompensatedAnalogueInputParameterId.Phantom"/>
        /// <see cref="SwitchDeviceParameter"/>.
        /// </summary>
        private SwitchDeviceParameter PhantomParameter
        {
            get
            {
                var returnValue = GetDeviceParameter<SwitchDeviceParameter>(CompensatedAnalogueInputParameterId.Phantom);
                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            }
        }

        /// <summary>
        /// Gets the <see cref="CompensatedAnalogueInputParameterId.LineGain"/>
        /// <see cref="GainDeviceParameter"/>.
        /// </summary>
        internal GainDeviceParameter LineGainParameter
        {
            get
            {
                // Here the line gain has its own LineGain id.
                var returnValue = GetDeviceParameter<GainDeviceParameter>(CompensatedAnalogueInputParameterId.LineGain);
                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            }
        }

        /// <summary>
        /// Gets the <see cref="CompensatedAnalogueInputParameterId.CompensatedLineGain"/>
        /// <see cref="CompensatedGainDeviceParameter"/>.
        /// </summary>
        private CompensatedGainDeviceParameter CompensatedLineGainParameter
        {
            get
            {
                // Stored under the CompensatedLineGain id.
                var returnValue = GetDeviceParameter<CompensatedGainDeviceParameter>(CompensatedAnalogueInputParameterId.CompensatedLineGain);
                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            }
        }

        /// <summary>
        /// Binds the native range indicator to the specified device parameter.
        /// </summary>
        /// <param name="boundParameter">The parameter to bind the native range indicator to.</param>
        public void BindNativeRangeIndicator(IntDeviceParameter boundParameter)
        {
            PriroraAssert.Assert(boundParameter != null);
            // One indicator feeds both the mic and the line handler.
            _gainAdjustmentHandler.ConfigureDeviceGainRangeModifiers(null, boundParameter);
            _lineGainAdjustmentHandler.ConfigureDeviceGainRangeModifiers(null, boundParameter);
        }

        public override DomainId? OwnershipDomainId
        {
            get
            {
                // Ownership is reported in the general Audio domain, not in a channel-specific
                // domain.
                return DomainId.Audio;
            }
        }

        public override SeverityTraceSource Trace
        {
            get
            {
                return TraceSource;
            }
        }
    }
}
