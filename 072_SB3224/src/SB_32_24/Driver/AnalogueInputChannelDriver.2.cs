/*
 * Models each analogue input channel of a slot as a source-style audio channel whose parameters
 * are looked up by AnalogueInputParameterId. The private constructor pairs the mic gain with its
 * compensated gain in one gain adjustment handler and the line gain with its compensated
 * counterpart in another. It then adds phantom power as a range modifier on the mic handler,
 * attaches an Auto mic mode read-only handler and a local ownership enforcer, and refreshes the
 * name. Build creates one instance per channel number. BindNativeRangeIndicator later gives one
 * indicator parameter to both handlers, and Dispose releases the mode handler and the enforcer
 * before the base channel.
 */
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.IODevice.Parameter;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.SB_32_24;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Ownership;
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
    internal sealed class AnalogueInputChannelDriver : 
        AudioInputChannel<AnalogueInputParameterId>,
        ITransmittedChannel,
        IOwnable
    {
        /// <summary>
        /// Shared by every instance and handed out through the Trace override.
        /// </summary>
        private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("SB_32_24.Driver.AnalogueInputChannelDriver");
        /// <summary>
        /// Mic-side handler covering GainParameter and CompensatedGainParameter under the mic gain
        /// range; it also takes the phantom modifier and the native range indicator.
        /// </summary>
        private readonly GainAdjustmentHandler _gainAdjustmentHandler;
        /// <summary>
        /// Kept only as IDisposable because its sole later use is being disposed.
        /// </summary>
        private readonly IDisposable _micModeAutoReadOnlyHandler;
        /// <summary>
        /// Line-side handler covering the line and compensated line gains under the line gain
        /// range.
        /// </summary>
        private readonly GainAdjustmentHandler _lineGainAdjustmentHandler;
        /// <summary>
        /// Source of the IOwnable ownership context; disposed together with the channel.
        /// </summary>
        private readonly LocalOwnershipEnforcer<AnalogueInputParameterId> _ownershipHandler;

        /// <summary>
        /// count is the 1-based number of this channel as passed by Build, not a total, and is
        /// given to the domains builder with 1 and the Source style.
        /// </summary>
        private AnalogueInputChannelDriver(Slot slot, int count)
            : base(new AudioChannelDomainsBuilder(slot, count, 1, IoStyle.Source))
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
            // Adds the phantom power switch as a channel-level range modifier of the mic handler,
            // with -30 as the second argument and null as the third.
            _gainAdjustmentHandler.ConfigureChannelGainRangeModifiers(PhantomParameter, -30, null);

            // When "Auto" has been selected, the mix console needs read-only parameters.
            _micModeAutoReadOnlyHandler = new MicModeAutoReadOnlyHandler<AnalogueInputParameterId>(this);

            // Gain conversions for the Line ADC.
            _lineGainAdjustmentHandler =
                new GainAdjustmentHandler(
                    new List<DecibelValueDeviceParameter>
                    {
                        LineGainParameter,
                        CompensatedLineGainParameter,
                    },
                    LineGain.ConfigureLineGainRange);

            // Built after the base constructor has created the domains, so the enforcer can reach
            // this channel's parameters.
            _ownershipHandler = this.BuildLocalOwnershipEnforcer();


            // Runs last, once every handler has been set up.
            RefreshName();
        }


        /// <summary>
        /// Builds an array of input channels to represent all Analogue Input channels.
        /// </summary>
        /// <param name="slot">The slot in which the device is registered.</param>
        /// <param name="count">The number of inputs.</param>
        /// <returns>The analogue input channels.</returns>
        public static AnalogueInputChannelDriver[] Build(Slot slot, ushort count)
        {
            PriroraAssert.Assert(slot != null, "slot != null");
            // Range(1, count) yields the channel numbers, so count 3 builds channels 1, 2 and 3.
            // Count 0 gives an empty array, which still satisfies the length check below.
            var returnValue = Enumerable.Range(1, count).Select(channel => new AnalogueInputChannelDriver(slot, channel)).ToArray();
            PriroraAssert.Assert(returnValue.Length == count, "returnValue.Length == count");
            PriroraAssert.Assert(returnValue.All(channel => channel != null), "One or more result entries are null.");
            return returnValue;
        }

        /// <inheritdoc/>
        IOwnershipContext IOwnable.OwnershipContext
        {
            get
            {
                // Explicit interface member, so callers only reach the context through IOwnable.
                return _ownershipHandler.OwnershipContext;
            }
        }

        /// <summary>
        /// Gets the name parameter.
        /// </summary>
        public override StringDeviceParameter NameParameter
        {
            get
            {
                // Every parameter accessor follows the same pattern: look up by id, then assert
                // that the lookup found the parameter.
                var returnValue = GetDeviceParameter<StringDeviceParameter>(AnalogueInputParameterId.Name);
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
                var returnValue = GetDeviceParameter<StringDeviceParameter>(AnalogueInputParameterId.LocalLabel);
                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            }
        }

        /// <summary>
        /// Gets the <see cref="AnalogueInputParameterId.Gain"/>
        /// <see cref="DecibelValueDeviceParameter"/>.
        /// </summary>
        internal GainDeviceParameter GainParameter
        {
            get
            {
                var returnValue = GetDeviceParameter<GainDeviceParameter>(AnalogueInputParameterId.Gain);
                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            }
        }

        /// <summary>
        /// Gets the <see cref="AnalogueInputParameterId.CompensatedGain"/>
        /// <see cref="DecibelValueDeviceParameter"/>.
        /// </summary>
        private CompensatedGainDeviceParameter CompensatedGainParameter
        {
            get
            {
                var returnValue = GetDeviceParameter<CompensatedGainDeviceParameter>(AnalogueInputParameterId.CompensatedGain);
                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            }
        }

        /// <summary>
        /// Gets the <see cref="AnalogueInputParameterId.Phantom"/>
        /// <see cref="SwitchDeviceParameter"/>.
        /// </summary>
        private SwitchDeviceParameter PhantomParameter
        {
            get
            {
                var returnValue = GetDeviceParameter<SwitchDeviceParameter>(AnalogueInputParameterId.PhantomPower);
                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            }
        }

        /// <summary>
        /// Gets the <see cref="AnalogueInputParameterId.LineGain"/>
        /// <see cref="GainDeviceParameter"/>.
        /// </summary>
        internal GainDeviceParameter LineGainParameter
        {
            get
            {
                // The line gain is read from the FixedGain id.
                var returnValue = GetDeviceParameter<GainDeviceParameter>(AnalogueInputParameterId.FixedGain);
                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            }
        }

        /// <summary>
        /// Gets the <see cref="AnalogueInputParameterId.CompensatedLineGain"/>
        /// <see cref="CompensatedGainDeviceParameter"/>.
        /// </summary>
        private CompensatedGainDeviceParameter CompensatedLineGainParameter
        {
            get
            {
                // The compensated line gain is read from the CompensatedPreamp id.
                var returnValue = GetDeviceParameter<CompensatedGainDeviceParameter>(AnalogueInputParameterId.CompensatedPreamp);
                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            }
        }

        /// <summary>
        /// Gets the mic gain trim bypass advertisement mirror parameter.
        /// </summary>
        public ResetGainCompensationDeviceParameter GainCompensationAdvertisementMirrorParameter
        {
            get
            {
                // Picks the reset parameter from the current mode on every read. Line mode gives
                // ResetPreampCompensation and any other mode gives ResetGainCompensation, so the
                // returned object can change after a mode change.
                var handle =
                    (AnalogueInputMode)GetDeviceParameter<AnalogueInputModeDeviceParameter>(AnalogueInputParameterId.Mode).Value == AnalogueInputMode.Line
                        ? GetDeviceParameter<ResetGainCompensationDeviceParameter>(AnalogueInputParameterId.ResetPreampCompensation)
                        : GetDeviceParameter<ResetGainCompensationDeviceParameter>(AnalogueInputParameterId.ResetGainCompensation);
                PriroraAssert.Assert(handle != null);
                return handle;
            }
        }

        /// <summary>
        /// Binds the native range indicator to the specified device parameter.
        /// </summary>
        /// <param name="boundParameter">The parameter to bind the native range indicator to.</param>
        public void BindNativeRangeIndicator(IntDeviceParameter boundParameter)
        {
            PriroraAssert.Assert(boundParameter != null);
            // The same indicator goes to both the mic and the line handler, each time with null as
            // the first argument.
            _gainAdjustmentHandler.ConfigureDeviceGainRangeModifiers(null, boundParameter);
            _lineGainAdjustmentHandler.ConfigureDeviceGainRangeModifiers(null, boundParameter);
        }

        public override SeverityTraceSource Trace
        {
            get
            {
                return TraceSource;
            }
        }

        public override DomainId? OwnershipDomainId
        {
            get
            {
                // Ownership for these channels sits in the analogue input channel domain.
                return DomainId.AnalogueInputChannel;
            }
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                // Members are released only on an explicit dispose; on the finalizer path only the
                // base runs.
                if (disposing)
                {
                    _micModeAutoReadOnlyHandler.Dispose();
                    _ownershipHandler.Dispose();
                }
            }
            finally
            {
                // The finally block ensures the base channel is disposed even if releasing a
                // member throws.
                base.Dispose(disposing);
            }
        }
    }
}
