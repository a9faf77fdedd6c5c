/*
 * Maps each device-wide parameter id to the factory type that builds it, through the static table
 * that ParameterFactories exposes to the base lookup. Channel and GPO ownership use the same three
 * macro factories, so in this table only the id distinguishes a channel macro from a GPO macro.
 * OutlineTable separately selects DeviceParameterId members by ChannelOwnershipMacroAttribute and
 * GpoOwnershipMacroAttribute.
 */
using PRIRORA.DanteStageBox;
using PRIRORA.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Ownership.Control;
using System;
using System.Collections.Generic;

namespace DanteStageBox.Driver
{
    internal class DeviceParameterFactoryLookup : ParameterFactoryLookup<DeviceParameterId>
    {
        /// <summary>
        /// Three bulk actions share MultiSwitchStateParameterFactory: clear-all attention,
        /// recalibrate-all and reset-all gain compensation. Two summary flags share
        /// LogicalOrParameterFactory. Ids must be unique, or initialization throws.
        /// </summary>
        private static readonly Dictionary<DeviceParameterId, Type> factories = new Dictionary<DeviceParameterId, Type>()
        {
            {DeviceParameterId.OperatingLevel, typeof(IntParameterFactory)},
            {DeviceParameterId.AutoPadEnable, typeof(SwitchParameterFactory)},
            {DeviceParameterId.AnySignalClipped, typeof(LogicalOrParameterFactory)},
            {DeviceParameterId.AttentionClearAll, typeof(MultiSwitchStateParameterFactory)},
            {DeviceParameterId.RecalibrateAll, typeof(MultiSwitchStateParameterFactory)},
            {DeviceParameterId.AnyAttentionEngaged, typeof(LogicalOrParameterFactory)},
            {DeviceParameterId.OwnerName, typeof(OwnerNameDeviceParameter.Factory)},
            {DeviceParameterId.LocalOwnership, typeof(LocalOwnershipStateDeviceParameter.Factory)},
            {DeviceParameterId.OwnAllUnownedChannels, typeof(OwnAllUnownedDomainsDeviceParameter.Factory)},
            {DeviceParameterId.OwnOrTakeAllChannels, typeof(OwnOrTakeAllDomainsDeviceParameter.Factory)},
            {DeviceParameterId.ReleaseAllOwnedChannels, typeof(ReleaseAllOwnedDomainsDeviceParameter.Factory)},
            {DeviceParameterId.ResetAllGainCompensation, typeof(MultiSwitchStateParameterFactory)},
            {DeviceParameterId.OwnAllUnownedGpos, typeof(OwnAllUnownedDomainsDeviceParameter.Factory)},
            {DeviceParameterId.OwnOrTakeAllGpos, typeof(OwnOrTakeAllDomainsDeviceParameter.Factory)},
            {DeviceParameterId.ReleaseAllOwnedGpos, typeof(ReleaseAllOwnedDomainsDeviceParameter.Factory)},
            {DeviceParameterId.DeviceProtect, typeof(SwitchParameterFactory)},
            {DeviceParameterId.DeviceReset, typeof(ResetDeviceMacroDeviceParameter.Factory)}
        };

        protected override Dictionary<DeviceParameterId, Type> ParameterFactories => factories;
    }
}
