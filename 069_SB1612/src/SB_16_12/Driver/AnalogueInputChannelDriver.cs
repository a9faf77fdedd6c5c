/*
 * Drives one analogue input channel of a slot, and the static CreateChannels factory builds a set
 * of them numbered from 1. The constructor wires two GainAdjustmentHandler objects, each over a
 * device gain parameter, a channel gain parameter and a range configurator, then a
 * MicModeAutoReadOnlyHandler and a local ownership enforcer, and refreshes the name last. The
 * parameter properties look each parameter up by ID and assert that it exists. The owner later
 * calls ConfigureDeviceGainRangeModifiers to feed one offset parameter to both handlers, and
 * Dispose releases the mode handler and the enforcer before the base class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Parameter;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.SB_16_12;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Ownership;
using PRIRORA.UtilsLib;

namespace SB_16_12.Driver
{
    internal sealed class AnalogueInputChannelDriver : AudioInputChannel<AnalogueInputParameterId>, ITransmittedChannel, IOwnable
    {
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("SB_16_12.Driver.AnalogueInputChannelDriver");
        private readonly GainAdjustmentHandler micGainHandler;
        private readonly IDisposable micModeAutoReadOnlyHandler;
        private readonly GainAdjustmentHandler lineGainHandler;
        private readonly LocalOwnershipEnforcer<AnalogueInputParameterId> ownershipEnforcer;

        /// <summary>
        /// The base constructor runs first, so the parameter lookups in this body see the domains
        /// built from the slot, the 1-based number, 1 and IoStyle.Source.
        /// </summary>
        private AnalogueInputChannelDriver(PRIRORA.SolraLor.Domains.Slot slot, int number) : base(new AudioChannelDomainsBuilder(slot, number, 1, PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle.Source))
        {
            // The mic handler keeps the device-level and channel-level gain parameters together
            // and uses MicGain.ConfigureMicGainRange to set their range.
            micGainHandler = new GainAdjustmentHandler(new List<DecibelValueDeviceParameter>{MicGainDeviceParameter, MicGainChannelParameter}, MicGain.ConfigureMicGainRange);
            // The switch parameter becomes a channel range modifier with the value -30, and the
            // last argument is left null.
            micGainHandler.ConfigureChannelGainRangeModifiers(PreAttenParameter, -30f, null);
            // The handler is kept only as IDisposable because Dispose is all this class calls on
            // it.
            micModeAutoReadOnlyHandler = new MicModeAutoReadOnlyHandler<AnalogueInputParameterId>(this);
            lineGainHandler = new GainAdjustmentHandler(new List<DecibelValueDeviceParameter>{LineGainDeviceParameter, LineGainChannelParameter}, LineGain.ConfigureLineGainRange);
            // The enforcer is built after both handlers, and RefreshName comes last so the name is
            // computed once every parameter is wired.
            ownershipEnforcer = this.BuildLocalOwnershipEnforcer();
            
            RefreshName();
        }

        /// <summary>
        /// Builds count channels on one slot, so a count of 3 gives channels 1, 2 and 3 and a count
        /// of 0 gives an empty array; the asserts check the length and that no entry is null.
        /// </summary>
        public static AnalogueInputChannelDriver[] CreateChannels(PRIRORA.SolraLor.Domains.Slot slot, ushort count) {
            PriroraAssert.Assert(slot != null, "slot != null");
            AnalogueInputChannelDriver[] channels = Enumerable.Range(1, count).Select(number => new AnalogueInputChannelDriver(slot, number)).ToArray();
            PriroraAssert.Assert(channels.Length == count, "returnValue.Length == count");
            PriroraAssert.Assert(PriroraAssert.ForAll(channels, channel => channel != null), "One or more result entries are null.");
            return channels;
        }

        /// <summary>
        /// Explicit interface implementation, so the enforcer's context can be reached only through
        /// an IOwnable reference.
        /// </summary>
        IOwnershipContext IOwnable.OwnershipContext
        {
            get
            {
                return this.ownershipEnforcer.OwnershipContext;
            }
        }

        /// <summary>
        /// Like every parameter accessor here, it fetches the parameter by its ID on each get and
        /// asserts that it is present, with no caching.
        /// </summary>
        public override StringDeviceParameter NameParameter
        {
            get
            {
                StringDeviceParameter parameter = this.GetDeviceParameter<StringDeviceParameter>(AnalogueInputParameterId.NameAttribute);
                PriroraAssert.Assert(parameter != null);
                return parameter;
            }
        }

        public override StringDeviceParameter LabelParameter
        {
            get
            {
                StringDeviceParameter parameter = this.GetDeviceParameter<StringDeviceParameter>(AnalogueInputParameterId.LocalNameAttribute);
                PriroraAssert.Assert(parameter != null);
                return parameter;
            }
        }

        internal GainDeviceParameter MicGainDeviceParameter
        {
            get
            {
                GainDeviceParameter parameter = this.GetDeviceParameter<GainDeviceParameter>(AnalogueInputParameterId.Gain);
                PriroraAssert.Assert(parameter != null);
                return parameter;
            }
        }

        private CompensatedGainDeviceParameter MicGainChannelParameter
        {
            get
            {
                CompensatedGainDeviceParameter parameter = this.GetDeviceParameter<CompensatedGainDeviceParameter>(AnalogueInputParameterId.TrimGain);
                PriroraAssert.Assert(parameter != null);
                return parameter;
            }
        }

        private SwitchDeviceParameter PreAttenParameter
        {
            get
            {
                SwitchDeviceParameter parameter = this.GetDeviceParameter<SwitchDeviceParameter>(AnalogueInputParameterId.InvertPhase);
                PriroraAssert.Assert(parameter != null);
                return parameter;
            }
        }

        internal GainDeviceParameter LineGainDeviceParameter
        {
            get
            {
                GainDeviceParameter parameter = this.GetDeviceParameter<GainDeviceParameter>(AnalogueInputParameterId.CompensatedGain);
                PriroraAssert.Assert(parameter != null);
                return parameter;
            }
        }

        private CompensatedGainDeviceParameter LineGainChannelParameter
        {
            get
            {
                CompensatedGainDeviceParameter parameter = this.GetDeviceParameter<CompensatedGainDeviceParameter>(AnalogueInputParameterId.CompensatedPhantomPower);
                PriroraAssert.Assert(parameter != null);
                return parameter;
            }
        }

        public ResetGainCompensationDeviceParameter ResetGainCompensationParameter
        {
            get
            {
                // Reads the Src mode parameter on every call and returns the ResetGainCompensation
                // parameter when the mode is Mic, otherwise the CompensatedResetGainCompensation
                // one. The result follows the current mode, so callers should not keep it.
                ResetGainCompensationDeviceParameter parameter = (PRIRORA.WelveZo.AnalogueInputMode) this.GetDeviceParameter<AnalogueInputModeDeviceParameter>(AnalogueInputParameterId.Src).Value == PRIRORA.WelveZo.AnalogueInputMode.Mic ? this.GetDeviceParameter<ResetGainCompensationDeviceParameter>(AnalogueInputParameterId.ResetGainCompensation) : this.GetDeviceParameter<ResetGainCompensationDeviceParameter>(AnalogueInputParameterId.CompensatedResetGainCompensation);
                PriroraAssert.Assert(parameter != null);
                return parameter;
            }
        }

        /// <summary>
        /// The channel's latching clip flags (uncompensated and compensated), which the device's
        /// attention summary collects as the compensated channel's SignalClipFlags are collected.
        /// </summary>
        public IEnumerable<LatchingFlagDeviceParameter> SignalClipFlags
        {
            // A lazy iterator that yields exactly two parameters and looks them up again each time
            // the sequence is enumerated.
            get
            {
                yield return this.GetDeviceParameter<LatchingFlagDeviceParameter>(AnalogueInputParameterId.IsMicOpen);
                yield return this.GetDeviceParameter<LatchingFlagDeviceParameter>(AnalogueInputParameterId.IsCut);
            }
        }

        /// <summary>
        /// The same offset parameter goes to both handlers, with null as the first modifier, so mic
        /// and line ranges shift together.
        /// </summary>
        public void ConfigureDeviceGainRangeModifiers(IntDeviceParameter gainOffsetParameter)
        {
            PriroraAssert.Assert(gainOffsetParameter != null);
            this.micGainHandler.ConfigureDeviceGainRangeModifiers(null, gainOffsetParameter);
            this.lineGainHandler.ConfigureDeviceGainRangeModifiers(null, gainOffsetParameter);
        }


        public override SeverityTraceSource Trace
        {
            get
            {
                return AnalogueInputChannelDriver.trace;
            }
        }

        public override DomainId? OwnershipDomainId
        {
            get
            {
                return new DomainId?(DomainId.AnalogueInputChannel);
            }
        }

        /// <summary>
        /// Managed resources are released only when disposing is true, and the finally makes
        /// base.Dispose run even if one of these Dispose calls throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // The mode handler is released before the ownership enforcer.
                    this.micModeAutoReadOnlyHandler.Dispose();
                    this.ownershipEnforcer.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
