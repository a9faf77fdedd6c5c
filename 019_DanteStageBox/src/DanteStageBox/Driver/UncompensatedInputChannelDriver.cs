/*
 * Drives one analogue input channel and exposes its device parameters by id: name, label, mic
 * gain, trim, auto-pad, phantom power, clip flags and gain-compensation reset. CreateChannels
 * builds the channels for a slot. Each constructor then wires helpers over these parameters: a
 * gain adjustment handler spanning gain and mic trim, three handlers named for audition, mic mode
 * and auto-pad, and a local ownership enforcer whose context the channel publishes through
 * IOwnable. Through IGainAdjustmentOwner the channel hands out its gain handler and later receives
 * the auto-pad switch. Dispose releases all five helpers before the base class is disposed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.DanteStageBox.Driver.Construction;
using PRIRORA.WelveZo;
using PRIRORA.DanteStageBox;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Parameter;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.Severity;
using PRIRORA.TempestDante;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Ownership;
using PRIRORA.UtilsLib;

namespace DanteStageBox.Driver
{
    internal sealed class UncompensatedInputChannelDriver : FormSet<AnalogueInputParameterId>, IOwnable,IGainAdjustmentOwner
    {


        private static readonly SeverityTraceSource  TraceInternal =new SeverityTraceSource("DanteStageBox.Driver.UncompensatedInputChannelDriver");
        private readonly GainAdjustmentHandler gainAdjustmentHandler;
        /// <summary>
        /// These two handlers are held only as IDisposable; after construction the channel uses
        /// them solely to dispose them.
        /// </summary>
        private readonly IDisposable  auditionAutoReadOnlyHandler;
        private readonly IDisposable micModeAutoReadOnlyHandler;
        /// <summary>
        /// Kept with its concrete type because PopulateGainAdjustment must pass it the auto-pad
        /// switch.
        /// </summary>
        private readonly AutoPadReadOnlyHandler<AnalogueInputParameterId> autoPadReadOnlyHandler;
        private readonly LocalOwnershipEnforcer<AnalogueInputParameterId> ownershipEnforcer;
        private UncompensatedInputChannelDriver( Slot slot, int index) : base(slot, index)
        {
            // The property getters used here look parameters up through the base FormSet, whose
            // constructor has already run. The lambda forwards the handler's three arguments
            // unchanged to MicGain.ConfigureMicGainRange.
            gainAdjustmentHandler = new GainAdjustmentHandler(new List<DecibelValueDeviceParameter> {Gain, MicTrimParameter},
                (a, b, c) => MicGain.ConfigureMicGainRange(a, b, c));
            // Registers auto-pad, the value -20 and phantom power as modifiers of the channel gain
            // range on this same handler.
            gainAdjustmentHandler.ConfigureChannelGainRangeModifiers(AutoPad, -20, PhantomPower);
            auditionAutoReadOnlyHandler = new AuditionAutoReadOnlyHandler<AnalogueInputParameterId>(this);
            micModeAutoReadOnlyHandler = new MicModeAutoReadOnlyHandler<AnalogueInputParameterId>(this);
            autoPadReadOnlyHandler = new AutoPadReadOnlyHandler<AnalogueInputParameterId>(this);
            // Built after the other helpers; its OwnershipContext backs the explicit IOwnable
            // implementation below.
            ownershipEnforcer = this.BuildLocalOwnershipEnforcer();
            RefreshName();
        }


        public static UncompensatedInputChannelDriver[] CreateChannels(Slot slot, ushort count)
        {
            PriroraAssert.Assert(slot != null, "slot != null");
            // Channel indices are one-based: a count of 8 yields channels 1 to 8, and a count of 0
            // yields an empty array.
            var result = Enumerable.Range(1, count).Select(index => new UncompensatedInputChannelDriver(slot, index)).ToArray();
            PriroraAssert.Assert(result.Length == count, "returnValue.Length == count");
            PriroraAssert.Assert(PriroraAssert.ForAll(result, channel => channel != null), "One or more result entries are null.");
            return result;
        }


        /// <summary>
        /// This and the parameter properties below look the parameter up by id on every access and
        /// assert that the lookup found it.
        /// </summary>
        public override StringDeviceParameter NameParameter
        {
            get
            {
                var parameter = GetDeviceParameter<StringDeviceParameter>(AnalogueInputParameterId.Name);
                PriroraAssert.Assert(parameter != null);
                return parameter;
            }
        }

        public override StringDeviceParameter LabelParameter
        {
            get
            {
                var parameter = GetDeviceParameter<StringDeviceParameter>(AnalogueInputParameterId.Label);
                PriroraAssert.Assert(parameter != null);
                return parameter;
            }
        }

        public GainDeviceParameter Gain
        {
            get
            {
                var parameter = GetDeviceParameter<GainDeviceParameter>(AnalogueInputParameterId.MicGain);
                PriroraAssert.Assert(parameter != null);
                return parameter;
            }
        }

        /// <summary>
        /// The uncompensated and the compensated clip flags, which the device ORs into its overload flag.
        /// </summary>
        public IEnumerable<LatchingFlagDeviceParameter> SignalClipFlags
        {
            get
            {
                // Because this is an iterator, the lookups run each time the sequence is
                // enumerated, not when the property is read.
                yield return GetDeviceParameter<LatchingFlagDeviceParameter>(AnalogueInputParameterId.UncompensatedSignalClipFlag);
                yield return GetDeviceParameter<LatchingFlagDeviceParameter>(AnalogueInputParameterId.CompensatedSignalClipFlag);
            }
        }

        IEnumerable<GainAdjustmentHandler> IGainAdjustmentOwner.GainAdjustmentHandlers
        {
            get
            {
                // Yields exactly one handler, the one built in the constructor over Gain and
                // MicTrimParameter.
                yield return gainAdjustmentHandler;
            }
        }

        void IGainAdjustmentOwner.PopulateGainAdjustment(SwitchDeviceParameter autoPadEnable)
        {
            // The switch comes from the caller here, not from this channel's own AutoPad property.
            autoPadReadOnlyHandler.SetAutoPadParameter(autoPadEnable);
        }

        private CompensatedGainDeviceParameter MicTrimParameter
        {
            get
            {
                var parameter = GetDeviceParameter<CompensatedGainDeviceParameter>(AnalogueInputParameterId.MicGainCompensationPoint);
                PriroraAssert.Assert(parameter != null);

                return parameter;
            }
        }

        private SwitchDeviceParameter AutoPad
        {
            get
            {
                var parameter = GetDeviceParameter<SwitchDeviceParameter>(AnalogueInputParameterId.AutoPadEnable);
                PriroraAssert.Assert(parameter != null);

                return parameter;
            }
        }

        private SwitchDeviceParameter PhantomPower
        {
            get
            {
                var parameter = GetDeviceParameter<SwitchDeviceParameter>(AnalogueInputParameterId.PhantomPower);
                PriroraAssert.Assert(parameter != null);

                return parameter;
            }
        }


        public ResetGainCompensationDeviceParameter ResetGainCompensationParameter
        {
            get
            {
                var parameter = GetDeviceParameter<AnalogueInputModeDeviceParameter>(AnalogueInputParameterId.Mode);
                // Chosen from the Mode value on every read. Mic selects the mic reset parameter;
                // any other mode selects the line reset parameter, so the result follows later
                // mode changes.
                var result= (AnalogueInputMode)parameter.Value == AnalogueInputMode.Mic
                    ? GetDeviceParameter<ResetGainCompensationDeviceParameter>(AnalogueInputParameterId
                        .ResetMicGainCompensation)
                    : GetDeviceParameter<ResetGainCompensationDeviceParameter>(
                        AnalogueInputParameterId.ResetLineGainCompensation);
                PriroraAssert.Assert(result != null);
                return result;

            }
        }



        public override SeverityTraceSource Trace
        {
            get { return TraceInternal; }
        }

        IOwnershipContext IOwnable.OwnershipContext
        {
            // Explicit implementation, so the context can be reached only through an IOwnable
            // reference.
            get{return ownershipEnforcer.OwnershipContext;}
        }

        protected override void  Dispose(bool disposing)
        {
            // The finally block makes base.Dispose run even if a helper's Dispose throws; the
            // helpers after the one that threw are then not disposed.
            try
            {
                if (disposing)
                {
                    autoPadReadOnlyHandler.Dispose();
                    micModeAutoReadOnlyHandler.Dispose();
                    auditionAutoReadOnlyHandler.Dispose();
                    ownershipEnforcer.Dispose();
                    gainAdjustmentHandler.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
