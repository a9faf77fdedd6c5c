/*
 * Factory table for analogue output parameters, keyed through the Name alias for
 * AnalogueOutputParameterId. Its entries cover names, label reset, peak meter, overload flag and
 * power save.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using PRIRORA.SB_32_24;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;

namespace SB_32_24.Driver
{
    using Name = AnalogueOutputParameterId;
    [UsedImplicitly]
    sealed class DialogEventArgs : ParameterFactoryLookup< Name >
    {
        /// <summary>
        /// Outputs have no gain, mode, polarity, ownership or overload-clear rows here. Those ids
        /// get no factory from this lookup, even though the analogue input table in
        /// AspectSerializer has them.
        /// </summary>
        static readonly Dictionary< Name, System.Type > factories =
        new Dictionary< Name, System.Type > {
            { AnalogueOutputParameterId.CHANNELNAME, typeof( StringParameterFactory ) },
            { AnalogueOutputParameterId.CHANNELNAME_ACTIVE, typeof( StringParameterFactory ) },
            { AnalogueOutputParameterId.RESET_LABELS, typeof( ResetLabelMacroDeviceParameter.Factory ) },
            { AnalogueOutputParameterId.PEAK_METER, typeof( MeterSlotParameterFactory ) },
            { AnalogueOutputParameterId.METERING_SIGNAL_OVERLOAD, typeof( SignalOverloadFlagParameterFactory ) },
            { AnalogueOutputParameterId.POWERSAV, typeof( SwitchParameterFactory ) },
        };

        protected override Dictionary< Name, System.Type > ParameterFactories => factories;
    }
}
