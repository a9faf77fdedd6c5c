/*
 * Provides the factory table for compensated analogue input parameters, read through the
 * ParameterFactories override of ParameterFactoryLookup. Besides the name, label, meter, overload
 * and LED entries, it covers input mode, pad and gain values, and the phantom, polarity and pad
 * switches. Plain and independent gains use GainParameterFactory, while the two compensated gains
 * use CompensatedGainParameterFactory. The limiter idle flag uses a latching flag factory.
 */
using PRIRORA.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Construction;
using System;
using System.Collections.Generic;
using PRIRORA.SB_32_24;
using ResetLabelFactory = PRIRORA.TempestDante.IODevice.Control.ResetLabelMacroDeviceParameter.Factory;
using AnalogueInputModeFactory = PRIRORA.TempestDante.IODevice.Control.AnalogueInputModeDeviceParameter.ParameterFactory;
using LatchingFlagFactory = PRIRORA.TempestDante.IODevice.Control.LatchingFlagDeviceParameter.Factory;
using OwnerNameFactory = PRIRORA.TempestDante.IODevice.Ownership.Control.OwnerNameDeviceParameter.Factory;
using OwnershipStateFactory = PRIRORA.TempestDante.IODevice.Ownership.Control.LocalOwnershipStateDeviceParameter.Factory;

namespace SB_32_24.Driver
{
    internal sealed class DriveContext : ParameterFactoryLookup<CompensatedAnalogueInputParameterId>
    {
        /// <summary>
        /// Returns the one static dictionary, so every instance shares a single table built at type
        /// initialization.
        /// </summary>
        protected override Dictionary<CompensatedAnalogueInputParameterId, Type> ParameterFactories { get { return currentKeywords; } }
        public DriveContext() { }

        /// <summary>
        /// Gain and pad gain each appear in three forms: plain, Compensated and Independent. A new
        /// variant needs its own entry here, or this table gives it no factory. Keys map to Type
        /// objects, so the base lookup decides how they are instantiated, and a repeated key would
        /// overwrite the earlier entry rather than throw.
        /// </summary>
        private static readonly Dictionary<CompensatedAnalogueInputParameterId, Type> currentKeywords = new Dictionary<CompensatedAnalogueInputParameterId, Type>()
        {
            [CompensatedAnalogueInputParameterId.Name] = typeof(StringParameterFactory),
            [CompensatedAnalogueInputParameterId.Label] = typeof(StringParameterFactory),
            [CompensatedAnalogueInputParameterId.ResetLabel] = typeof(ResetLabelFactory),
            [CompensatedAnalogueInputParameterId.Meter] = typeof(MeterSlotParameterFactory),
            [CompensatedAnalogueInputParameterId.SignalOverloadFlag] = typeof(SignalOverloadFlagParameterFactory),
            [CompensatedAnalogueInputParameterId.LedSwitchState] = typeof(SwitchParameterFactory),
            [CompensatedAnalogueInputParameterId.Mode] = typeof(AnalogueInputModeFactory),
            [CompensatedAnalogueInputParameterId.PadGain] = typeof(GainParameterFactory),
            [CompensatedAnalogueInputParameterId.Gain] = typeof(GainParameterFactory),
            [CompensatedAnalogueInputParameterId.PhantomPowerSwitchState] = typeof(SwitchParameterFactory),
            [CompensatedAnalogueInputParameterId.PolaritySwitchState] = typeof(SwitchParameterFactory),
            [CompensatedAnalogueInputParameterId.PadSwitchState] = typeof(SwitchParameterFactory),
            [CompensatedAnalogueInputParameterId.OwnerName] = typeof(OwnerNameFactory),
            [CompensatedAnalogueInputParameterId.OwnershipState] = typeof(OwnershipStateFactory),
            [CompensatedAnalogueInputParameterId.CompensatedGain] = typeof(CompensatedGainParameterFactory),
            [CompensatedAnalogueInputParameterId.IndependentGain] = typeof(GainParameterFactory),
            [CompensatedAnalogueInputParameterId.CompensatedPadGain] = typeof(CompensatedGainParameterFactory),
            [CompensatedAnalogueInputParameterId.IndependentPadGain] = typeof(GainParameterFactory),
            [CompensatedAnalogueInputParameterId.AdaptiveGainLimiterIdle] = typeof(LatchingFlagFactory),
        };
    }
}
