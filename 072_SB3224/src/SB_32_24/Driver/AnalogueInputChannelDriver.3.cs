/*
 * Builds and configures the analogue input channel drivers for one slot. The static Create factory
 * makes one driver per channel number. Each constructor links the channel's gain parameters into
 * two GainAdjustmentHandler instances: input gain with trim gain, and line gain with compensated
 * loop gain. It then attaches a mic-mode handler and a local ownership enforcer, and both are
 * released in Dispose before the base class disposes. Parameters are fetched from the base class
 * by ID on each access, and an assertion checks that each lookup is non-null.
 */
using System;
using System.Collections.Generic;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.SB_32_24;
using PRIRORA.Severity;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.UtilsLib;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Ownership;
using System.Linq;

namespace SB_32_24.Driver
{
	/// <summary>
	/// Driver for Analogue Input channels
	/// </summary>
	internal sealed class AnalogueInputChannelDriver : AudioInputChannel<PRIRORA.SB_32_24.AnalogueInputParameterId>
		, PRIRORA.TempestDante.IODevice.Ownership.IOwnable
		, ITransmittedChannel
	{
        /// <summary>
        /// Channel numbers run from 1 to count, in array order, so count 3 yields channels 1, 2 and
        /// 3. A count of 0 yields an empty array, and all assertions still pass.
        /// </summary>
        public static AnalogueInputChannelDriver[] Create(Slot slot, ushort count)
        {
            PriroraAssert.Assert(slot != null, "slot != null");
            var returnValue = Enumerable.Range(1, count).Select(channelNumber => new AnalogueInputChannelDriver(slot, channelNumber)).ToArray();
            PriroraAssert.Assert(returnValue.Length == count, "returnValue.Length == count");
            PriroraAssert.Assert(PriroraAssert.ForAll(returnValue, channel => channel != null), "One or more result entries are null.");
            return returnValue;
        }
        /// <summary>
        /// Holds input gain and trim gain together, with the range rules set up by
        /// MicGain.ConfigureMicGainRange.
        /// </summary>
        private readonly GainAdjustmentHandler micGainHandler;
		/// <summary>
		/// Kept only so that Dispose can release it; it is never read anywhere else in this class.
		/// </summary>
		private readonly IDisposable micModeAutoReadOnlyHandler;
		/// <summary>
		/// Holds line gain and compensated loop gain together, with the range rules set up by
		/// LineGain.ConfigureLineGainRange.
		/// </summary>
		private readonly GainAdjustmentHandler lineGainHandler;

        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("SB_32_24.Driver.AnalogueInputChannelDriver");

        /// <summary>
        /// Casts the generic enforcer to the non-generic LocalOwnershipEnforcer to reach its
        /// OwnershipContext. Because it reads the field, it only works after the constructor has
        /// assigned ownershipEnforcer.
        /// </summary>
        IOwnershipContext IOwnable.OwnershipContext => ((LocalOwnershipEnforcer)this.ownershipEnforcer).OwnershipContext;

        private readonly LocalOwnershipEnforcer<PRIRORA.SB_32_24.AnalogueInputParameterId> ownershipEnforcer;

        /// <summary>
        /// The base constructor runs first. Every parameter getter used below therefore already
        /// resolves through the base class's parameter lookup.
        /// </summary>
        private AnalogueInputChannelDriver(Slot slot, int channelNumber)
            : base(
            new AudioChannelDomainsBuilder(
            slot, channelNumber, 1, IoStyle.Rx))
        {
            // The list order (input gain, then trim gain) is the order in which the parameters are
            // handed to the handler.
            this.micGainHandler = new GainAdjustmentHandler(
                new List<DecibelValueDeviceParameter>(2)
                    {
                        this.InputGainParameter,
                        this.TrimGainParameter
                    },
                    MicGain.ConfigureMicGainRange);
            // Only the mic handler gets a channel-level modifier: the ADAT switch together with
            // the value -30. The line handler gets none.
            this.micGainHandler.ConfigureChannelGainRangeModifiers(this.AdatParameter, -30f);
            this.micModeAutoReadOnlyHandler = new MicModeAutoReadOnlyHandler<PRIRORA.SB_32_24.AnalogueInputParameterId>(this);
            this.lineGainHandler = new GainAdjustmentHandler(
                new List<DecibelValueDeviceParameter>(2)
                    {
                        this.LineGainParameter,
                        this.CompensatedLoopGainParameter
                    },
                    LineGain.ConfigureLineGainRange);
            // The enforcer is built after the gain handlers. RefreshName runs last, once every
            // handler is attached.
            this.ownershipEnforcer = this.BuildLocalOwnershipEnforcer();
            this.RefreshName();
        }

        #region NameParameter
        public override StringDeviceParameter NameParameter
		{
			get
            {
                // The parameter is looked up on every access rather than cached. The assertion
                // catches a missing Name entry.
                var returnValue = base.GetDeviceParameter<StringDeviceParameter>((PRIRORA.SB_32_24.AnalogueInputParameterId)AnalogueInputParameterId.Name);
                PriroraAssert.Assert(returnValue != null);
                return returnValue;
			}
		} // NameParameter
		// LabelParameter
		
		public override StringDeviceParameter LabelParameter
		{
			get
            {
                var returnValue = base.GetDeviceParameter<StringDeviceParameter>((PRIRORA.SB_32_24.AnalogueInputParameterId)AnalogueInputParameterId.Label);
                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            }
		} // LabelParameter
        #endregion Base Parameters

		#region Input Gain Parameters
        internal GainDeviceParameter InputGainParameter
        {
            get
            {
                // Every gain getter follows the same fetch-and-assert pattern, using its own
                // DriverGainParameters ID.
                var returnValue = base.GetDeviceParameter<GainDeviceParameter>(AnalogueInputParameterId.DriverGainParameters_InputGain);
                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            }
        }

        private CompensatedGainDeviceParameter TrimGainParameter
        {
            get
            {
                var returnValue = base.GetDeviceParameter<CompensatedGainDeviceParameter>(AnalogueInputParameterId.DriverGainParameters_TrimGain);
                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            }
        }

        private SwitchDeviceParameter AdatParameter
        {
            get
            {
                var returnValue = base.GetDeviceParameter<SwitchDeviceParameter>(AnalogueInputParameterId.DriverGainParameters_Adat);
                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            }
        }
		#endregion Input Gain Parameters

		#region Line Gain Parameters
        internal GainDeviceParameter LineGainParameter
        {
            get
            {
                var returnValue = base.GetDeviceParameter<GainDeviceParameter>(AnalogueInputParameterId.DriverGainParameters_LineGain);
                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            }
        }

        private CompensatedGainDeviceParameter CompensatedLoopGainParameter
        {
            get
            {
                var returnValue = base.GetDeviceParameter<CompensatedGainDeviceParameter>(AnalogueInputParameterId.DriverGainParameters_CompensatedLoopGain);
                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            }
        }

        /// <summary>
        /// The getter chooses between two compensation-level parameters by reading the current
        /// input mode. Auto returns MicLineCompensationLevel, and any other mode returns
        /// MicLineCompensationLevelCustom.
        /// </summary>
        public ResetGainCompensationDeviceParameter ResetGainCompensationParameter
        {
            get
            {
                // The mode is read on each call. A caller that keeps the returned parameter will
                // not see a later mode change.
                var returnValue = (AnalogueInputMode)this.GetDeviceParameter<AnalogueInputModeDeviceParameter>(
                    AnalogueInputParameterId.DriverGainParameters_AnalogueInputMode).Value == AnalogueInputMode.Auto
                                ? this.GetDeviceParameter<ResetGainCompensationDeviceParameter>(
                                    AnalogueInputParameterId.DriverGainParameters_MicLineCompensationLevel)
                                : this.GetDeviceParameter<ResetGainCompensationDeviceParameter>(
                                    AnalogueInputParameterId.DriverGainParameters_MicLineCompensationLevelCustom);

                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            }
        }
		#endregion Line Gain Parameters

        /// <summary>
        /// The same device-level parameter goes to both handlers, with null as the first argument.
        /// One device setting therefore shapes the mic and line gain ranges alike.
        /// </summary>
        public void ConfigureDeviceGainRangeModifiers(IntDeviceParameter parameter)
        {
            PriroraAssert.Assert(parameter != null);
            this.micGainHandler.ConfigureDeviceGainRangeModifiers(null, parameter);
            this.lineGainHandler.ConfigureDeviceGainRangeModifiers(null, parameter);
        }

        public override SeverityTraceSource Trace => traceSource;

        /// <summary>
        /// Ownership for this channel falls under the Title domain.
        /// </summary>
        public override DomainId? OwnershipDomainId => DomainId.Title;

        /// <summary>
        /// When disposing, the mic-mode handler is released first and then the ownership enforcer.
        /// The finally block makes sure base.Dispose runs even if either of them throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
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
