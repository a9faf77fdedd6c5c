/*
 * Maps each channel-switch input parameter id to the factory type that builds its device
 * parameter. The ParameterFactoryLookup base reads this table through the ParameterFactories
 * override.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using PRIRORA.SB_32_24;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;

namespace SB_32_24.Driver
{
    [UsedImplicitly]
    sealed class ActionConverter : ParameterFactoryLookup< ChannelSwitchInputParameterId >
    {
        /// <summary>
        /// Static, so every instance shares this one table. Both entries are switches built by
        /// SwitchParameterFactory.
        /// </summary>
        static readonly Dictionary< ChannelSwitchInputParameterId, System.Type > factories =
        new Dictionary< ChannelSwitchInputParameterId, System.Type > {
            { ChannelSwitchInputParameterId.SSLNATIVEENABLE, typeof( SwitchParameterFactory ) },
            { ChannelSwitchInputParameterId.AESBNCGROUPING, typeof( SwitchParameterFactory ) },
        };

        protected override Dictionary< ChannelSwitchInputParameterId, System.Type > ParameterFactories => factories;
    }
}
