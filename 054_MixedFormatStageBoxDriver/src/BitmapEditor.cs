/*
 * Maps each device-level parameter id to the factory type that handles it, covering the status
 * flag, the GPIA cue and ownership controls, identify mode and the reset of all channel labels.
 * The map is static, so it is built once when the type is first used, and every instance returns
 * that same map through the overridden ParameterFactories property.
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
    /// <summary>
    /// Keyed by DeviceParameterId, while each of the other lookup classes in this driver is keyed
    /// by its own parameter id enum.
    /// </summary>
    internal class BitmapEditor : ParameterFactoryLookup<DeviceParameterId>
    {
        #region Static Fields

        /// <summary>
        /// The collection initializer calls Add for each pair, so listing a key twice would throw
        /// while the type initializes and the class could not be used. Several ids share a factory
        /// type: GpiaZero and GpiaOne use the same three ownership factories for own empty, own or
        /// take and release, while only GpiaZero also has cue, owner name and IAmOwner entries.
        /// </summary>
        private static readonly Dictionary<DeviceParameterId, Type> parameterFactories = new Dictionary<DeviceParameterId, Type>
                                                             {
                                                                 { DeviceParameterId.DeviceStatusFlag, typeof(IntParameterFactory) },
                                                                 { DeviceParameterId.GpiaZeroCue, typeof(LogicalOrParameterFactory) },
                                                                 { DeviceParameterId.GpiaZeroOwnerName, typeof(OwnerNameDeviceParameter.Factory) },
                                                                 { DeviceParameterId.GpiaZeroIAmOwner, typeof(LocalOwnershipStateDeviceParameter.Factory) },
                                                                 { DeviceParameterId.GpiaZeroOwnEmpty, typeof(OwnAllUnownedDomainsDeviceParameter.Factory) },
                                                                 { DeviceParameterId.GpiaZeroOwnTake, typeof(OwnOrTakeAllDomainsDeviceParameter.Factory) },
                                                                 { DeviceParameterId.GpiaZeroRelease, typeof(ReleaseAllOwnedDomainsDeviceParameter.Factory) },
                                                                 { DeviceParameterId.GpiaOneOwnEmpty, typeof(OwnAllUnownedDomainsDeviceParameter.Factory) },
                                                                 { DeviceParameterId.GpiaOneOwnTake, typeof(OwnOrTakeAllDomainsDeviceParameter.Factory) },
                                                                 { DeviceParameterId.GpiaOneRelease, typeof(ReleaseAllOwnedDomainsDeviceParameter.Factory) },
                                                                 { DeviceParameterId.IdentifyMode, typeof(SwitchParameterFactory) },
                                                                 { DeviceParameterId.ResetAllChannelLabels, typeof(ResetDeviceMacroDeviceParameter.Factory) }
                                                             };

        #endregion

        #region Instance Properties

        /// <summary>
        /// Returns the shared static map itself, not a copy, so all instances read the same
        /// entries.
        /// </summary>
        protected override Dictionary<DeviceParameterId, Type> ParameterFactories
        {
            get { return parameterFactories; }
        }

        #endregion
    }
}
