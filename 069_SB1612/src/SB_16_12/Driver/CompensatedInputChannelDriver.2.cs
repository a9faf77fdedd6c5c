/*
 * Models one gain-compensated analogue input channel of a slot. CreateChannels builds these
 * channels in batches, numbered from 1. Each channel looks up its device parameters by id through
 * GetDeviceParameter. The constructor wires two GainAdjustmentHandler instances: one joins the
 * gain and compensated mic gain parameters with MicGain.ConfigureMicGainRange and adds the
 * PadParameter switch as a modifier, and the other joins trim gain and compensated trim gain with
 * LineGain.ConfigureLineGainRange. ConfigureDeviceGainRangeModifiers attaches a device-wide
 * modifier to both handlers later. The reported channel number is shifted by
 * CompensatedChannelsOffset, which callers set after construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.WelveZo.Ownership;
using JetBrains.Annotations;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.SB_16_12;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Ownership;
using PRIRORA.UtilsLib;
using PRIRORA.TempestDante.IODevice.Construction;

namespace SB_16_12.Driver
{
    /// <summary>
    /// Driver for Sound Board Dante devices input audio channels that support gain compensation.
    /// </summary>
    internal sealed class CompensatedInputChannelDriver : AudioInputChannel<CompensatedAnalogueInputParameterId>, ITransmittedChannel
    {
        /// <summary>
        /// Assigned once in the constructor. It is the only handler that receives the PadParameter
        /// switch as a channel-level modifier.
        /// </summary>
        private readonly GainAdjustmentHandler micGainAdjustmentHandler;
        private readonly GainAdjustmentHandler lineGainAdjustmentHandler;
        /// <summary>
        /// Starts at zero, so a newly built channel reports the same channel number as its base.
        /// </summary>
        private uint compensatedChannelsOffset;
        
        /// <summary>
        /// Private, so instances come only from CreateChannels. The domains builder receives the
        /// slot, the channel number, 1 and IoStyle.Source.
        /// </summary>
        private CompensatedInputChannelDriver([NotNull] [ItemCanBeNull] Slot slot, int channelNumber)
            : base(new CompensatedAudioChannelDomainsBuilder(slot, channelNumber, 1, PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle.Source))
        {
            // The gain parameter getters assert non-null, so the base constructor must already
            // have created these parameters by this point.
            micGainAdjustmentHandler =
                new GainAdjustmentHandler(new List<DecibelValueDeviceParameter> { GainParameter, CompensatedMicGainParameter },
                    MicGain.ConfigureMicGainRange);
            // Registers the switch with the value -30 and a null third argument. This is done on
            // the mic handler only.
            micGainAdjustmentHandler.ConfigureChannelGainRangeModifiers(PadParameter, -30, null);

            lineGainAdjustmentHandler =
                new GainAdjustmentHandler(new List<DecibelValueDeviceParameter> { TrimGainParameter, CompensatedLineGainParameter },
                    LineGain.ConfigureLineGainRange);

            // Runs last, after both handlers are assigned.
            RefreshName();
        }


        private static readonly SeverityTraceSource traceSource =
            new SeverityTraceSource("SB_16_12.Driver.CompensatedInputChannelDriver");

        [NotNull]
        [ItemNotNull]
        public static CompensatedInputChannelDriver[] CreateChannels([NotNull] [ItemCanBeNull] Slot slot, ushort count)
        {
            PriroraAssert.Assert(slot != null, "slot != null");
            // Channel numbers run from 1 to count, and every channel shares the same slot. For
            // example, count 4 gives channels 1, 2, 3 and 4, and count 0 gives an empty array.
            var returnValue = Enumerable.Range(1, count).Select(channelNumber => new CompensatedInputChannelDriver(slot, channelNumber)).ToArray();
            PriroraAssert.Assert(returnValue.Length == count, "returnValue.Length == count");
            PriroraAssert.Assert(PriroraAssert.ForAll(returnValue, channel => channel != null), "One or more result entries are null.");
            return returnValue;
        }

        /// <summary>
        /// A plain stored value with no validation. Nothing in this class sets it.
        /// </summary>
        public uint CompensatedChannelsOffset
        {
            get { return compensatedChannelsOffset; }
            set
            {
                compensatedChannelsOffset = value;
            }
        }

        public override ushort PriroraConMonComponentsChannelNumber
        {
            // The ushort base number and the uint offset add as a uint, which is then truncated to
            // ushort. For example, base 3 with offset 16 gives 19. In an unchecked context, base 2
            // with offset 65535 gives 65537, which wraps to 1.
            get { return (ushort) (base.PriroraConMonComponentsChannelNumber + CompensatedChannelsOffset); }
        }

        public override StringDeviceParameter NameParameter
        {
            get
            {
                // The name comes from NameAttribute, while the label below comes from
                // LocalNameAttribute.
                var returnValue = GetDeviceParameter<StringDeviceParameter>(CompensatedAnalogueInputParameterId.NameAttribute);
                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            }
        }

        public override StringDeviceParameter LabelParameter
        {
            get
            {
                var returnValue = GetDeviceParameter<StringDeviceParameter>(CompensatedAnalogueInputParameterId.LocalNameAttribute);
                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            }
        }

        /// <summary>
        /// Internal, and used as the first parameter of the mic gain handler.
        /// </summary>
        internal GainDeviceParameter GainParameter
        {
            get
            {
                var returnValue =
                    GetDeviceParameter<GainDeviceParameter>(CompensatedAnalogueInputParameterId.Gain);
                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            }
        }

        private CompensatedGainDeviceParameter CompensatedMicGainParameter
        {
            get
            {
                var returnValue =
                    GetDeviceParameter<CompensatedGainDeviceParameter>(CompensatedAnalogueInputParameterId.CompensatedGain);
                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            }
        }

        private SwitchDeviceParameter PadParameter
        {
            get
            {
                var returnValue = GetDeviceParameter<SwitchDeviceParameter>(CompensatedAnalogueInputParameterId.InvertPhase);
                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            }
        }

        /// <summary>
        /// Internal, and used as the first parameter of the line gain handler.
        /// </summary>
        internal GainDeviceParameter TrimGainParameter
        {
            get
            {
                var returnValue =
                    GetDeviceParameter<GainDeviceParameter>(CompensatedAnalogueInputParameterId.TrimGain);
                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            }
        }

        private CompensatedGainDeviceParameter CompensatedLineGainParameter
        {
            get
            {
                var returnValue =
                    GetDeviceParameter<CompensatedGainDeviceParameter>(CompensatedAnalogueInputParameterId.
                        CompensatedTrimGain);
                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            }
        }

        /// <summary>
        /// The modifier is asserted non-null. Both handlers receive null as the first argument and
        /// the same modifier as the second, so one device-level setting affects both the mic and
        /// line ranges.
        /// </summary>
        public void ConfigureDeviceGainRangeModifiers([NotNull] IntDeviceParameter gainModifierParameter)
        {
            PriroraAssert.Assert(gainModifierParameter != null);
            micGainAdjustmentHandler.ConfigureDeviceGainRangeModifiers(null, gainModifierParameter);
            lineGainAdjustmentHandler.ConfigureDeviceGainRangeModifiers(null, gainModifierParameter);
        }

        public override DomainId? OwnershipDomainId
        {
            // A fixed domain that does not depend on channel state.
            get { return DomainId.AnalogueInputChannel; }
        }

        /// <summary>
        /// Unlike other audio input channels, compensated input channels have
        /// an extra channel parameter.
        /// </summary>
        public IEnumerable<LatchingFlagDeviceParameter> SignalClipFlags
        {
            // An iterator, so the lookup is deferred until the sequence is enumerated and repeats
            // on each enumeration. It yields exactly one element, and unlike the other getters, it
            // does not assert that element is non-null.
            get
            {
                yield return GetDeviceParameter<LatchingFlagDeviceParameter>(CompensatedAnalogueInputParameterId.
                    IsCompensatedMicOpen);
            }
        }

        public override SeverityTraceSource Trace
        {
            // One static trace source is shared by every instance.
            get { return traceSource; }
        }
    }
}
