/*
 * Drives compensated microphone input channels whose reported channel number is shifted by the
 * start of the device's Dante transmit range. Each constructor builds one GainAdjustmentHandler
 * over the mic gain and compensation-point parameters and registers the auto-pad and phantom-power
 * switches as channel-level range modifiers. Device-wide modifiers are added later:
 * ApplyGainConditioning reaches that handler through IGainAdjustmentOwner. All parameters are
 * fetched by id on each property read and asserted non-null, except the clip flag.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.DanteStageBox.Driver.Construction;
using PRIRORA.DanteStageBox;
using PRIRORA.SolraLor.Domains;
using PRIRORA.Severity;
using PRIRORA.TempestDante;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.UtilsLib;

namespace DanteStageBox.Driver
{
    /// <summary>
    /// Compensated microphone input channel; its gain handler feeds the device-wide gain
    /// conditioning through IGainAdjustmentOwner.
    /// </summary>
    internal sealed class CompensatedAudioInputChannel : FormSet<CompensatedAudioInputChannelParameterId>, IGainAdjustmentOwner
    {
        private readonly GainAdjustmentHandler gainAdjustmentHandler;
        private uint compensatedChannelsOffset;

        /// <summary>
        /// Passes true as the compensated flag to FormSet.
        /// </summary>
        private CompensatedAudioInputChannel(Slot slot, int channelIndex)
            : base(slot, channelIndex, true)
        {
            // Reading Gain and CompensatedGain here means the base constructor must already have
            // created both parameters, or the asserts in those getters fire during construction.
            gainAdjustmentHandler = new GainAdjustmentHandler(new List<DecibelValueDeviceParameter> { Gain, CompensatedGain }, MicGain.ConfigureMicGainRange);
            // AutoPad is registered with the value -20, together with PhantomPower, as
            // channel-level modifiers of the gain range. The auto-pad switch and operating level
            // arrive separately through ConfigureDeviceGainRangeModifiers.
            gainAdjustmentHandler.ConfigureChannelGainRangeModifiers(AutoPad, -20, PhantomPower);
            // Runs last, after the parameters and the handler are in place.
            RefreshName();
        }

        /// <summary>
        /// Static, so every compensated channel shares this one trace source.
        /// </summary>
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("DanteStageBox.Driver.CompensatedInputChannelDriver");

        public static CompensatedAudioInputChannel[] CreateChannels(Slot slot, ushort count, DanteChannelRanges danteChannelRange)
        {
            PriroraAssert.Assert(slot != null, "slot != null");
            PriroraAssert.Assert(danteChannelRange != null, "danteChannelRange != null");
            // Every channel made by one call gets the same offset, the starting offset of the
            // transmit channel range.
            uint offset = danteChannelRange.TxChannels.StartingOffset;
            // The object initializer runs after the constructor, so during construction, including
            // RefreshName, CompensatedChannelsOffset is still 0.
            CompensatedAudioInputChannel[] returnValue = Enumerable.Range(1, count).Select(index => new CompensatedAudioInputChannel(slot, index) { CompensatedChannelsOffset = offset }).ToArray();
            PriroraAssert.Assert(returnValue.Length == count, "returnValue.Length == count");
            PriroraAssert.Assert(PriroraAssert.ForAll(returnValue, c => c != null), "One or more result entries are null.");
            return returnValue;
        }

        public GainDeviceParameter Gain
        {
            get
            {
                GainDeviceParameter parameter = GetDeviceParameter<GainDeviceParameter>(CompensatedAudioInputChannelParameterId.MicGain);
                PriroraAssert.Assert(parameter != null);
                return parameter;
            }
        }

        private CompensatedGainDeviceParameter CompensatedGain
        {
            get
            {
                CompensatedGainDeviceParameter parameter = GetDeviceParameter<CompensatedGainDeviceParameter>(CompensatedAudioInputChannelParameterId.MicGainCompensationPoint);
                PriroraAssert.Assert(parameter != null);
                return parameter;
            }
        }

        /// <summary>
        /// Yields exactly one handler, the one built in the constructor.
        /// </summary>
        IEnumerable<GainAdjustmentHandler> IGainAdjustmentOwner.GainAdjustmentHandlers
        {
            get
            {
                yield return gainAdjustmentHandler;
            }
        }

        /// <summary>
        /// Has no effect for this channel, although ApplyGainConditioning still calls it before
        /// configuring the handlers.
        /// </summary>
        void IGainAdjustmentOwner.PopulateGainAdjustment(SwitchDeviceParameter autoPadEnable)
        {
        }

        private SwitchDeviceParameter AutoPad
        {
            get
            {
                SwitchDeviceParameter parameter = GetDeviceParameter<SwitchDeviceParameter>(CompensatedAudioInputChannelParameterId.AutoPadEnable);
                PriroraAssert.Assert(parameter != null);
                return parameter;
            }
        }

        private SwitchDeviceParameter PhantomPower
        {
            get
            {
                SwitchDeviceParameter parameter = GetDeviceParameter<SwitchDeviceParameter>(CompensatedAudioInputChannelParameterId.PhantomPower);
                PriroraAssert.Assert(parameter != null);
                return parameter;
            }
        }

        /// <summary>
        /// Set by CreateChannels and added to the base channel number in
        /// PriroraConMonComponentsChannelNumber.
        /// </summary>
        public uint CompensatedChannelsOffset
        {
            get
            {
                return compensatedChannelsOffset;
            }

            set
            {
                compensatedChannelsOffset = value;
            }
        }

        public override ushort PriroraConMonComponentsChannelNumber
        {
            get
            {
                // The sum is computed as uint and cast with unchecked, so it wraps modulo 65536.
                // For example, base 3 with offset 16 gives 19, while base 65535 with offset 2
                // gives 1.
                return unchecked((ushort)(base.PriroraConMonComponentsChannelNumber + CompensatedChannelsOffset));
            }
        }

        public override StringDeviceParameter NameParameter
        {
            get
            {
                StringDeviceParameter parameter = GetDeviceParameter<StringDeviceParameter>(CompensatedAudioInputChannelParameterId.Name);
                PriroraAssert.Assert(parameter != null);
                return parameter;
            }
        }

        public override StringDeviceParameter LabelParameter
        {
            get
            {
                StringDeviceParameter parameter = GetDeviceParameter<StringDeviceParameter>(CompensatedAudioInputChannelParameterId.Label);
                PriroraAssert.Assert(parameter != null);
                return parameter;
            }
        }

        /// <summary>
        /// Yields only the compensated-signal clip flag, and looks it up again on each enumeration.
        /// </summary>
        public IEnumerable<LatchingFlagDeviceParameter> SignalClipFlags
        {
            get
            {
                yield return GetDeviceParameter<LatchingFlagDeviceParameter>(CompensatedAudioInputChannelParameterId.CompensatedSignalClipFlag);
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
