/*
 * Associates each device-wide parameter identifier with the factory type that builds it. The table
 * is exposed through the overridden ParameterFactories property of the generic
 * ParameterFactoryLookup base. Beside buffer size, mute and a reset-device macro, most of its
 * twelve entries handle ownership. These are the owner name, the local state, a logical-or
 * ownership management value, and the bulk own, take and release actions.
 */
using System;
using System.Collections.Generic;
using PRIRORA.IODevice.Control;
using PRIRORA.MixedFormatStageBox;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Ownership.Control;

namespace MixedFormatStageBox.Driver
{
    internal class DeviceParameterFactoryLookup : ParameterFactoryLookup<DeviceParameterId>
    {
        /// <summary>
        /// The channel and control variants of each bulk action share one factory type; for
        /// example, OwnAllUnownedChannels and OwnAllUnownedControls both map to
        /// OwnAllUnownedDomainsDeviceParameter.Factory. Only the identifier tells the two apart.
        /// </summary>
        private static readonly Dictionary<DeviceParameterId, Type> s_parameterFactories = new Dictionary
            <DeviceParameterId, Type>
            {
                {DeviceParameterId.BufferSize, typeof (IntParameterFactory)},
                {DeviceParameterId.OwnershipManagement, typeof (LogicalOrParameterFactory)},
                {DeviceParameterId.OwnerName, typeof (OwnerNameDeviceParameter.Factory)},
                {DeviceParameterId.LocalOwnershipState, typeof (LocalOwnershipStateDeviceParameter.Factory)},
                {DeviceParameterId.OwnAllUnownedChannels, typeof (OwnAllUnownedDomainsDeviceParameter.Factory)},
                {DeviceParameterId.OwnOrTakeAllChannels, typeof (OwnOrTakeAllDomainsDeviceParameter.Factory)},
                {DeviceParameterId.ReleaseAllOwnedDomains, typeof (ReleaseAllOwnedDomainsDeviceParameter.Factory)},
                {DeviceParameterId.OwnAllUnownedControls, typeof (OwnAllUnownedDomainsDeviceParameter.Factory)},
                {DeviceParameterId.OwnOrTakeAllControls, typeof (OwnOrTakeAllDomainsDeviceParameter.Factory)},
                {DeviceParameterId.ReleaseAllOwnedControls, typeof (ReleaseAllOwnedDomainsDeviceParameter.Factory)},
                {DeviceParameterId.Mute, typeof (SwitchParameterFactory)},
                {DeviceParameterId.ResetDevice, typeof (ResetDeviceMacroDeviceParameter.Factory)}
            };


        /// <summary>
        /// Parameterfactory lookup object
        /// </summary>
        protected override Dictionary<DeviceParameterId, Type> ParameterFactories
        {
            // Returns the shared static table.
            get { return s_parameterFactories; }
        }
    }
}
