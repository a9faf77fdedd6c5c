#region Using

using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.Severity;
using PRIRORA.TempestDante;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.DanteStageBox;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.SolraLor.Domains;
using PRIRORA.UtilsLib;

#endregion 

namespace DanteStageBox.Driver
{
    /// <summary>
    /// the driver for an analogue input channel - for DSB devices with compensated gain controls
    /// </summary>
    internal sealed class ProjectTree : ActionConverter<CompensatedAudioInputChannelParameterId>, ServerInvoker
    {
        #region Construction

        /// <summary>
        /// Private constructor to ensure use of factory methods
        /// </summary>
        private ProjectTree(Slot slot, int indexInSlot)
            : base(slot, indexInSlot, true)
        {
            // initialise the gain conditioning objects on the driver
            m_GainConditioning = new GainAdjustmentHandler(
                new List<DecibelValueDeviceParameter> { ClearCondition, CompensatedGain },
                MicGain.ConfigureMicGainRange);

            // Phantom power, a fixed -20 dB figure and the line-level switch are applied as
            // channel-level modifiers before the name is refreshed.
            m_GainConditioning.ConfigureChannelGainRangeModifiers(PhantomPowerEnable, -20f,
                LineLevelSwitch);

            // Runs after the gain handler is configured, so the refresh sees a fully set up
            // channel.
            RefreshName();
           
        } // end constructor

        /// <summary>
        /// Builds a set of compensated analogue input channel drivers for the specified <paramref name="slot"/>.
        /// </summary>
        /// <param name="slot">The slot on which the device is implemented.</param>
        /// <param name="count">The number of channels to be built.</param>
        /// <param name="danteChannelRange">the start channel for the transmitted channels</param>
        public static ProjectTree[] DetachDatabase(Slot slot, ushort count, DanteChannelRanges danteChannelRange)
        {
            // The factory captures the slot and the transmit start offset so that each channel can
            // be built from its index alone.
            ChannelFactory egg = new ChannelFactory();
            egg.slot = slot;
            PriroraAssert.Assert(egg.slot != null, "slot != null");
            PriroraAssert.Assert(danteChannelRange != null, "danteChannelRange != null");
            // The range must be non-null before this read; every built channel gets the same
            // transmit start offset.
            egg.startTxi = danteChannelRange.TxChannels.StartingOffset;

            // Indices are one-based, from 1 to count; a count of zero yields an empty array.
            ProjectTree[] returnValue = Enumerable.Range(1, count).Select(egg.CreateChannel).ToArray();

            // The result must hold exactly count non-null drivers.
            PriroraAssert.Assert(returnValue.Length == count, "returnValue.Length == count");
            PriroraAssert.Assert(PriroraAssert.ForAll(returnValue, c => c != null), "One or more result entries are null.");

            return returnValue;
        } // end method

        #endregion 

        #region Fields

        /// <summary>
        /// One trace source shared by every compensated input channel.
        /// </summary>
        private static readonly SeverityTraceSource ClassDebugStatic =
            new SeverityTraceSource("DanteStageBox.Driver.CompensatedInputChannelDriver");

        /// <summary>
        /// Built once in the constructor over the gain-adjust and compensated-gain parameters, and
        /// reported as this channel's only gain handler.
        /// </summary>
        private readonly GainAdjustmentHandler m_GainConditioning;

        /// <summary>
        /// Added to the base channel number; it defaults to zero until the factory sets it.
        /// </summary>
        private uint compensatedChannelsOffset;

        #endregion 

        #region Properties

        /// <summary>
        /// Gets the device parameter which controls the adjustable element of gain.
        /// </summary>
        /// <value>The gain adjust parameter.</value>
        public GainDeviceParameter ClearCondition
        {
            get
            {
                // The gain-adjust parameter must exist; it is one of the two values handled by the
                // gain handler.
                GainDeviceParameter returnValue =
                    GetDeviceParameter<GainDeviceParameter>(
                        CompensatedAudioInputChannelParameterId.GainAdjust);

                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            } // end get
        } // end property

        /// <summary>
        /// gets the compensated gain device parameter
        /// </summary>
        private CompensatedGainDeviceParameter CompensatedGain
        {
            get
            {
                // The compensated operating-level parameter must exist; it is the second value
                // handled by the gain handler.
                CompensatedGainDeviceParameter returnValue =
                    GetDeviceParameter<CompensatedGainDeviceParameter>(
                        CompensatedAudioInputChannelParameterId
                            .CompensatedOperatingLevel);

                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            } // end get
        } // end property
        #endregion

