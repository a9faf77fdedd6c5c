/*
 * Maps device-wide parameters, not per-channel ones, to the factory types that build them, for the
 * ParameterFactoryLookup base. Error here uses IntParameterFactory, while the channel tables use a
 * latching flag. ErrorOr is built by LogicalOrParameterFactory. Three ownership actions (own all
 * unowned, own or take all, release all owned) each appear twice: once plain and once with a
 * Device prefix. Both ids in each pair map to the same factory type. The table also covers global
 * mute, owner name, the local ownership flag and the device reset macro.
 */
using System;
using System.Collections.Generic;
using PRIRORA.MixedFormatStageBox;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.IODevice.Control;

namespace MixedFormatStageBox.Driver
{
    /// <summary>
    /// Not sealed, unlike the channel lookups, so a subclass may override ParameterFactories with
    /// its own table.
    /// </summary>
    internal class StubDictionary : ParameterFactoryLookup<DeviceParameterId>
    {
        // Set this table to point to the factories you want to use - you may well need to write one (see TempestDante.IODevice.Construction.*Factory for convenient
        // implementations of the most commonly-needed base types)

        private static readonly Dictionary<DeviceParameterId, Type> parameterFactories =
            new Dictionary<DeviceParameterId, Type>
            {
                { DeviceParameterId.Error, typeof(IntParameterFactory) },
                { DeviceParameterId.ErrorOr, typeof(LogicalOrParameterFactory) },
                { DeviceParameterId.OwnerName, typeof(PRIRORA.TempestDante.IODevice.Ownership.Control.OwnerNameDeviceParameter.Factory) },
                { DeviceParameterId.LocalOwnershipFlag, typeof(PRIRORA.TempestDante.IODevice.Ownership.Control.LocalOwnershipStateDeviceParameter.Factory) },
                { DeviceParameterId.OwnAllUnownedDomains, typeof(PRIRORA.TempestDante.IODevice.Ownership.Control.OwnAllUnownedDomainsDeviceParameter.Factory) },
                { DeviceParameterId.OwnOrTakeAllDomains, typeof(PRIRORA.TempestDante.IODevice.Ownership.Control.OwnOrTakeAllDomainsDeviceParameter.Factory) },
                { DeviceParameterId.ReleaseAllOwnedDomains, typeof(PRIRORA.TempestDante.IODevice.Ownership.Control.ReleaseAllOwnedDomainsDeviceParameter.Factory) }, 
                { DeviceParameterId.DeviceOwnAllUnownedDomains, typeof(PRIRORA.TempestDante.IODevice.Ownership.Control.OwnAllUnownedDomainsDeviceParameter.Factory) },
                { DeviceParameterId.DeviceOwnOrTakeAllDomains, typeof(PRIRORA.TempestDante.IODevice.Ownership.Control.OwnOrTakeAllDomainsDeviceParameter.Factory) },
                { DeviceParameterId.DeviceReleaseAllOwnedDomains, typeof(PRIRORA.TempestDante.IODevice.Ownership.Control.ReleaseAllOwnedDomainsDeviceParameter.Factory) },
                { DeviceParameterId.GlobalMuteSwitch, typeof(SwitchParameterFactory) },
                { DeviceParameterId.DeviceResetMacro, typeof(PRIRORA.TempestDante.IODevice.Control.ResetDeviceMacroDeviceParameter.Factory) }
            };

        // ReSharper disable once ConvertToAutoProperty
        protected override Dictionary<DeviceParameterId, Type> ParameterFactories => parameterFactories;
    }
}
