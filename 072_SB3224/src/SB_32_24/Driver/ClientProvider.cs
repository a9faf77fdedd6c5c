/*
 * Maps each device-level parameter id to the factory type that creates it. The table is returned
 * by the ParameterFactories override of ParameterFactoryLookup. It is static, so it is built once
 * when the class is first used and shared by every instance. The ownership ids and the reset macro
 * use nested Factory types named through the aliases above, and an id missing from the table has
 * no factory here.
 */
using PRIRORA.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Construction;
using System;
using System.Collections.Generic;
using PRIRORA.SB_32_24;
using OwnerNameFactory = PRIRORA.TempestDante.IODevice.Ownership.Control.OwnerNameDeviceParameter.Factory;
using OwnershipStateFactory = PRIRORA.TempestDante.IODevice.Ownership.Control.LocalOwnershipStateDeviceParameter.Factory;
using OwnAllUnownedDomainsFactory = PRIRORA.TempestDante.IODevice.Ownership.Control.OwnAllUnownedDomainsDeviceParameter.Factory;
using OwnOrTakeAllDomainsFactory = PRIRORA.TempestDante.IODevice.Ownership.Control.OwnOrTakeAllDomainsDeviceParameter.Factory;
using ReleaseAllOwnedDomainsFactory = PRIRORA.TempestDante.IODevice.Ownership.Control.ReleaseAllOwnedDomainsDeviceParameter.Factory;
using ResetDeviceFactory = PRIRORA.TempestDante.IODevice.Control.ResetDeviceMacroDeviceParameter.Factory;

namespace SB_32_24.Driver
{
    internal class ClientProvider : ParameterFactoryLookup<DeviceParameterId>
    {
        /// <summary>
        /// Hands back the static dictionary itself rather than a copy, so a change made through it
        /// would be seen by every instance.
        /// </summary>
        protected override Dictionary<DeviceParameterId, Type> ParameterFactories { get { return currentKeywords; } }
        public ClientProvider() { }
        /// <summary>
        /// Values are Type objects, not factory instances. ErrorSummary and WarningSummary share
        /// LogicalOrParameterFactory, and Identify and Helium share
        /// MultiSwitchStateParameterFactory. Indexer-style initialization means a repeated key
        /// would quietly replace the earlier type instead of throwing.
        /// </summary>
        private static readonly Dictionary<DeviceParameterId, Type> currentKeywords = new Dictionary<DeviceParameterId, Type>()
        {
            [DeviceParameterId.EngineProcessingLoad] = typeof(IntParameterFactory),
            [DeviceParameterId.ErrorSummary] = typeof(LogicalOrParameterFactory),
            [DeviceParameterId.Identify] = typeof(MultiSwitchStateParameterFactory),
            [DeviceParameterId.WarningSummary] = typeof(LogicalOrParameterFactory),
            [DeviceParameterId.Helium] = typeof(MultiSwitchStateParameterFactory),
            [DeviceParameterId.OwnerName] = typeof(OwnerNameFactory),
            [DeviceParameterId.OwnershipState] = typeof(OwnershipStateFactory),
            [DeviceParameterId.OwnAllUnownedDomains] = typeof(OwnAllUnownedDomainsFactory),
            [DeviceParameterId.OwnOrTakeAllDomains] = typeof(OwnOrTakeAllDomainsFactory),
            [DeviceParameterId.ReleaseAllOwnedDomains] = typeof(ReleaseAllOwnedDomainsFactory),
            [DeviceParameterId.Comparison] = typeof(ComparisonParameterFactory),
            [DeviceParameterId.Bite] = typeof(SwitchParameterFactory),
            [DeviceParameterId.ResetDevice] = typeof(ResetDeviceFactory),
        };
    }
}
