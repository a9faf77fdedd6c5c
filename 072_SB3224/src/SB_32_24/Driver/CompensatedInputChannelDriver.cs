using System;
using System.Collections.Generic;
using System.Linq;

using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.Severity;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.UtilsLib;
using PRIRORA.SB_32_24;
using PRIRORA.WelveZo.Ownership;

namespace SB_32_24.Driver
{
    /// <summary>
    /// Implements a <see cref="ISidecarDanteChannelIO"/> compensated analogue input channel.
    /// </summary>
    /// <seealso cref="ISidecarDanteChannelIO" />
    sealed class CompensatedInputChannelDriver : AudioInputChannel<CompensatedAnalogueInputParameterId>, ITransmittedChannel
    {
        /// <summary>
        /// Handles the mic-level gain ranges.
        /// </summary>
        private readonly GainAdjustmentHandler micGainHandler;

        /// <summary>
        /// Handles the line-level gain ranges.
        /// </summary>
        private readonly GainAdjustmentHandler lineGainHandler;

        /// <summary>
        /// Dante subscription offset for this compensated channel.
        /// </summary>
        private uint compensatedChannelsOffset;

        #region Constructor

        /// <summary>
        /// Initialises a new instance of the <see cref="CompensatedInputChannelDriver"/> class.
        /// </summary>
        /// <param name="slot">Slot through which the <see cref="CompensatedInputChannelDriver"/> will access the <see cref="SB_32_24"/>.</param>
        /// <param name="number">Number of the compensated input channel implemented by this instance.</param>
        CompensatedInputChannelDriver(Slot slot, int number)
            : base(new CompensatedAudioChannelDomainsBuilder(slot, number, 1,
                                                                                                                   IoStyle.ReceiveOnly))
        {
            // This mirrors the analogue input setup, but no local ownership enforcer or mic mode
            // read-only handler is created here.
            micGainHandler = new GainAdjustmentHandler(new List<DecibelValueDeviceParameter> { this.MicGainOffsetParameter, this.CompensatedMicGainParameter },
                                                   MicGain.ConfigureMicGainRange);
            // The mode switch getter asserts, so the switch parameter must exist on this channel
            // when the constructor runs.
            micGainHandler.ConfigureChannelGainRangeModifiers(AnalogueInputModeSwitch, -30.0F);
            lineGainHandler = new GainAdjustmentHandler(new List<DecibelValueDeviceParameter> { this.LineGainOffsetParameter, this.CompensatedLineGainParameter },
                                                   LineGain.ConfigureLineGainRange);
            // The name is refreshed only after both gain handlers are in place.
            this.RefreshName();
        }

        #endregion

        /// <summary>
        /// Trace for Dante analogue input channel number.
        /// </summary>
        static readonly SeverityTraceSource trace =
                                    new SeverityTraceSource("SB_32_24.Driver.CompensatedInputChannelDriver");

        /// <summary>
        /// Using the <see cref="Slot"/> specified by <c>slot</c>, create an array of analogue input channel instances.
        /// </summary>
        /// <param name="slot">Slot through which these <see cref="CompensatedInputChannelDriver"/>s will access the hardware device.</param>
        /// <param name="count">Number of analogue input channel instances to be created.</param>
        public static CompensatedInputChannelDriver[] Allocate(Slot slot, ushort count)
        {
            PriroraAssert.Assert(slot != null, "slot != null");

            // Numbers start at 1, and a count of 0 yields an empty array. The subscription offset
            // is still 0 at this point and has to be set afterwards.
            var returnValue = Enumerable.Range(1, (int)count).Select(number => new CompensatedInputChannelDriver(slot, number)).ToArray();

            PriroraAssert.Assert(returnValue.Length == count, "returnValue.Length == count");
            PriroraAssert.Assert(PriroraAssert.ForAll(returnValue, aspect => aspect != null), "One or more result entries are null.");

            return returnValue;
        }

        /// <summary>
        /// Gets or sets the Dante subscription offset for this compensated channel.
        /// </summary>
        /// <value>The subscription channel offset.</value>
        public uint CompensatedChannelsOffset { get { return compensatedChannelsOffset; } set { compensatedChannelsOffset = value; } }

        /// <inheritdoc/>
        public sealed override ushort PriroraConMonComponentsChannelNumber =>
            (ushort)(base.PriroraConMonComponentsChannelNumber + CompensatedChannelsOffset);
        
