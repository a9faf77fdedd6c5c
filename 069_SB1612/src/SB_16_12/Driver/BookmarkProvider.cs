/*
 * Maps each AnalogueInputParameterId to the factory type for its parameter, covering labels,
 * metering, switches, gain, delay, ownership, gain compensation and latching flags. Three factory
 * types appear twice each: CompensatedGainParameterFactory for Loudness and Swell,
 * CompensatingTrimGainParameterFactory for ReferenceTrim and CrestLimit, and
 * ResetGainCompensationDeviceParameterFactory for ResetCalibration and CrestReset.
 */
using PRIRORA.IODevice.Control;
using PRIRORA.SB_16_12;
using PRIRORA.SB_16_12.Driver.Construction;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Ownership.Control;
using System;
using System.Collections.Generic;

namespace SB_16_12.Driver
{
    /// <summary>
    /// TreeNodeFactory is the CompensatedAnalogueInputParameterId counterpart. It has no Delay,
    /// ResetCalibration, CrestReset or OverloadLatch entry, and it builds ReferenceTrim and
    /// CrestLimit with plain GainParameterFactory.
    /// </summary>
    internal sealed class BookmarkProvider : ParameterFactoryLookup<AnalogueInputParameterId>
    {
        public BookmarkProvider()
        {
        }

        protected override Dictionary<AnalogueInputParameterId, Type> ParameterFactories => parameterFactories;

        /// <summary>
        /// ResetCalibration and CrestReset can be built only when their behaviours include an
        /// ISpecifiesGainCompensationConfiguration&lt;AnalogueInputParameterId&gt;; without one,
        /// that factory's Build throws ArgumentException. OverloadLatch and NonFinite share the
        /// latching flag factory.
        /// </summary>
        private static readonly Dictionary<AnalogueInputParameterId, Type> parameterFactories =
            new Dictionary<AnalogueInputParameterId, Type>
            {
                { AnalogueInputParameterId.BrandLabel, typeof(StringParameterFactory) },
                { AnalogueInputParameterId.TailLabel, typeof(StringParameterFactory) },
                { AnalogueInputParameterId.ResetLabel, typeof(ResetLabelMacroDeviceParameter.Factory) },
                { AnalogueInputParameterId.MeterSlot, typeof(MeterSlotParameterFactory) },
                { AnalogueInputParameterId.Overload, typeof(SignalOverloadFlagParameterFactory) },
                { AnalogueInputParameterId.Swap, typeof(SwitchParameterFactory) },
                { AnalogueInputParameterId.Mode, typeof(AnalogueInputModeDeviceParameter.ParameterFactory) },
                { AnalogueInputParameterId.Trim, typeof(GainParameterFactory) },
                { AnalogueInputParameterId.Lineup, typeof(GainParameterFactory) },
                { AnalogueInputParameterId.Mute, typeof(SwitchParameterFactory) },
                { AnalogueInputParameterId.Polarity, typeof(SwitchParameterFactory) },
                { AnalogueInputParameterId.Delay, typeof(IntParameterFactory) },
                { AnalogueInputParameterId.Phantom, typeof(SwitchParameterFactory) },
                { AnalogueInputParameterId.OwnerName, typeof(OwnerNameDeviceParameter.Factory) },
                { AnalogueInputParameterId.LocalOwnershipState, typeof(LocalOwnershipStateDeviceParameter.Factory) },
                { AnalogueInputParameterId.Loudness, typeof(CompensatedGainParameterFactory) },
                { AnalogueInputParameterId.ReferenceTrim, typeof(CompensatingTrimGainParameterFactory) },
                { AnalogueInputParameterId.ResetCalibration, typeof(ResetGainCompensationDeviceParameterFactory) },
                { AnalogueInputParameterId.Swell, typeof(CompensatedGainParameterFactory) },
                { AnalogueInputParameterId.CrestLimit, typeof(CompensatingTrimGainParameterFactory) },
                { AnalogueInputParameterId.CrestReset, typeof(ResetGainCompensationDeviceParameterFactory) },
                { AnalogueInputParameterId.OverloadLatch, typeof(LatchingFlagDeviceParameter.Factory) },
                { AnalogueInputParameterId.NonFinite, typeof(LatchingFlagDeviceParameter.Factory) },
            };
    }
}
