/*
 * Maps device-level parameter ids to their factory types for the ParameterFactoryLookup base.
 * SIGNAL_OVERLOAD and ANY_CHANNEL_MODE_CHANGE are built by LogicalOrParameterFactory as aggregate
 * parameters. The other entries are a count, owner name, local ownership state and a mains power
 * switch.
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
    class ConnectionLayout : ParameterFactoryLookup<CompensatedDeviceParameterId>
    {
        /// <summary>
        /// Unlike the other tables, this class is not sealed. CHANNELSWITCHCOUNT uses a plain
        /// IntParameterFactory, and MAINSPOWER is an ordinary switch.
        /// </summary>
        static readonly Dictionary< CompensatedDeviceParameterId, System.Type > factories =
        new Dictionary< CompensatedDeviceParameterId, System.Type > {
            { CompensatedDeviceParameterId.CHANNELSWITCHCOUNT, typeof( IntParameterFactory ) },
            { CompensatedDeviceParameterId.SIGNAL_OVERLOAD, typeof( LogicalOrParameterFactory ) },
            { CompensatedDeviceParameterId.ANY_CHANNEL_MODE_CHANGE, typeof( LogicalOrParameterFactory ) },
            { CompensatedDeviceParameterId.OWNER_NAME, typeof( OwnerNameDeviceParameter.Factory ) },
            { CompensatedDeviceParameterId.OWNERSHIP_LOCAL_CLIENT, typeof( LocalOwnershipStateDeviceParameter.Factory ) },
            { CompensatedDeviceParameterId.MAINSPOWER, typeof( SwitchParameterFactory ) },
        };

        protected override Dictionary< CompensatedDeviceParameterId, System.Type > ParameterFactories => factories;
    }
}
