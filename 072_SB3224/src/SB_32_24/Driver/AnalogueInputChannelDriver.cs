using System;
using System.Collections.Generic;
using System.Linq;

using PRIRORA.WelveZo;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.Severity;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.UtilsLib;
using PRIRORA.SB_32_24;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.TempestDante.IODevice.Ownership;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Ownership.Control;

namespace SB_32_24.Driver
{
    /// <summary>
    /// Implements a <see cref="ISidecarDanteChannelIO"/> analogue input channel.
    /// </summary>
    /// <seealso cref="ISidecarDanteChannelIO" />
    sealed class AnalogueInputChannelDriver : AudioInputChannel<AnalogueInputParameterId>, ITransmittedChannel, IOwnable
    {
        /// <summary>
        /// Handles the mic-level gain ranges.
        /// </summary>
        private readonly GainAdjustmentHandler micGainHandler;

        /// <summary>
        /// Keeps the mic mode read-only while it is set automatically.
        /// </summary>
        private readonly IDisposable micModeAutoReadOnlyHandler;

        /// <summary>
        /// Handles the line-level gain ranges.
        /// </summary>
        private readonly GainAdjustmentHandler lineGainHandler;

        /// <summary>
        /// Enforces local ownership of this channel.
        /// </summary>
        private readonly LocalOwnershipEnforcer<AnalogueInputParameterId> ownershipEnforcer;

        /// <summary>
        /// Initialises a new instance of the <see cref="AnalogueInputChannelDriver"/> class.
        /// </summary>
        /// <param name="slot">Slot through which the <see cref="AnalogueInputChannelDriver"/> will access the <see cref="SB_32_24"/>.</param>
        /// <param name="number">Number of the analogue input channel implemented by this instance.</param>
        AnalogueInputChannelDriver(Slot slot, int number)
            : base(new AudioChannelDomainsBuilder(slot, number, 1,
                                                                                                         IoStyle.ReceiveOnly))
        {
            // Both the offset parameter and the compensated parameter go to one handler, so a mic
            // gain range change reaches the two of them together.
            micGainHandler = new GainAdjustmentHandler(new List<DecibelValueDeviceParameter> { this.MicGainOffsetParameter, this.CompensatedMicGainParameter },
                                                   MicGain.ConfigureMicGainRange);
            // The mode switch is read through its getter here, so the switch parameter must
            // already exist on this channel when the constructor runs, or the assert in the getter
            // fails.
            micGainHandler.ConfigureChannelGainRangeModifiers(AnalogueInputModeSwitch, -30.0F);
            // This handler holds resources until Dispose, which is why it is kept in a field and
            // released there.
            micModeAutoReadOnlyHandler = new MicModeAutoReadOnlyHandler<AnalogueInputParameterId>(this);
            // The line handler gets no channel range modifier from the mode switch, unlike the mic
            // handler above.
            lineGainHandler = new GainAdjustmentHandler(new List<DecibelValueDeviceParameter> { this.LineGainOffsetParameter, this.CompensatedLineGainParameter },
                                                   LineGain.ConfigureLineGainRange);
            // The enforcer is built from this instance, so every parameter it reads must already
            // be available at this point.
            ownershipEnforcer = OwnershipExtensions.BuildLocalOwnershipEnforcer(this);
            // The name is refreshed last, after all handlers are in place, so that it reflects the
            // fully built channel.
            this.RefreshName();
        }
        /// <summary>
        /// Trace for Dante analogue input channel number.
        /// </summary>
        private static readonly SeverityTraceSource trace =
                                    new SeverityTraceSource("SB_32_24.Driver.AnalogueInputChannelDriver");

        /// <summary>
        /// Using the <see cref="Slot"/> specified by <c>slot</c>, create an array of analogue input channel instances.
        /// </summary>
        /// <param name="slot">Slot through which the <see cref="AnalogueInputChannelDriver"/> will access the hardware device.</param>
        /// <param name="count">Number of analogue input channel instances to be created.</param>
        public static AnalogueInputChannelDriver[] Allocate(Slot slot, ushort count)
        {
            PriroraAssert.Assert(slot != null, "slot != null");

            // Channel numbers start at 1, so a count of 4 gives channels 1, 2, 3 and 4, and a
            // count of 0 gives an empty array.
            var returnValue = Enumerable.Range(1, (int)count).Select(number => new AnalogueInputChannelDriver(slot, number)).ToArray();

            // The length check documents that each number in the range yields exactly one driver.
            PriroraAssert.Assert(returnValue.Length == count, "returnValue.Length == count");
            PriroraAssert.Assert(PriroraAssert.ForAll(returnValue, aspect => aspect != null), "One or more result entries are null.");

            return returnValue;
        }

        #region IOwnable Interface

        /// <summary>
        /// Gets the ownership context managing access to the <see cref="IOwnable"/> class.
        /// </summary>
        /// <value>The <see cref="IOwnershipContext"/> associated with this class.</value>
        IOwnershipContext IOwnable.OwnershipContext { get { return (ownershipEnforcer.OwnershipContext); } }

