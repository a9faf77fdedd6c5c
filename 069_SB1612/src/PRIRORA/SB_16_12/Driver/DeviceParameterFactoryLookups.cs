/*
 * Holds the device-level parameter tables for the plain and compensated boards. Overheat and
 * fan-fail flags go through LogicalOrParameterFactory, and ownership uses the owner-name and
 * local-ownership factories. Only the plain table includes power supply states, the bulk ownership
 * actions and the device reset macro.
 */
using System;
using System.Collections.Generic;
using PRIRORA.IODevice.Control;
using PRIRORA.SB_16_12;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Ownership.Control;

namespace PRIRORA.SB_16_12.Driver
{
    internal class DeviceParameterFactoryLookup : ParameterFactoryLookup<DeviceParameterId>
    {
        /// <summary>
        /// Twelve entries. Both power supply states use MultiSwitchStateParameterFactory. The three
        /// bulk ownership ids each map to the nested Factory of their own device parameter type. A
        /// repeated key would throw when the type is first initialised.
        /// </summary>
        private static readonly Dictionary<DeviceParameterId, Type> map = new Dictionary<DeviceParameterId, Type>
        {
            { DeviceParameterId.DeviceIdAttribute,             typeof(IntParameterFactory) },
            { DeviceParameterId.OverheatFlagAttribute,         typeof(LogicalOrParameterFactory) },
            { DeviceParameterId.PowerSupplyState,              typeof(MultiSwitchStateParameterFactory) },
            { DeviceParameterId.FanFailFlagAttribute,          typeof(LogicalOrParameterFactory) },
            { DeviceParameterId.SecondaryPowerSupplyState,     typeof(MultiSwitchStateParameterFactory) },
            { DeviceParameterId.OwnerAttribute,                typeof(OwnerNameDeviceParameter.Factory) },
            { DeviceParameterId.LocalOwnershipAttribute,       typeof(LocalOwnershipStateDeviceParameter.Factory) },
            { DeviceParameterId.OwnAllUnownedDomains,          typeof(OwnAllUnownedDomainsDeviceParameter.Factory) },
            { DeviceParameterId.OwnOrTakeAllDomains,           typeof(OwnOrTakeAllDomainsDeviceParameter.Factory) },
            { DeviceParameterId.ReleaseAllOwnedDomains,        typeof(ReleaseAllOwnedDomainsDeviceParameter.Factory) },
            { DeviceParameterId.IdentifyAttribute,             typeof(SwitchParameterFactory) },
            { DeviceParameterId.ResetDevice,                   typeof(ResetDeviceMacroDeviceParameter.Factory) },
        };

        protected override Dictionary<DeviceParameterId, Type> ParameterFactories
        {
            get { return map; }
        }
    }

    /// <summary>
    /// Six entries, the same as the plain table minus both power supply states, the three bulk
    /// ownership actions and ResetDevice. An id with no entry here has no factory type in this
    /// table.
    /// </summary>
    internal class CompensatedDeviceParameterFactoryLookup : ParameterFactoryLookup<CompensatedDeviceParameterId>
    {
        private static readonly Dictionary<CompensatedDeviceParameterId, Type> map = new Dictionary<CompensatedDeviceParameterId, Type>
        {
            { CompensatedDeviceParameterId.DeviceIdAttribute,       typeof(IntParameterFactory) },
            { CompensatedDeviceParameterId.OverheatFlagAttribute,   typeof(LogicalOrParameterFactory) },
            { CompensatedDeviceParameterId.FanFailFlagAttribute,    typeof(LogicalOrParameterFactory) },
            { CompensatedDeviceParameterId.OwnerAttribute,          typeof(OwnerNameDeviceParameter.Factory) },
            { CompensatedDeviceParameterId.LocalOwnershipAttribute, typeof(LocalOwnershipStateDeviceParameter.Factory) },
            { CompensatedDeviceParameterId.IdentifyAttribute,       typeof(SwitchParameterFactory) },
        };

        protected override Dictionary<CompensatedDeviceParameterId, Type> ParameterFactories
        {
            get { return map; }
        }
    }
}
