/*
 * Maps each CompensatedAnalogueInputParameterId to the factory type of its parameter. It shares
 * BookmarkProvider's label, metering, switch, trim, lineup, ownership and NonFinite entries. It
 * has no Delay, ResetCalibration, CrestReset or OverloadLatch entry, so none of those parameters
 * can come from this lookup.
 */
using PRIRORA.IODevice.Control;
using PRIRORA.SB_16_12;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Ownership.Control;
using System;
using System.Collections.Generic;

namespace SB_16_12.Driver
{
    internal sealed class TreeNodeFactory : ParameterFactoryLookup<CompensatedAnalogueInputParameterId>
    {
        public TreeNodeFactory()
        {
        }

        protected override Dictionary<CompensatedAnalogueInputParameterId, Type> ParameterFactories => parameterFactories;

        /// <summary>
        /// Only Loudness and Swell use CompensatedGainParameterFactory here. ReferenceTrim and
        /// CrestLimit use plain GainParameterFactory, whereas BookmarkProvider uses
        /// CompensatingTrimGainParameterFactory for them. With no reset entries, this map never
        /// reaches ResetGainCompensationDeviceParameterFactory or its requirement for a gain
        /// compensation configuration. A duplicate key would throw during type initialization.
        /// </summary>
        private static readonly Dictionary<CompensatedAnalogueInputParameterId, Type> parameterFactories =
            new Dictionary<CompensatedAnalogueInputParameterId, Type>
            {
                { CompensatedAnalogueInputParameterId.BrandLabel, typeof(StringParameterFactory) },
                { CompensatedAnalogueInputParameterId.TailLabel, typeof(StringParameterFactory) },
                { CompensatedAnalogueInputParameterId.ResetLabel, typeof(ResetLabelMacroDeviceParameter.Factory) },
                { CompensatedAnalogueInputParameterId.MeterSlot, typeof(MeterSlotParameterFactory) },
                { CompensatedAnalogueInputParameterId.Overload, typeof(SignalOverloadFlagParameterFactory) },
                { CompensatedAnalogueInputParameterId.Swap, typeof(SwitchParameterFactory) },
                { CompensatedAnalogueInputParameterId.Mode, typeof(AnalogueInputModeDeviceParameter.ParameterFactory) },
                { CompensatedAnalogueInputParameterId.Trim, typeof(GainParameterFactory) },
                { CompensatedAnalogueInputParameterId.Lineup, typeof(GainParameterFactory) },
                { CompensatedAnalogueInputParameterId.Mute, typeof(SwitchParameterFactory) },
                { CompensatedAnalogueInputParameterId.Polarity, typeof(SwitchParameterFactory) },
                { CompensatedAnalogueInputParameterId.Phantom, typeof(SwitchParameterFactory) },
                { CompensatedAnalogueInputParameterId.OwnerName, typeof(OwnerNameDeviceParameter.Factory) },
                { CompensatedAnalogueInputParameterId.LocalOwnershipState, typeof(LocalOwnershipStateDeviceParameter.Factory) },
                { CompensatedAnalogueInputParameterId.Loudness, typeof(CompensatedGainParameterFactory) },
                { CompensatedAnalogueInputParameterId.ReferenceTrim, typeof(GainParameterFactory) },
                { CompensatedAnalogueInputParameterId.Swell, typeof(CompensatedGainParameterFactory) },
                { CompensatedAnalogueInputParameterId.CrestLimit, typeof(GainParameterFactory) },
                { CompensatedAnalogueInputParameterId.NonFinite, typeof(LatchingFlagDeviceParameter.Factory) },
            };
    }
}
