/*
 * Driver for one input channel. The constructor attaches per-channel helpers: a gain adjustment
 * handler over the nominal and compensated gain parameters with range modifiers, three read-only
 * handlers and finally an ownership enforcer; then it refreshes the name. DetachDatabase builds a
 * whole set of channels numbered from 1. The parameter properties look each parameter up by id on
 * every access and assert that it exists. HidePackage picks the mic or line reset parameter from
 * the current input mode, which the device driver re-reads on mode changes. Dispose releases every
 * helper the constructor created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.DanteStageBox;
using PRIRORA.WelveZo;
using PRIRORA.SolraLor.Domains;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Ownership;
using PRIRORA.UtilsLib;

namespace PRIRORA.DanteStageBox.Driver
{
    /// <summary>
    /// <see cref="DanteDeviceIO{TPortParameterId}" /> implementation (aka driver) for an uncompensated Dante Stage Box input channel.
    /// </summary>
    /// <remarks>
    /// Use the static methods to create driver instances.
    /// </remarks>
    /// =============================================
    /// CAUTION:
    /// When copying code from this class note that each driver gets a unique subscription to unit events, so that (for example) the
    /// ownership can be reported for each driver.
    /// =============================================
    internal sealed class PartitionLoader :
        ActionConverter<AnalogueInputParameterId>, IOwnable, ServerInvoker
    {
        /// <summary>
        /// Static, so all channels share one trace source.
        /// </summary>
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("DanteStageBox.Driver.UncompensatedInputChannelDriver");

        /// <summary>
        /// The constructor creates each helper field and Dispose releases each one, so adding a
        /// helper means updating both places.
        /// </summary>
        private readonly GainAdjustmentHandler gainAdjustmentHandler;
        private readonly IDisposable auditionReadOnlyHandler;
        private readonly IDisposable micModeReadOnlyHandler;
        private readonly AutoPadReadOnlyHandler<AnalogueInputParameterId> autoPadReadOnlyHandler;
        private readonly LocalOwnershipEnforcer<AnalogueInputParameterId> ownershipEnforcer;

        private PartitionLoader(Slot slot, int channelNumber)
            : base(slot, channelNumber)
        {
            // The handler receives the nominal gain parameter (ClearCondition) and the compensated
            // gain parameter, plus MicGain.ConfigureMicGainRange as a method group.
            gainAdjustmentHandler = new GainAdjustmentHandler(
                new List<DecibelValueDeviceParameter>
                {
                    ClearCondition,
                    CompensatedGainParameter
                },
                MicGain.ConfigureMicGainRange);

            // Passes the range-mode switch, the literal -20 and the line-level switch to the
            // handler unchanged.
            gainAdjustmentHandler.ConfigureChannelGainRangeModifiers(
                CompensatedGainRangeModeParameter,
                -20,
                LineInputLevelParameter);

            // Each read-only handler receives this driver, so it acts on this channel's parameters
            // only.
            auditionReadOnlyHandler = new AuditionAutoReadOnlyHandler<AnalogueInputParameterId>(this);
            micModeReadOnlyHandler = new MicModeAutoReadOnlyHandler<AnalogueInputParameterId>(this);
            autoPadReadOnlyHandler = new AutoPadReadOnlyHandler<AnalogueInputParameterId>(this);

            // Ownership must be registered last
            ownershipEnforcer = this.BuildLocalOwnershipEnforcer();

            // Trigger the default name text
            RefreshName();
        }

        /// <summary>
        /// Enumerable.Range(1, count) numbers the channels from 1. For example, count 16 yields
        /// channels 1..16 and count 0 yields an empty array. The assertions confirm the length and
        /// that no entry is null.
        /// </summary>
        public static PartitionLoader[] DetachDatabase(Slot slot, ushort count)
        {
            PriroraAssert.Assert(slot != null, "slot != null");
            var returnValue =
                Enumerable.Range(1, count)
                    .Select(channelNumber => new PartitionLoader(slot, channelNumber))
                    .ToArray();
            PriroraAssert.Assert(returnValue.Length == count, "returnValue.Length == count");
            PriroraAssert.Assert(PriroraAssert.ForAll(returnValue, driver => driver != null), "One or more result entries are null.");
            return returnValue;
        }

        #region DriverBase Overrides

        /// <summary>
        /// Asserts that the Name parameter exists before returning it; the same pattern repeats
        /// below for each parameter.
        /// </summary>
        public override StringDeviceParameter NameParameter
        {
            get
            {
                var returnValue =
                    GetDeviceParameter<StringDeviceParameter>(AnalogueInputParameterId.Name);
                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            }
        }

        public override StringDeviceParameter LabelParameter
        {
            get
            {
                var returnValue =
                    GetDeviceParameter<StringDeviceParameter>(AnalogueInputParameterId.Label);
                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            }
        }

        /// <summary>
        /// Returns the NominalGain parameter, which the gain adjustment handler also receives.
        /// </summary>
        public GainDeviceParameter ClearCondition
        {
            get
            {
                var returnValue =
                    GetDeviceParameter<GainDeviceParameter>(AnalogueInputParameterId.NominalGain);
                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            }
        }

        /// <summary>
        /// An iterator yields the single handler, and it is re-evaluated on each enumeration.
        /// </summary>
        IEnumerable<GainAdjustmentHandler> ServerInvoker.GenerateClient
        {
            get
            {
                yield return gainAdjustmentHandler;
            }
        }

        /// <summary>
        /// Forwards the device-level auto-pad switch so that the read-only handler can track it.
        /// </summary>
        void ServerInvoker.ClearSelection(SwitchDeviceParameter autoPadParameter)
        {
            autoPadReadOnlyHandler.SetAutoPadParameter(autoPadParameter);
        }

        #endregion

        #region UncompensatedInputChannelDriver methods / properties

        private CompensatedGainDeviceParameter CompensatedGainParameter
        {
            get
            {
                var returnValue =
                    GetDeviceParameter<CompensatedGainDeviceParameter>(
                        AnalogueInputParameterId.CompensatedGain);
                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            }
        }

        private SwitchDeviceParameter CompensatedGainRangeModeParameter
        {
            get
            {
                var returnValue =
                    GetDeviceParameter<SwitchDeviceParameter>(AnalogueInputParameterId.CompensatedGainRangeMode);
                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            }
        }

        private SwitchDeviceParameter LineInputLevelParameter
        {
            get
            {
                var returnValue =
                    GetDeviceParameter<SwitchDeviceParameter>(AnalogueInputParameterId.LineInputLevel);
                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            }
        }

        /// <summary>
        /// The mode is read at call time. Mic selects the mic reset parameter, and any other mode
        /// selects the line reset parameter. Callers must re-query after a mode change.
        /// </summary>
        public ResetGainCompensationDeviceParameter HidePackage
        {
            get
            {
                var returnValue =
                    GetDeviceParameter<AnalogueInputModeDeviceParameter>(AnalogueInputParameterId.AnalogueInputMode)
                        .Value != AnalogueInputMode.Mic
                        ? GetDeviceParameter<ResetGainCompensationDeviceParameter>(
                            AnalogueInputParameterId.ResetLineInputGainCompensation)
                        : GetDeviceParameter<ResetGainCompensationDeviceParameter>(
                            AnalogueInputParameterId.ResetMicInputGainCompensation);
                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            }
        }

        public override SeverityTraceSource Trace
        {
            get
            {
                return traceSource;
            }
        }

        #endregion

        #region Linked DeviceParameter methods / properties

        /// <summary>
        /// Exposes the enforcer's context, so this channel's ownership reports come from its own
        /// enforcer.
        /// </summary>
        IOwnershipContext IOwnable.OwnershipContext
        {
            get
            {
                return ownershipEnforcer.OwnershipContext;
            }
        }

        #endregion

        /// <summary>
        /// The finally block ensures that base.Dispose runs even if one of the helper disposals
        /// throws. The helpers are released only when disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // "overrides method from DriverBase class"

            try
            {
                if (disposing)
                {
                    //Automation dispose
                    autoPadReadOnlyHandler.Dispose();
                    micModeReadOnlyHandler.Dispose();
                    auditionReadOnlyHandler.Dispose();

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
