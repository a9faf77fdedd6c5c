/*
 * Drives a compensated input channel built with IoStyle.Rx, using the same two-handler mic and
 * line gain wiring as the analogue input driver. Unlike that driver it has no mode read-only
 * handler, no ownership enforcer and no Dispose override. Its ConMon channel number is the base
 * number shifted by CompensatedChannelsOffset, which stays 0 until a caller sets it after
 * construction, so the offset has to be set before the number is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.Device;
using PRIRORA.IODevice;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.SB_16_12;
using PRIRORA.Severity;
using PRIRORA.TalbeVik.ConMon;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.UtilsLib;

namespace SB_16_12.Driver
{
    internal sealed class CompensatedInputChannelDriver : AudioInputChannel<CompensatedAnalogueInputParameterId>, ITransmittedChannel
    {
        private readonly GainAdjustmentHandler micGainHandler;
        private readonly GainAdjustmentHandler lineGainHandler;
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("SB_16_12.Driver.CompensatedInputChannelDriver");
        /// <summary>
        /// Defaults to 0, which leaves the ConMon channel number equal to the base value.
        /// </summary>
        private uint compensatedChannelsOffset;

        /// <summary>
        /// Uses CompensatedAudioChannelDomainsBuilder, not the plain builder, with the Rx IO style.
        /// </summary>
        private CompensatedInputChannelDriver(PRIRORA.SolraLor.Domains.Slot slot, int number) : base(new CompensatedAudioChannelDomainsBuilder(slot, number, 1, PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle.Rx))
        {
            // Same wiring as the analogue input driver: the device and channel mic gain parameters
            // share MicGain.ConfigureMicGainRange, and the switch is added with the value -30.
            micGainHandler = new GainAdjustmentHandler(new List<DecibelValueDeviceParameter>{MicGainDeviceParameter, MicGainChannelParameter}, MicGain.ConfigureMicGainRange);
            micGainHandler.ConfigureChannelGainRangeModifiers(PreAttenParameter, -30f, null);
            lineGainHandler = new GainAdjustmentHandler(new List<DecibelValueDeviceParameter>{LineGainDeviceParameter, LineGainChannelParameter}, LineGain.ConfigureLineGainRange);
            // The name is refreshed only after both handlers exist.
            RefreshName();
        }

        /// <summary>
        /// Creates channels numbered 1 to count on one slot, so a count of 0 gives an empty array;
        /// the asserts check the length and that no entry is null.
        /// </summary>
        public static CompensatedInputChannelDriver[] CreateChannels(PRIRORA.SolraLor.Domains.Slot slot, ushort count)
        {
            PriroraAssert.Assert(slot != null, "slot != null");
            CompensatedInputChannelDriver[] channels = Enumerable.Range(1, count).Select(number => new CompensatedInputChannelDriver(slot, number)).ToArray();
            PriroraAssert.Assert(channels.Length == count, "returnValue.Length == count");
            PriroraAssert.Assert(PriroraAssert.ForAll(channels, channel => channel != null), "One or more result entries are null.");
            return channels;
        }

        /// <summary>
        /// A plain read/write property with no validation; any uint is accepted.
        /// </summary>
        public uint CompensatedChannelsOffset
        {
            get
            {
                return this.compensatedChannelsOffset;
            }
            set
            {
                this.compensatedChannelsOffset = value;
            }
        }

        public override ushort PriroraConMonComponentsChannelNumber
        {
            get
            {
                // The sum is computed as uint and narrowed to ushort. For example, a base number
                // of 3 with an offset of 16 reports 19.
                return (ushort) (base.PriroraConMonComponentsChannelNumber + this.CompensatedChannelsOffset);
            }
        }

        public override StringDeviceParameter NameParameter
        {
            get
            {
                StringDeviceParameter parameter = this.GetDeviceParameter<StringDeviceParameter>(CompensatedAnalogueInputParameterId.Name);
                PriroraAssert.Assert(parameter != null);
                return parameter;
            }
        }

        public override StringDeviceParameter LabelParameter
        {
            get
            {
                StringDeviceParameter parameter = this.GetDeviceParameter<StringDeviceParameter>(CompensatedAnalogueInputParameterId.Label);
                PriroraAssert.Assert(parameter != null);
                return parameter;
            }
        }

        /// <summary>
        /// Each gain and switch accessor fetches by ID on every call and asserts that the parameter
        /// exists.
        /// </summary>
        internal GainDeviceParameter MicGainDeviceParameter
        {
            get
            {
                GainDeviceParameter parameter = this.GetDeviceParameter<GainDeviceParameter>(CompensatedAnalogueInputParameterId.GainMicDevice);
                PriroraAssert.Assert(parameter != null);
                return parameter;
            }
        }

        private CompensatedGainDeviceParameter MicGainChannelParameter
        {
            get
            {
                CompensatedGainDeviceParameter parameter = this.GetDeviceParameter<CompensatedGainDeviceParameter>(CompensatedAnalogueInputParameterId.GainMicChannel);
                PriroraAssert.Assert(parameter != null);
                return parameter;
            }
        }

        private SwitchDeviceParameter PreAttenParameter
        {
            get
            {
                SwitchDeviceParameter parameter = this.GetDeviceParameter<SwitchDeviceParameter>(CompensatedAnalogueInputParameterId.PreAtten);
                PriroraAssert.Assert(parameter != null);
                return parameter;
            }
        }

        internal GainDeviceParameter LineGainDeviceParameter
        {
            get
            {
                GainDeviceParameter parameter = this.GetDeviceParameter<GainDeviceParameter>(CompensatedAnalogueInputParameterId.GainDevice);
                PriroraAssert.Assert(parameter != null);
                return parameter;
            }
        }

        private CompensatedGainDeviceParameter LineGainChannelParameter
        {
            get
            {
                CompensatedGainDeviceParameter parameter = this.GetDeviceParameter<CompensatedGainDeviceParameter>(CompensatedAnalogueInputParameterId.GainChannel);
                PriroraAssert.Assert(parameter != null);
                return parameter;
            }
        }

        /// <summary>
        /// Gives both handlers the same offset parameter, with null as the first modifier, so mic
        /// and line device ranges move together.
        /// </summary>
        public void ConfigureDeviceGainRangeModifiers(IntDeviceParameter gainOffsetParameter)
        {
            PriroraAssert.Assert(gainOffsetParameter != null);
            this.micGainHandler.ConfigureDeviceGainRangeModifiers(null, gainOffsetParameter);
            this.lineGainHandler.ConfigureDeviceGainRangeModifiers(null, gainOffsetParameter);
        }

        public override DomainId? OwnershipDomainId
        {
            get
            {
                // Reports DomainId.AudioInput, which differs from the analogue input driver's
                // AnalogueInputChannel domain.
                return new DomainId?(DomainId.AudioInput);
            }
        }

        public override SeverityTraceSource Trace
        {
            get
            {
                return CompensatedInputChannelDriver.trace;
            }
        }
    }
}
