/*
 * Factory table for compensated analogue input parameters, read by the ParameterFactoryLookup base
 * through ParameterFactories. Compensated level and trim ids use CompensatedGainParameterFactory,
 * while their uncompensated counterparts use plain GainParameterFactory.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using PRIRORA.SB_32_24;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Ownership.Control;

namespace SB_32_24.Driver
{
    [UsedImplicitly]
    sealed class MemoryList : ParameterFactoryLookup< CompensatedAnalogueInputParameterId >
    {
        /// <summary>
        /// Compared with AspectSerializer's table, this one has no limit threshold, no
        /// reset-gain-compensation ids and no meter overload-clear id. An enum id added without a
        /// row here has no factory in this lookup.
        /// </summary>
        static readonly Dictionary< CompensatedAnalogueInputParameterId, System.Type > factories =
        new Dictionary< CompensatedAnalogueInputParameterId, System.Type > {
            { CompensatedAnalogueInputParameterId.CHANNELNAME, typeof( StringParameterFactory ) },
            { CompensatedAnalogueInputParameterId.CHANNELNAME_ACTIVE, typeof( StringParameterFactory ) },
            { CompensatedAnalogueInputParameterId.RESET_LABELS, typeof( ResetLabelMacroDeviceParameter.Factory ) },
            { CompensatedAnalogueInputParameterId.PEAK_METER, typeof( MeterSlotParameterFactory ) },
            { CompensatedAnalogueInputParameterId.METERING_SIGNAL_OVERLOAD, typeof( SignalOverloadFlagParameterFactory ) },
            { CompensatedAnalogueInputParameterId.POWERSAV, typeof( SwitchParameterFactory ) },
            { CompensatedAnalogueInputParameterId.ANALOGUEMODE, typeof( AnalogueInputModeDeviceParameter.ParameterFactory ) },
            { CompensatedAnalogueInputParameterId.INPUTLEVEL, typeof( GainParameterFactory ) },
            { CompensatedAnalogueInputParameterId.INPUTLEVEL_TRIM, typeof( GainParameterFactory ) },
            { CompensatedAnalogueInputParameterId.POLARITY, typeof( SwitchParameterFactory ) },
            { CompensatedAnalogueInputParameterId.LIMITENABLE, typeof( SwitchParameterFactory ) },
            { CompensatedAnalogueInputParameterId.VTUNEMODE, typeof( SwitchParameterFactory ) },
            { CompensatedAnalogueInputParameterId.OWNER_NAME, typeof( OwnerNameDeviceParameter.Factory ) },
            { CompensatedAnalogueInputParameterId.OWNERSHIP_LOCAL_CLIENT, typeof( LocalOwnershipStateDeviceParameter.Factory ) },
            { CompensatedAnalogueInputParameterId.INPUTLEVEL_COMPENSATED, typeof( CompensatedGainParameterFactory ) },
            { CompensatedAnalogueInputParameterId.INPUTLEVEL_UNCOMPENSATED, typeof( GainParameterFactory ) },
            { CompensatedAnalogueInputParameterId.INPUTLEVEL_TRIM_COMPENSATED, typeof( CompensatedGainParameterFactory ) },
            { CompensatedAnalogueInputParameterId.INPUTLEVEL_TRIM_UNCOMPENSATED, typeof( GainParameterFactory ) },
            { CompensatedAnalogueInputParameterId.CLEAR_SIGNAL_OVERLOAD, typeof( LatchingFlagDeviceParameter.Factory ) },
        };

        protected override Dictionary< CompensatedAnalogueInputParameterId, System.Type > ParameterFactories => factories;
    }
}