        /// <summary>
        /// Gets the channel name in the Dante network.
        /// </summary>
        /// <value>The name of the stream.</value>
        public sealed override StringDeviceParameter NameParameter
        {
            get
            {
                StringDeviceParameter returnValue = GetDeviceParameter<StringDeviceParameter>(CompensatedAnalogueInputParameterId.Name);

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
                StringDeviceParameter returnValue = GetDeviceParameter<StringDeviceParameter>(CompensatedAnalogueInputParameterId.Label);

                PriroraAssert.Assert(returnValue != null);

                return returnValue;
            }
        }

        /// <inheritdoc/>
        public override DomainId? OwnershipDomainId
        {
            // Ownership of this channel is always in the first domain.
            get { return DomainId.DomainId1; }
        }

        #region Control Device Parameters

        /// <summary>
        /// Gets a <see cref="DecibelValueDeviceParameter"/> which controls the <see cref="MicGain"/> offset of this <see cref="CompensatedInputChannelDriver"/>.
        /// </summary>
        /// <remarks>
        /// <para>The <see cref="MicGainOffsetParameter"/> should never be <c>null</c>.</para>
        /// </remarks>
        /// <value>The mic-level gain offset parameter.</value>
        internal GainDeviceParameter MicGainOffsetParameter
        {
            get
            {
                // The mic offset is stored under the gain compensation id.
                GainDeviceParameter returnValue = GetDeviceParameter<GainDeviceParameter>(CompensatedAnalogueInputParameterId.GainCompensation);

                PriroraAssert.Assert(returnValue != null);

                return returnValue;
            }
        }

        /// <summary>
        /// Gets the gain compensation device parameter to show to software.
        /// </summary>
        /// <value>The gain compensation device parameter.</value>
        CompensatedGainDeviceParameter CompensatedMicGainParameter
        {
            get
            {
                CompensatedGainDeviceParameter returnValue = GetDeviceParameter<CompensatedGainDeviceParameter>(CompensatedAnalogueInputParameterId.CompensatedGain);

                PriroraAssert.Assert(returnValue != null);

                return returnValue;
            }
        }

        /// <summary>
        /// Gets the analogue input mode, which is stored on the device.
        /// </summary>
        /// <value>The mic/line mode switch.</value>
        SwitchDeviceParameter AnalogueInputModeSwitch
        {
            get
            {
                SwitchDeviceParameter returnValue = GetDeviceParameter<SwitchDeviceParameter>(CompensatedAnalogueInputParameterId.AnalogueInputMode);

                PriroraAssert.Assert(returnValue != null);

                return returnValue;
            }
        }

        /// <summary>
        /// Gets a <see cref="DecibelValueDeviceParameter"/> which controls the <see cref="LineGain"/> offset of this <see cref="CompensatedInputChannelDriver"/>.
        /// </summary>
        /// <remarks>
        /// <para>The <see cref="LineGainOffsetParameter"/> should never be <c>null</c>.</para>
        /// </remarks>
        /// <value>The line-level gain offset parameter.</value>
        internal GainDeviceParameter LineGainOffsetParameter
        {
            get
            {
                // The line offset is stored under the compensated pad id.
                GainDeviceParameter returnValue = GetDeviceParameter<GainDeviceParameter>(CompensatedAnalogueInputParameterId.CompensatedPad);

                PriroraAssert.Assert(returnValue != null);

                return returnValue;
            }
        }

        /// <summary>
        /// Gets the gain compensation device parameter to show to software.
        /// </summary>
        /// <value>The gain compensation device parameter.</value>
        CompensatedGainDeviceParameter CompensatedLineGainParameter
        {
            get
            {
                // The compensated line gain is stored under the compensated ground id.
                CompensatedGainDeviceParameter returnValue = GetDeviceParameter<CompensatedGainDeviceParameter>(CompensatedAnalogueInputParameterId.CompensatedGround);

                PriroraAssert.Assert(returnValue != null);

                return returnValue;
            }
        }

        /// <summary>
        /// Assigns the gain compensation range modifier scheme.
        /// </summary>
        public void AssignGainCompensationRanges(IntDeviceParameter gainCompensationRanges)
        {
            PriroraAssert.Assert(gainCompensationRanges != null);

            // The same range parameter feeds both handlers, with null as the first argument.
            micGainHandler.ConfigureDeviceGainRangeModifiers(null, gainCompensationRanges);
            lineGainHandler.ConfigureDeviceGainRangeModifiers(null, gainCompensationRanges);
        }

        #endregion Control Device Parameters

        /// <summary>
        /// Gets  the trace used by this class.
        /// </summary>
        /// <value>The <see cref="SeverityTraceSource"/> instance used by this class.</value>
        public sealed override SeverityTraceSource Trace
        {
            get { return (trace); }
        }
    }
} // namespace SB_32_24.Driver