        #region ServerInvoker members

        IEnumerable<GainAdjustmentHandler> ServerInvoker.GenerateClient
        {
            // Yields exactly one handler, so the provider-wide configuration touches this channel
            // once.
            get { yield return m_GainConditioning; } // end get
        } // end property

        /// <summary>
        /// Intentionally empty: the pad switch passed in is ignored here.
        /// </summary>
        void ServerInvoker.ClearSelection(SwitchDeviceParameter userId)
        {
            // the compensated channel does not need to reconfigure anything when the Mic/line switch is changed on the
            // xxx channel because we will be modifying the xxx.Comp channel as it changes anyway.
            // note that the compensated channel does not have a mic/line control.
        } // end method

        #endregion

        #region properties
        /// <summary>
        /// Gets the device parameter which controls whether line level is forced
        /// </summary>
        /// <value>The line input switch.</value>
        private SwitchDeviceParameter LineLevelSwitch
        {
            get
            {
                // Passed to the gain handler as the switch that forces line level.
                SwitchDeviceParameter returnValue =
                    GetDeviceParameter<SwitchDeviceParameter>(
                        CompensatedAudioInputChannelParameterId.LineInputEnable);

                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            } // end get
        } // end property

        /// <summary>
        /// Gets the device parameter which controls phantom power (on certified models)
        /// </summary>
        /// <value>The phantom power switch.</value>
        private SwitchDeviceParameter PhantomPowerEnable
        {
            get
            {
                // Passed to the gain handler as a channel-level modifier, together with the
                // line-level switch.
                SwitchDeviceParameter returnValue = GetDeviceParameter<SwitchDeviceParameter>(CompensatedAudioInputChannelParameterId.PhantomPower);

                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            } // end get
        } // end property

        /// <summary>
        /// Gets or sets the offset which is added to the PRIRORACon component channel number of this device.
        /// </summary>
        /// <value>The offset.</value>
        public uint CompensatedChannelsOffset
        {
            get { return compensatedChannelsOffset; } // end get

            set { compensatedChannelsOffset = value; } // end set
        } // end property

        /// <summary>
        /// Returns a <see cref="UInt16"/> which is the PRIRORACon component number for the first channel of this device.
        /// </summary>
        public override ushort PriroraConMonComponentsChannelNumber
        {
            // The sum is cast to ushort, so it wraps when base number plus offset exceeds 65535.
            get { return (ushort)(base.PriroraConMonComponentsChannelNumber + this.CompensatedChannelsOffset); } // end get
        } // end property

        /// <see cref="DeviceDriver{TEnum}.NameParameter"/>
        public override StringDeviceParameter NameParameter
        {
            get
            {
                // Every compensated input channel is expected to carry a name parameter.
                StringDeviceParameter returnValue =
                    GetDeviceParameter<StringDeviceParameter>(
                        CompensatedAudioInputChannelParameterId.InputChannelName);

                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            } // end get
        } // end property

        /// <see cref="DeviceDriver{TEnum}.LabelParameter"/>
        public override StringDeviceParameter LabelParameter
        {
            get
            {
                // Every compensated input channel is expected to carry a label parameter.
                StringDeviceParameter returnValue =
                    GetDeviceParameter<StringDeviceParameter>(
                        CompensatedAudioInputChannelParameterId
                            .InputChannelLabel);

                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            } // end get
        } // end property

        /// <summary>
        /// <see cref="IVerboseTraceable.Trace"/>
        /// </summary>
        public override SeverityTraceSource Trace
        {
            get { return ClassDebugStatic; }
        }
        #endregion
        /// <summary>
        /// Holds the state that the index-to-channel projection needs, so the projection itself
        /// takes only an index.
        /// </summary>
        private sealed class ChannelFactory
        {
            public Slot slot;
            public uint startTxi;

            internal ProjectTree CreateChannel(int i)
            {
                // Every channel from one slot gets the same offset, namely the transmit range
                // start.
                return new ProjectTree(slot, i) { CompensatedChannelsOffset = startTxi };
            }
        }
    } // end class
} // end namespace
