/*
 * Maps thirteen device parameter IDs to the factory types that build them, with shared generic
 * factories next to factories nested in specific parameter classes.
 */
using System;
using System.Collections.Generic;
using PRIRORA.IODevice.Control;
using PRIRORA.SB_32_24;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Ownership.Control;
using DeviceIdEnum = PRIRORA.SB_32_24.DeviceParameterId;

namespace SB_32_24.Driver
{
    /// <summary>
    /// Device parameter factory lookup, used to map parameter IDs to glue objects.
    /// </summary>
    class DeviceParameterFactoryLookup : ParameterFactoryLookup<DeviceIdEnum>
    {
        /// <summary>
        /// Several IDs share a factory type: SettingsFail and SettingsOk both use
        /// LogicalOrParameterFactory, and SettingsWarn and SettingsFallback both use
        /// MultiSwitchStateParameterFactory. The map stores types, not instances, and a repeated
        /// key would make the initializer's Add call throw when the type initializes.
        /// </summary>
        static readonly Dictionary<DeviceIdEnum, Type> parameterFactories =
            new Dictionary<DeviceIdEnum, Type>()
            {
                {DeviceIdEnum.SettingsUid, typeof(IntParameterFactory)},
                {DeviceIdEnum.SettingsFail, typeof(LogicalOrParameterFactory)},
                {DeviceIdEnum.SettingsWarn, typeof(MultiSwitchStateParameterFactory)},
                {DeviceIdEnum.SettingsOk, typeof(LogicalOrParameterFactory)},
                {DeviceIdEnum.SettingsFallback, typeof(MultiSwitchStateParameterFactory)},
                {DeviceIdEnum.Owner, typeof(OwnerNameDeviceParameter.Factory)},
                {DeviceIdEnum.Ownership, typeof(LocalOwnershipStateDeviceParameter.Factory)},
                {DeviceIdEnum.OwnAllUnownedDomains, typeof(OwnAllUnownedDomainsDeviceParameter.Factory)},
                {DeviceIdEnum.OwnOrTakeAllDomains, typeof(OwnOrTakeAllDomainsDeviceParameter.Factory)},
                {DeviceIdEnum.ReleaseAllOwnedDomains, typeof(ReleaseAllOwnedDomainsDeviceParameter.Factory)},
                {DeviceIdEnum.SettingsErr, typeof(ComparisonParameterFactory)},
                {DeviceIdEnum.EntryAccess, typeof(SwitchParameterFactory)},
                {DeviceIdEnum.GzipLevel, typeof(ResetDeviceMacroDeviceParameter.Factory)}
            };

        protected override Dictionary<DeviceIdEnum, Type> ParameterFactories
        {
            // Returns the static table itself rather than a copy, so every instance and caller
            // sees the same dictionary.
            get { return parameterFactories; }
        }
    }
}
