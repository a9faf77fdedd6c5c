/*
 * Creates and runs the per-channel input drivers for one slot. AllocateDirectory makes one
 * instance for each channel, numbered from 1. Each constructor wires a GainAdjustmentHandler and
 * several auto read-only handlers to this channel's device parameters, and builds an ownership
 * enforcer. Later, callers read the gain handler through ActionStack.PrintImage and pass in the
 * auto-pad switch through ActionStack.ExtractRegistry. Dispose releases those helpers before the
 * base class shuts down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DanteDotNet.Diagnostics;
using PRIRORA.WelveZo;
using PRIRORA.DanteStageBox;
using PRIRORA.IODevice.Parameter;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Ownership;
using PRIRORA.UtilsLib;

namespace DanteStageBox.Driver
{
    /// <summary>
    /// Common functionality for uncompensated input channels.
    /// </summary>
    internal sealed class PartitionCollection :
        ComponentOptions<AnalogueInputParameterId>,
        IOwnable,
        ActionStack
    {
        private static readonly SeverityTraceSource trace =
            new SeverityTraceSource("DanteStageBox.Driver.UncompensatedInputChannelDriver");

        private readonly GainAdjustmentHandler micGainHandler;
        private readonly IDisposable auditionReadOnlyHandler;
        private readonly IDisposable micModeReadOnlyHandler;
        private readonly AutoPadReadOnlyHandler<AnalogueInputParameterId> autoPadReadOnlyHandler;
        private readonly LocalOwnershipEnforcer<AnalogueInputParameterId> ownershipEnforcer;

        /// <summary>
        /// Allocate a new array of <paramref name="count"/> input channels.
        /// </summary>
        /// <param name="slot">
        /// Container slot.
        /// </param>
        /// <param name="count">
        /// Number of entries.
        /// </param>
        /// <returns></returns>
        public static PartitionCollection[] AllocateDirectory(Slot slot, ushort count)
        {
            PriroraAssert.Assert(slot != null, "slot != null");

            // Channel numbers run from 1 to count inclusive, so a count of 8 gives channels 1
            // through 8, and a count of 0 gives an empty array; the assertions below then check
            // the length and that no entry is null.
            var returnValue = Enumerable.Range(1, count).Select(channel => new PartitionCollection(slot, channel)).ToArray();
            PriroraAssert.Assert(returnValue.Length == count, "returnValue.Length == count");
            PriroraAssert.Assert(PriroraAssert.ForAll(returnValue, entry => entry != null), "One or more result entries are null.");
            return returnValue;
        }

        private PartitionCollection(Slot slot, int channel) : base(slot, channel)
        {
            // The SplitOptions and CompensatedGain getters run here, after the base constructor,
            // so the base must already hold the LIMIT and COMPENSATED_INPUT parameters or the
            // getters' assertions fail; MicGain.ConfigureMicGainRange is passed as the
            // range-setting callback.
            micGainHandler = new GainAdjustmentHandler(new List<DecibelValueDeviceParameter> { SplitOptions, CompensatedGain }, MicGain.ConfigureMicGainRange);
            // The gain range modifiers take the compensation enable switch, the value -20 and the
            // 100dB switch, all read from this channel's parameters.
            micGainHandler.ConfigureChannelGainRangeModifiers(GainCompensateEnable, -20f, GainCompensate100dB);
            auditionReadOnlyHandler = new AuditionAutoReadOnlyHandler<AnalogueInputParameterId>(this);
            micModeReadOnlyHandler = new MicModeAutoReadOnlyHandler<AnalogueInputParameterId>(this);
            autoPadReadOnlyHandler = new AutoPadReadOnlyHandler<AnalogueInputParameterId>(this);
            // The ownership enforcer is built last, after every other handler exists, and
            // IOwnable.OwnershipContext reads from it.
            ownershipEnforcer = (this).BuildLocalOwnershipEnforcer();
            // The name is refreshed only once the handlers are in place, so the initial name
            // reflects the fully constructed channel.
            RefreshName();
        }

        public override StringDeviceParameter NameParameter
        {
            get
            {
                var result = GetDeviceParameter<StringDeviceParameter>(AnalogueInputParameterId.CHANNEL_NAME);
                PriroraAssert.Assert(result != null);
                return result;
            }
        }

        public override StringDeviceParameter LabelParameter
        {
            get
            {
                var result = GetDeviceParameter<StringDeviceParameter>(AnalogueInputParameterId.COMPENSATED_CHANNEL_LABEL);
                PriroraAssert.Assert(result != null);
                return result;
            }
        }

        public GainDeviceParameter SplitOptions
        {
            get
            {
                var result = GetDeviceParameter<GainDeviceParameter>(AnalogueInputParameterId.LIMIT);
                PriroraAssert.Assert(result != null);
                return result;
            }
        }

        /// <summary>
        /// Yields exactly one handler, the mic gain handler created in the constructor.
        /// </summary>
        IEnumerable<GainAdjustmentHandler> ActionStack.PrintImage
        {
            get
            {
                yield return micGainHandler;
            }
        }

        /// <summary>
        /// The auto-pad switch is not known at construction time, so the auto-pad read-only handler
        /// receives it here, after the channel exists.
        /// </summary>
        void ActionStack.ExtractRegistry(SwitchDeviceParameter autoPadParameter)
        {
            autoPadReadOnlyHandler.SetAutoPadParameter(autoPadParameter);
        }

        private CompensatedGainDeviceParameter CompensatedGain
        {
            get
            {
                var result = GetDeviceParameter<CompensatedGainDeviceParameter>(AnalogueInputParameterId.COMPENSATED_INPUT);
                PriroraAssert.Assert(result != null);
                return result;
            }
        }

        private SwitchDeviceParameter GainCompensateEnable
        {
            get
            {
                var result = GetDeviceParameter<SwitchDeviceParameter>(AnalogueInputParameterId.GAIN_COMPENSATE_ENABLE);
                PriroraAssert.Assert(result != null);
                return result;
            }
        }

        private SwitchDeviceParameter GainCompensate100dB
        {
            get
            {
                var result = GetDeviceParameter<SwitchDeviceParameter>(AnalogueInputParameterId.GAIN_COMPENSATE_100DB);
                PriroraAssert.Assert(result != null);
                return result;
            }
        }

        public ResetGainCompensationDeviceParameter ShowFunction
        {
            get
            {
                // Which parameter comes back depends on the MODE value at the moment of the call:
                // MODE_LINE gives GAIN_COMPENSATE, and any other mode gives
                // EMULATION_GAIN_COMPENSATE, so two reads can return different objects if the mode
                // changes between them.
                var result = (AnalogueInputMode)GetDeviceParameter<AnalogueInputModeDeviceParameter>(AnalogueInputParameterId.MODE).Value == AnalogueInputMode.MODE_LINE
                                ? GetDeviceParameter<ResetGainCompensationDeviceParameter>(AnalogueInputParameterId.GAIN_COMPENSATE)
                                : GetDeviceParameter<ResetGainCompensationDeviceParameter>(AnalogueInputParameterId.EMULATION_GAIN_COMPENSATE);
                PriroraAssert.Assert(result != null);
                return result;
            }
        }

        public override SeverityTraceSource Trace
        {
            get { return trace; }
        }

        IOwnershipContext IOwnable.OwnershipContext
        {
            get { return ownershipEnforcer.OwnershipContext; }
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to release both managed and unmanaged resources;
        /// <c>false</c> to release only unmanaged resources.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // The finally block ensures base.Dispose still runs even if disposing one of the
            // handlers throws.
            try
            {
                // When disposing is false, only the base class cleanup runs and the handlers are
                // left alone.
                if (disposing)
                {
                    // Code which needs to run before our base class shutdown
                    autoPadReadOnlyHandler.Dispose();
                    micModeReadOnlyHandler.Dispose();
                    auditionReadOnlyHandler.Dispose();
                    ownershipEnforcer.Dispose();
                    micGainHandler.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
