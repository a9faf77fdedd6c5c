using System;
using System.Collections.Generic;
using PRIRORA.IODevice.Control;
using PRIRORA.SB_32_24;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Ownership.Control;

namespace SB_32_24.Driver
{
    // specialized class to enable factory lookup by ID
    internal class DeviceParameterFactoryLookup : ParameterFactoryLookup<DeviceParameterId>
    {
        // dictionary to associate each ParameterId with the
        // corresponding parameter type
        private static readonly Dictionary<DeviceParameterId, Type> parameterFactories =
            new Dictionary<DeviceParameterId, Type>
            {
                {DeviceParameterId.DigitalInputCount, typeof (IntParameterFactory)},
                {DeviceParameterId.AnySignalOverload, typeof (LogicalOrParameterFactory)},
                {DeviceParameterId.ClearAllAttention, typeof (MultiSwitchStateParameterFactory)},
                {DeviceParameterId.AnyAttention, typeof (LogicalOrParameterFactory)},
                {DeviceParameterId.GainCompensationDirectionSelect, typeof (MultiSwitchStateParameterFactory)},
                {DeviceParameterId.OwnerName, typeof (OwnerNameDeviceParameter.Factory)},
                {DeviceParameterId.OwnerState, typeof (LocalOwnershipStateDeviceParameter.Factory)},
                {DeviceParameterId.OwnAllUnownedDomains, typeof (OwnAllUnownedDomainsDeviceParameter.Factory)},
                {DeviceParameterId.OwnOrTakeAllDomains, typeof (OwnOrTakeAllDomainsDeviceParameter.Factory)},
                {DeviceParameterId.ReleaseAllOwnedDomains, typeof (ReleaseAllOwnedDomainsDeviceParameter.Factory)},
                {DeviceParameterId.SamplingRate, typeof (ComparisonParameterFactory)},
                {DeviceParameterId.RemoteMute, typeof (SwitchParameterFactory)},
                {DeviceParameterId.ResetAllLabels, typeof (ResetDeviceMacroDeviceParameter.Factory)}
            };


        /// <summary>
        /// The table is static, so every lookup instance shares one map and nothing here copies or
        /// changes it. Each key appears once, since a duplicate key in the initializer throws when
        /// the type first loads. An id that is not listed has no factory in this map. AnySignalOverload
        /// and AnyAttention both use the logical-OR factory, and ClearAllAttention and
        /// GainCompensationDirectionSelect share the multi-switch factory.
        /// </summary>
        protected override Dictionary<DeviceParameterId, Type> ParameterFactories
        {
            // Returns the shared static map rather than a new one, so any change made through it
            // reaches every instance.
            get { return parameterFactories; }
        }
    }
}
