/*
 * Maps each DeviceParameterId of the device as a whole to the factory type for its parameter. The
 * entries cover identify, state readouts, the phantom source, ownership, and the ownership and
 * reset macros. The static map is shared by every instance and is what the ParameterFactories
 * override returns.
 */
using PRIRORA.IODevice.Control;
using PRIRORA.SB_16_12;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Ownership.Control;
using System;
using System.Collections.Generic;

namespace SB_16_12.Driver
{
    internal class AssemblyHelper : ParameterFactoryLookup<DeviceParameterId>
    {
        public AssemblyHelper()
        {
        }

        protected override Dictionary<DeviceParameterId, Type> ParameterFactories => parameterFactories;

        /// <summary>
        /// OwnershipDomains casts the host's parameter for every DeviceParameterId carrying
        /// ChannelOwnershipMacroAttribute to OwnershipMacroDeviceParameter, so any factory listed
        /// here for such an id must build that type or the cast throws. A duplicate key would throw
        /// during type initialization.
        /// </summary>
        private static readonly Dictionary<DeviceParameterId, Type> parameterFactories =
            new Dictionary<DeviceParameterId, Type>
            {
                { DeviceParameterId.Identify, typeof(IntParameterFactory) },
                { DeviceParameterId.IdentifyFlags, typeof(LogicalOrParameterFactory) },
                { DeviceParameterId.GetCrestRcsAndBoostState, typeof(MultiSwitchStateParameterFactory) },
                { DeviceParameterId.GetActivePhantomSource, typeof(LogicalOrParameterFactory) },
                { DeviceParameterId.GetInputModes, typeof(MultiSwitchStateParameterFactory) },
                { DeviceParameterId.OwnerName, typeof(OwnerNameDeviceParameter.Factory) },
                { DeviceParameterId.LocalOwnershipState, typeof(LocalOwnershipStateDeviceParameter.Factory) },
                { DeviceParameterId.OwnAllUnownedDomains, typeof(OwnAllUnownedDomainsDeviceParameter.Factory) },
                { DeviceParameterId.OwnOrTakeAllDomains, typeof(OwnOrTakeAllDomainsDeviceParameter.Factory) },
                { DeviceParameterId.ReleaseAllOwnedDomains, typeof(ReleaseAllOwnedDomainsDeviceParameter.Factory) },
                { DeviceParameterId.SetPhantomSource, typeof(SwitchParameterFactory) },
                { DeviceParameterId.ResetCrestRcsAndBoostState, typeof(ResetDeviceMacroDeviceParameter.Factory) },
            };
    }
}
