/*
 * Describes compensated microphone input channels. The constructor ties the mic gain and its
 * compensation gain to one GainAdjustmentHandler, and uses the phantom-power switch and its
 * compensation switch as range modifiers. CreateChannels gives each channel the device's transmit
 * starting offset, and the reported channel number adds that offset to the base number. Through
 * ActionStack, GainConditioningExtensions reaches the handler via PrintImage and applies
 * device-wide conditioning to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.DanteStageBox;
using PRIRORA.Severity;
using PRIRORA.TempestDante;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.UtilsLib;

namespace DanteStageBox.Driver 
{
	internal sealed class CompensatedAudioInputChannel : ComponentOptions<CompensatedAudioInputChannelParameterId>, ActionStack
	{
		/// <summary>
		/// This is the single handler that PrintImage yields. It holds the mic gain and
		/// compensation parameters passed in the constructor.
		/// </summary>
		private readonly GainAdjustmentHandler gainAdjustmentHandler;
        /// <summary>
        /// This offset is added to the base channel number. It stays 0 unless it is set, which
        /// CreateChannels does with an object initializer.
        /// </summary>
        private uint compensatedChannelsOffset;
        
		private CompensatedAudioInputChannel(Slot slot, int index)
			: base(slot, index, true)
		{
            // The getters in this list assert that their parameters exist, so the base constructor
            // must already have created MicGain and MicGainCompensation by the time this runs.
            gainAdjustmentHandler = new GainAdjustmentHandler(
				new List<DecibelValueDeviceParameter>
                {
                    this.MicGainParameter,
                    this.MicGainCompensationParameter
                },
                MicGain.ConfigureMicGainRange);

            // The phantom switch and its compensation switch are handed to the handler along with
            // -20.0f as the modifier amount that goes with them.
            gainAdjustmentHandler.ConfigureChannelGainRangeModifiers(this.PhantomPowerParameter, -20.0f,
                                                        this.PhantomPowerCompensationParameter);

			base.RefreshName();
		}
        
		private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("DanteStageBox.Driver.CompensatedInputChannelDriver");
        
		public static CompensatedAudioInputChannel[] CreateChannels(Slot slot, ushort count, DanteChannelRanges danteChannelRanges)
		{
			PriroraAssert.Assert(slot != null, "slot != null");
			PriroraAssert.Assert(danteChannelRanges != null, "danteChannelRange != null");
            // The offset is read once and shared by every channel in the batch. With a
            // StartingOffset of 16, channel 3 reports 19.
            uint channelsOffset = danteChannelRanges.TxChannels.StartingOffset;

			// The indexes run from 1 to count, and the offset is set right after each channel is
			// constructed.
			var returnValue = Enumerable.Range(1, count)
                .Select(index => new CompensatedAudioInputChannel(slot, index) {CompensatedChannelsOffset = channelsOffset})
                .ToArray();

			PriroraAssert.Assert(returnValue.Length == count, "returnValue.Length == count");
			PriroraAssert.Assert(PriroraAssert.ForAll(returnValue, c => c != null), "One or more result entries are null.");
			return returnValue;
		}
        
		public GainDeviceParameter MicGainParameter
        {
            get
            {
                var returnValue 
                    = this.GetDeviceParameter<GainDeviceParameter>(CompensatedAudioInputChannelParameterId.MicGain);
                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            }
        }
        
        /// <summary>
        /// This property is private and is used only to feed the gain handler in the constructor.
        /// </summary>
        private CompensatedGainDeviceParameter MicGainCompensationParameter
        {
            get
            {
                var returnValue 
                    = this.GetDeviceParameter<CompensatedGainDeviceParameter>(CompensatedAudioInputChannelParameterId.MicGainCompensation);
                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            }
        }

		/// <summary>
		/// This yields exactly one handler, so ApplyGainConditioning configures each channel's
		/// handler once.
		/// </summary>
		IEnumerable<GainAdjustmentHandler> ActionStack.PrintImage
		{
			get
			{
                yield return this.gainAdjustmentHandler;
			}
		}

        /// <summary>
        /// This is empty, so the auto-pad switch passed here has no effect beyond what the handler
        /// receives.
        /// </summary>
        void ActionStack.ExtractRegistry(SwitchDeviceParameter autoPadEnable)
        {
        }
        
        private SwitchDeviceParameter PhantomPowerParameter
        {
            get
            {
                var returnValue 
                    = this.GetDeviceParameter<SwitchDeviceParameter>(CompensatedAudioInputChannelParameterId.Phantom48);
                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            }
        }
        
        private SwitchDeviceParameter PhantomPowerCompensationParameter
        {
            get
            {
                var returnValue 
                    = this.GetDeviceParameter<SwitchDeviceParameter>(CompensatedAudioInputChannelParameterId.PhantomCompensation48);
                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            }
        }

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
                // The sum is computed as a uint and then cast to ushort. For example, a base of 2
                // plus an offset of 8 gives 10, while a total above 65535 wraps.
                return (ushort)(base.PriroraConMonComponentsChannelNumber + this.CompensatedChannelsOffset);
            }
        }

        public override StringDeviceParameter NameParameter
        {
            get 
            { 
                var returnValue 
                    = this.GetDeviceParameter<StringDeviceParameter>(CompensatedAudioInputChannelParameterId.Name);
                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            }
        }

        public override StringDeviceParameter LabelParameter
        {
            get 
            { 
                var returnValue 
                    = this.GetDeviceParameter<StringDeviceParameter>(CompensatedAudioInputChannelParameterId.Label);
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
