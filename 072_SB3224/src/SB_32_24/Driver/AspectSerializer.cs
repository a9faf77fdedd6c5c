/*
 * Maps each analogue input parameter id to the factory type that creates its device parameter,
 * exposed to the ParameterFactoryLookup base through ParameterFactories. Most entries reuse
 * generic factories for strings, switches, gains, ints and meters. Label reset, input mode, owner
 * name, local ownership state and overload-clear parameters instead use factories nested in their
 * own parameter classes.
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
    sealed class AspectSerializer : ParameterFactoryLookup< AnalogueInputParameterId >
    {
        /// <summary>
        /// Level and trim each come as compensated and uncompensated pairs. The compensated ids use
        /// CompensatedGainParameterFactory, the uncompensated ones use
        /// CompensatingTrimGainParameterFactory, and each pair has its own reset id built by
        /// ResetGainCompensationDeviceParameterFactory. MemoryList differs: it maps the
        /// uncompensated ids to plain GainParameterFactory and has no reset ids. The two tables
        /// cannot be swapped. LIMITTHRESHOLD and CLEAR_SIGNAL_OVERLOAD_METER appear only in this
        /// table.
        /// </summary>
        static readonly Dictionary< AnalogueInputParameterId, System.Type > factories =
        new Dictionary< AnalogueInputParameterId, System.Type > {
            { AnalogueInputParameterId.CHANNELNAME, typeof( StringParameterFactory ) },
            { AnalogueInputParameterId.CHANNELNAME_ACTIVE, typeof( StringParameterFactory ) },
            { AnalogueInputParameterId.RESET_LABELS, typeof( ResetLabelMacroDeviceParameter.Factory ) },
            { AnalogueInputParameterId.PEAK_METER, typeof( MeterSlotParameterFactory ) },
            { AnalogueInputParameterId.METERING_SIGNAL_OVERLOAD, typeof( SignalOverloadFlagParameterFactory ) },
            { AnalogueInputParameterId.POWERSAV, typeof( SwitchParameterFactory ) },
            { AnalogueInputParameterId.ANALOGUEMODE, typeof( AnalogueInputModeDeviceParameter.ParameterFactory ) },
            { AnalogueInputParameterId.INPUTLEVEL, typeof( GainParameterFactory ) },
            { AnalogueInputParameterId.INPUTLEVEL_TRIM, typeof( GainParameterFactory ) },
            { AnalogueInputParameterId.POLARITY, typeof( SwitchParameterFactory ) },
            { AnalogueInputParameterId.LIMITENABLE, typeof( SwitchParameterFactory ) },
            { AnalogueInputParameterId.LIMITTHRESHOLD, typeof( IntParameterFactory ) },
            { AnalogueInputParameterId.VTUNEMODE, typeof( SwitchParameterFactory ) },
            { AnalogueInputParameterId.OWNER_NAME, typeof( OwnerNameDeviceParameter.Factory ) },
            { AnalogueInputParameterId.OWNERSHIP_LOCAL_CLIENT, typeof( LocalOwnershipStateDeviceParameter.Factory ) },
            { AnalogueInputParameterId.INPUTLEVEL_COMPENSATED, typeof( CompensatedGainParameterFactory ) },
            { AnalogueInputParameterId.INPUTLEVEL_UNCOMPENSATED, typeof( CompensatingTrimGainParameterFactory ) },
            { AnalogueInputParameterId.RESET_GAIN_COMPENSATION, typeof( PRIRORA.SB_32_24.Driver.Construction.ResetGainCompensationDeviceParameterFactory ) },
            { AnalogueInputParameterId.INPUTLEVEL_TRIM_COMPENSATED, typeof( CompensatedGainParameterFactory ) },
            { AnalogueInputParameterId.INPUTLEVEL_TRIM_UNCOMPENSATED, typeof( CompensatingTrimGainParameterFactory ) },
            { AnalogueInputParameterId.RESET_TRIM_GAIN_COMPENSATION, typeof( PRIRORA.SB_32_24.Driver.Construction.ResetGainCompensationDeviceParameterFactory ) },
            { AnalogueInputParameterId.CLEAR_SIGNAL_OVERLOAD, typeof( LatchingFlagDeviceParameter.Factory ) },
            { AnalogueInputParameterId.CLEAR_SIGNAL_OVERLOAD_METER, typeof( LatchingFlagDeviceParameter.Factory ) },
        };

        /// <summary>
        /// An id with no row in this table gets no factory from this lookup.
        /// </summary>
        protected override Dictionary< AnalogueInputParameterId, System.Type > ParameterFactories => factories;
    }
}
