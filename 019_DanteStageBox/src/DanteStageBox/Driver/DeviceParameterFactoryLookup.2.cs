using PRIRORA.DanteStageBox;
using PRIRORA.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Ownership.Control;
using System;
using System.Collections.Generic;

namespace DanteStageBox.Driver
{
    /// <summary>
    /// Factory table for device-level parameters, including the domain ownership macros.
    /// </summary>
    internal class DeviceParameterFactoryLookup : ParameterFactoryLookup<DeviceParameterId>
    {
        /// <summary>
        /// Ids 7 to 9 and 12 to 14 form two matching sets of own-unowned, own-or-take and release
        /// macros. Id 11 appears among the low ids but is only a multi-switch state like 3 and 10,
        /// so the listing order carries no meaning. A duplicate key would throw when the type is
        /// first used.
        /// </summary>
        private static readonly Dictionary<DeviceParameterId, Type> factories = new Dictionary<DeviceParameterId, Type>()
        {
            {(DeviceParameterId) 0, typeof(IntParameterFactory)},
            {(DeviceParameterId) 1, typeof(SwitchParameterFactory)},
            {(DeviceParameterId) 2, typeof(LogicalOrParameterFactory)},
            {(DeviceParameterId) 3, typeof(MultiSwitchStateParameterFactory)},
            {(DeviceParameterId) 11, typeof(MultiSwitchStateParameterFactory)},
            {(DeviceParameterId) 4, typeof(LogicalOrParameterFactory)},
            {(DeviceParameterId) 5, typeof(OwnerNameDeviceParameter.Factory)},
            {(DeviceParameterId) 6, typeof(LocalOwnershipStateDeviceParameter.Factory)},
            {(DeviceParameterId) 7, typeof(OwnAllUnownedDomainsDeviceParameter.Factory)},
            {(DeviceParameterId) 8, typeof(OwnOrTakeAllDomainsDeviceParameter.Factory)},
            {(DeviceParameterId) 9, typeof(ReleaseAllOwnedDomainsDeviceParameter.Factory)},
            {(DeviceParameterId) 10, typeof(MultiSwitchStateParameterFactory)},
            {(DeviceParameterId) 12, typeof(OwnAllUnownedDomainsDeviceParameter.Factory)},
            {(DeviceParameterId) 13, typeof(OwnOrTakeAllDomainsDeviceParameter.Factory)},
            {(DeviceParameterId) 14, typeof(ReleaseAllOwnedDomainsDeviceParameter.Factory)},
            {(DeviceParameterId) 15, typeof(SwitchParameterFactory)},
            {(DeviceParameterId) 16, typeof(ResetDeviceMacroDeviceParameter.Factory)}
        };

        protected override Dictionary<DeviceParameterId, Type> ParameterFactories => factories;
    }
}