        #endregion IOwnable Interface

        /// <summary>
        /// Gets the channel name in the Dante network.
        /// </summary>
        /// <value>The name of the stream.</value>
        public sealed override StringDeviceParameter NameParameter
        {
            get
            {
                // The getter asserts rather than returning null, so callers may use the result
                // without a null check.
                StringDeviceParameter returnValue = GetDeviceParameter<StringDeviceParameter>(AnalogueInputParameterId.Name);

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
                StringDeviceParameter returnValue = GetDeviceParameter<StringDeviceParameter>(AnalogueInputParameterId.Label);

                PriroraAssert.Assert(returnValue != null);

                return returnValue;
            }
        }

        #region Control Device Parameters

        /// <summary>
        /// Gets a <see cref="DecibelValueDeviceParameter"/> which controls the <see cref="MicGain"/> offset of this <see cref="AnalogueInputChannelDriver"/>.
        /// </summary>
        /// <remarks>
        /// <para>The <see cref="MicGainOffsetParameter"/> should never be <c>null</c>.</para>
        /// </remarks>
        /// <value>The mic-level gain offset parameter.</value>
        internal GainDeviceParameter MicGainOffsetParameter
        {
            get
            {
                // The mic offset is stored under the gain compensation id, not under a separate
                // mic id.
                GainDeviceParameter returnValue = GetDeviceParameter<GainDeviceParameter>(AnalogueInputParameterId.GainCompensation);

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
                CompensatedGainDeviceParameter returnValue = GetDeviceParameter<CompensatedGainDeviceParameter>(AnalogueInputParameterId.CompensatedGain);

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
                SwitchDeviceParameter returnValue = GetDeviceParameter<SwitchDeviceParameter>(AnalogueInputParameterId.AnalogueInputMode);

                PriroraAssert.Assert(returnValue != null);

                return returnValue;
            }
        }

        /// <summary>
        /// Gets a <see cref="DecibelValueDeviceParameter"/> which controls the <see cref="LineGain"/> offset of this <see cref="AnalogueInputChannelDriver"/>.
        /// </summary>
        /// <remarks>
        /// <para>The <see cref="LineGainOffsetParameter"/> should never be <c>null</c>.</para>
        /// </remarks>
        /// <value>The line-level gain offset parameter.</value>
        internal GainDeviceParameter LineGainOffsetParameter
        {
            get
            {
                // The line offset is stored under the compensated pad id, which differs from the
                // mic offset id above.
                GainDeviceParameter returnValue = GetDeviceParameter<GainDeviceParameter>(AnalogueInputParameterId.CompensatedPad);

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
                // The compensated line gain is stored under the compensated ground id, which
                // differs from the mic compensated gain id.
                CompensatedGainDeviceParameter returnValue = GetDeviceParameter<CompensatedGainDeviceParameter>(AnalogueInputParameterId.CompensatedGround);

                PriroraAssert.Assert(returnValue != null);

                return returnValue;
            }
        }

        /// <summary>
        /// Gets the reset gain compensation parameter, exposing either the line or mic gain compensation parameter to software via a
        /// persistent instance based on the current <see cref="AnalogueInputMode"/>.
        /// </summary>
        public ResetGainCompensationDeviceParameter ResetGainCompensationParameter
        {
            get
            {
                // The mode is read again on each access, so the returned parameter follows the
                // current mic or line mode. Any mode other than Mic yields the line reset
                // parameter.
                ResetGainCompensationDeviceParameter returnValue = (AnalogueInputMode)GetDeviceParameter<AnalogueInputModeDeviceParameter>(AnalogueInputParameterId.MicLineMode).Value
                                                                 == AnalogueInputMode.Mic
                                                                 ? GetDeviceParameter<ResetGainCompensationDeviceParameter>(AnalogueInputParameterId.ResetMicGainCompensation)
                                                                 : GetDeviceParameter<ResetGainCompensationDeviceParameter>(AnalogueInputParameterId.ResetLineGainCompensation);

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

            // The same range parameter drives both handlers, so mic and line ranges stay in step.
            // The first argument is passed as null.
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

        /// <inheritdoc/>
        public sealed override DomainId? OwnershipDomainId
        {
            // Ownership of this channel is always in the first domain.
            get { return DomainId.DomainId1; }
        }

        /// <summary>
        /// Frees, releases, or resets all unmanaged resources used by this instance.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected sealed override void Dispose(bool disposing)
        {
            try
            {
                // Managed members are released only on an explicit dispose, never from a finalizer
                // path.
                if (disposing)
                {
                    // The mic mode handler is released before the enforcer, and the finally block
                    // still runs the base dispose if either call throws.
                    micModeAutoReadOnlyHandler.Dispose();
                    ownershipEnforcer.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
