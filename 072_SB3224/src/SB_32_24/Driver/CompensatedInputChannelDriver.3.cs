/*
 * Drives analogue input channels that carry gain compensation. Create builds one driver per
 * channel number from 1, each based on a CompensatedAudioChannelDomainsBuilder in Source style.
 * Like the plain input driver, it pairs gains in two GainAdjustmentHandler instances: Gain with
 * CompensatedGain for mic, and FixedGain with CompensatedPreamp for line. It forwards device-level
 * modifiers to both handlers. CompensatedChannelsOffset shifts the channel number that is
 * reported, so it must be set before that number is read. This class has no ownership enforcer and
 * no Dispose override.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.SB_32_24;
using PRIRORA.Severity;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.UtilsLib;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Control;

namespace SB_32_24.Driver
{
	/// <summary>
	/// Driver for SB_32_24 Analogue Input channels which have been gain-compensated through the Mic/Line Compensation facility.
	/// </summary>
	internal sealed class CompensatedInputChannelDriver : AudioInputChannel<PRIRORA.SB_32_24.CompensatedAnalogueInputParameterId>, ITransmittedChannel
    {
        /// <summary>
        /// Links the Gain and CompensatedGain parameters under the mic gain range rules.
        /// </summary>
        private readonly GainAdjustmentHandler micGainHandler;
        /// <summary>
        /// Links the FixedGain and CompensatedPreamp parameters under the line gain range rules.
        /// </summary>
        private readonly GainAdjustmentHandler lineGainHandler;
        /// <summary>
        /// Stays 0 until it is set, so by default the reported channel number is the base number.
        /// </summary>
        private uint compensatedChannelsOffset;

        public uint CompensatedChannelsOffset
        {
            get { return this.compensatedChannelsOffset; }
            set { this.compensatedChannelsOffset = value; }
        }

        public override ushort PriroraConMonComponentsChannelNumber
        {
            get
            {
                // The offset is added to the base number, so base 5 with offset 32 reports 37. The
                // sum is a uint, and the ushort cast keeps only its low 16 bits when the context
                // is unchecked.
                return (ushort)(base.PriroraConMonComponentsChannelNumber + this.CompensatedChannelsOffset);
            }
        }
        /// <summary>
        /// Gets the channel's Name parameter.
        /// </summary>
        /// <value>The Name parameter.</value>
        public override StringDeviceParameter NameParameter
        {
            get
            {
                // The lookup is repeated on every access, and the assertion catches a missing Name
                // entry.
                var returnValue = base.GetDeviceParameter<StringDeviceParameter>((PRIRORA.SB_32_24.CompensatedAnalogueInputParameterId)CompensatedAnalogueInputParameterId.Name);
                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            }
        } // NameParameter
        /// <summary>
        /// Gets the channel's Label parameter.
        /// </summary>
        /// <value>The Label parameter.</value>
        public override StringDeviceParameter LabelParameter
        {
            get
            {
                // The label comes from the LocalLabel ID, not an ID named Label.
                var returnValue = base.GetDeviceParameter<StringDeviceParameter>((PRIRORA.SB_32_24.CompensatedAnalogueInputParameterId)CompensatedAnalogueInputParameterId.LocalLabel);
                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            }
        } // LabelParameter

        /// <summary>
        /// Gets the input gain parameter.
        /// </summary>
        internal GainDeviceParameter InputGainParameter
        {
            get
            {
                var returnValue = base.GetDeviceParameter<GainDeviceParameter>(CompensatedAnalogueInputParameterId.Gain);
                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            }
        }

        /// <summary>
        /// Gets the trim gain parameter.
        /// </summary>
        private CompensatedGainDeviceParameter TrimGainParameter
        {
            get
            {
                var returnValue = base.GetDeviceParameter<CompensatedGainDeviceParameter>(CompensatedAnalogueInputParameterId.CompensatedGain);
                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            }
        }

        /// <summary>
        /// Gets the ADAT parameter.
        /// </summary>
        private SwitchDeviceParameter PhantomParameter
        {
            get
            {
                // This getter reads the PhantomPower switch, which the constructor gives the mic
                // handler as its channel-level modifier.
                var returnValue = base.GetDeviceParameter<SwitchDeviceParameter>(CompensatedAnalogueInputParameterId.PhantomPower);
                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            }
        }

        /// <summary>
        /// Gets the line gain parameter.
        /// </summary>
        internal GainDeviceParameter LineGainParameter
        {
            get
            {
                var returnValue = base.GetDeviceParameter<GainDeviceParameter>(CompensatedAnalogueInputParameterId.FixedGain);
                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            }
        }

        /// <summary>
        /// Gets the Compensated Loop Gain parameter.
        /// </summary>
        private CompensatedGainDeviceParameter CompensatedLineGainParameter
        {
            get
            {
                var returnValue = base.GetDeviceParameter<CompensatedGainDeviceParameter>(CompensatedAnalogueInputParameterId.CompensatedPreamp);
                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            }
        }

        /// <summary>
        /// Both handlers receive the same device parameter, with null as the first argument, so the
        /// mic and line ranges follow one setting.
        /// </summary>
        public void ConfigureDeviceGainRangeModifiers(IntDeviceParameter parameter)
        {
            PriroraAssert.Assert(parameter != null);
            this.micGainHandler.ConfigureDeviceGainRangeModifiers(null, parameter);
            this.lineGainHandler.ConfigureDeviceGainRangeModifiers(null, parameter);
        }

        /// <summary>
        /// Channel numbers run from 1 to count. A count of 0 yields an empty array.
        /// </summary>
        public static CompensatedInputChannelDriver[] Create(Slot slot, ushort count)
        {
            PriroraAssert.Assert(slot != null, "slot != null");
            var returnValue = Enumerable.Range(1, count).Select(channelNumber => new CompensatedInputChannelDriver(slot, channelNumber)).ToArray();
            PriroraAssert.Assert(returnValue.Length == count, "returnValue.Length == count");
            PriroraAssert.Assert(PriroraAssert.ForAll(returnValue, channel => channel != null), "One or more result entries are null.");
            return returnValue;
        }

        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("SB_32_24.Driver.CompensatedInputChannelDriver");

        /// <summary>
        /// The base class is built with Source style, unlike the Rx style of the plain input
        /// driver.
        /// </summary>
        private CompensatedInputChannelDriver(Slot slot, int channelNumber)
            : base(
            new CompensatedAudioChannelDomainsBuilder(
            slot, channelNumber, 1, IoStyle.Source))
        {
            this.micGainHandler = new GainAdjustmentHandler(
                new List<DecibelValueDeviceParameter>(2)
                    {
                        this.InputGainParameter,
                        this.TrimGainParameter
                    },
                    MicGain.ConfigureMicGainRange);
            // The phantom power switch and the value -30 become the mic handler's channel
            // modifier, with null passed explicitly as the third argument.
            this.micGainHandler.ConfigureChannelGainRangeModifiers(this.PhantomParameter, -30f, null);
            // The line handler gets no channel-level modifier.
            this.lineGainHandler = new GainAdjustmentHandler(
                new List<DecibelValueDeviceParameter>(2)
                    {
                        this.LineGainParameter,
                        this.CompensatedLineGainParameter
                    },
                    LineGain.ConfigureLineGainRange);
            // RefreshName runs after both handlers are attached.
            this.RefreshName();
        }

        /// <summary>
        /// Ownership falls under the AnalogueInputChannel domain.
        /// </summary>
        public override DomainId? OwnershipDomainId => DomainId.AnalogueInputChannel;

        /// <summary>
        /// Exposes the channel's trace source.
        /// </summary>
        /// <value>The channel's trace source.</value>
        public override SeverityTraceSource Trace => traceSource;

        /// <summary>
        /// An iterator that yields a single flag parameter. The lookup runs again on each
        /// enumeration, and unlike the other getters it has no non-null assertion.
        /// </summary>
        public IEnumerable<LatchingFlagDeviceParameter> ResetGainCompensationParameters
        {
            get
            {
                yield return this.GetDeviceParameter<LatchingFlagDeviceParameter>(
                    CompensatedAnalogueInputParameterId.NoiseCompletedFlagState);
            }
        }
    }
}
