/*
 * Models one locally ownable analogue input channel of a slot. PublishImage builds these channels
 * numbered from 1. The constructor wires the mic gain pair, with the pad switch as a modifier, and
 * a MicModeAutoReadOnlyHandler given this channel. It then wires the line gain pair and a local
 * ownership enforcer, and finally refreshes the name. ExitStub adds a device-wide modifier to both
 * gain handlers. ExtractNode picks a reset parameter from the current input mode. Dispose releases
 * the mode handler and the enforcer before base cleanup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.SolraLor.Annotations;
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
    /// <summary>
    /// Driver for Sound Board Dante devices' audio input channels.
    /// </summary>
    internal sealed class TreeNodeInvoker : AudioInputChannel<AnalogueInputParameterId>, ITransmittedChannel, IOwnable
    {
        private readonly GainAdjustmentHandler micGainAdjustmentHandler;
        /// <summary>
        /// Kept only as IDisposable so that Dispose can release it.
        /// </summary>
        private readonly IDisposable micModeAutoReadOnlyHandler;
        private readonly GainAdjustmentHandler lineGainAdjustmentHandler;
        /// <summary>
        /// Provides the context exposed through IOwnable, and is disposed together with the
        /// channel.
        /// </summary>
        private readonly LocalOwnershipEnforcer<AnalogueInputParameterId> ownershipEnforcer;

        private TreeNodeInvoker([NotNull] [ItemCanBeNull] Slot slot, int channelNumber)
            : base(new AudioChannelDomainsBuilder(slot, channelNumber, 1, PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle.Rx))
        {
            micGainAdjustmentHandler =
                new GainAdjustmentHandler(new List<DecibelValueDeviceParameter> { NavigateEditor, CompensatedMicGainParameter },
                    MicGain.ConfigureMicGainRange);
            micGainAdjustmentHandler.ConfigureChannelGainRangeModifiers(PadParameter, -30);
            // This handler receives this while lineGainAdjustmentHandler and ownershipEnforcer are
            // still unassigned.
            micModeAutoReadOnlyHandler = new MicModeAutoReadOnlyHandler<AnalogueInputParameterId>(this);
            lineGainAdjustmentHandler =
                new GainAdjustmentHandler(new List<DecibelValueDeviceParameter> { SaveFunction, CompensatedLineGainParameter },
                    LineGain.ConfigureLineGainRange);
            // Built after all the handlers and before RefreshName.
            ownershipEnforcer = this.BuildLocalOwnershipEnforcer();
            RefreshName();
        }


        private static readonly SeverityTraceSource traceSource =
            new SeverityTraceSource("SB_16_12.Driver.AnalogueInputChannelDriver");

        [NotNull]
        [ItemNotNull]
        public static TreeNodeInvoker[] PublishImage([NotNull] [ItemCanBeNull] Slot slot, ushort count)
        {
            PriroraAssert.Assert(slot != null, "slot != null");
            var returnValue = Enumerable.Range(1, count).Select(channelNumber => new TreeNodeInvoker(slot, channelNumber)).ToArray();
            PriroraAssert.Assert(returnValue.Length == count, "returnValue.Length == count");
            PriroraAssert.Assert(PriroraAssert.ForAll(returnValue, channel => channel != null), "One or more result entries are null.");
            return returnValue;
        }

        /// <summary>
        /// An explicit interface implementation, so it is reachable only through an IOwnable
        /// reference.
        /// </summary>
        IOwnershipContext IOwnable.OwnershipContext
        {
            get { return ownershipEnforcer.OwnershipContext; }
        }

        public override StringDeviceParameter NameParameter
        {
            get
            {
                var returnValue = GetDeviceParameter<StringDeviceParameter>(AnalogueInputParameterId.Name);
                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            }
        }

        public override StringDeviceParameter LabelParameter
        {
            get
            {
                var returnValue = GetDeviceParameter<StringDeviceParameter>(AnalogueInputParameterId.Label);
                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            }
        }

        /// <summary>
        /// Reads the MicGain id. It pairs with CompensatedMicGainParameter in the mic handler.
        /// </summary>
        internal GainDeviceParameter NavigateEditor
        {
            get
            {
                var returnValue = GetDeviceParameter<GainDeviceParameter>(AnalogueInputParameterId.MicGain);
                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            }
        }

        private CompensatedGainDeviceParameter CompensatedMicGainParameter
        {
            get
            {
                var returnValue =
                    GetDeviceParameter<CompensatedGainDeviceParameter>(AnalogueInputParameterId.CompensatedMicGain);
                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            }
        }

        private SwitchDeviceParameter PadParameter
        {
            get
            {
                var returnValue = GetDeviceParameter<SwitchDeviceParameter>(AnalogueInputParameterId.Pad);
                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            }
        }

        /// <summary>
        /// Reads the LineGain id. It pairs with CompensatedLineGainParameter in the line handler.
        /// </summary>
        internal GainDeviceParameter SaveFunction
        {
            get
            {
                var returnValue = GetDeviceParameter<GainDeviceParameter>(AnalogueInputParameterId.LineGain);
                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            }
        }

        private CompensatedGainDeviceParameter CompensatedLineGainParameter
        {
            get
            {
                var returnValue =
                    GetDeviceParameter<CompensatedGainDeviceParameter>(AnalogueInputParameterId.
                        CompensatedLineGain);
                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            }
        }

        [NotNull]
        public ResetGainCompensationDeviceParameter ExtractNode
        {
            get
            {
                // The mode is read on every call, so the result follows the current mode. MicAuto
                // selects IndependentCompensatedGainReset, and any other mode selects
                // LineCompensatedGainReset.
                var returnValue = (AnalogueInputMode) GetDeviceParameter<AnalogueInputModeDeviceParameter>(AnalogueInputParameterId.Mode).Value ==
                                  AnalogueInputMode.MicAuto
                    ? GetDeviceParameter<ResetGainCompensationDeviceParameter>(
                        AnalogueInputParameterId.IndependentCompensatedGainReset)
                    : GetDeviceParameter<ResetGainCompensationDeviceParameter>(
                        AnalogueInputParameterId.LineCompensatedGainReset);
                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            }
        }

        /// <summary>
        /// Asserts the modifier is non-null, then attaches it to both the mic and line handlers,
        /// passing null as the first argument to each.
        /// </summary>
        public void ExitStub([NotNull] IntDeviceParameter gainModifierParameter)
        {
            PriroraAssert.Assert(gainModifierParameter != null);
            micGainAdjustmentHandler.ConfigureDeviceGainRangeModifiers(null, gainModifierParameter);
            lineGainAdjustmentHandler.ConfigureDeviceGainRangeModifiers(null, gainModifierParameter);
        }

        public override SeverityTraceSource Trace
        {
            get { return traceSource; }
        }

        public override DomainId? OwnershipDomainId
        {
            // A fixed domain that is independent of channel number and mode.
            get { return DomainId.HardwareControlSurface; }
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                // Owned handlers are released only on an explicit dispose. If the first Dispose
                // call throws, the second is skipped.
                if (disposing)
                {
                    micModeAutoReadOnlyHandler.Dispose();
                    ownershipEnforcer.Dispose();
                }
            }
            finally
            {
                // In the finally block, so base cleanup runs even when disposing an owned handler
                // throws.
                base.Dispose(disposing);
            }
        }
    }
}
