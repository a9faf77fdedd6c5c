/*
 * Maps each whole-device parameter id of the stage box to the Type of the factory that builds it,
 * and hands this static table to ParameterFactoryLookup through ParameterFactories. The table
 * covers channel count, phantom power, AES formats, overload summaries, domain ownership actions,
 * a compensating trim toggle and a factory-default macro.
 */
namespace PRIRORA.DanteStageBox.Driver
{
    using System;
    using IODevice.Control;
    using TempestDante.IODevice.Construction;
    using TempestDante.IODevice.Control;
    using TempestDante.IODevice.Ownership.Control;

    internal class DeviceParameterFactoryLookup : ParameterFactoryLookup<DeviceParameterId>
    {
        /// <summary>
        /// Returns the shared static table itself, so every instance sees the same mappings unless
        /// a subclass overrides this property.
        /// </summary>
        protected override System.Collections.Generic.Dictionary<DeviceParameterId, Type> ParameterFactories
        {
            get { return DeviceParameterFactoryLookup.Factories; }
        }

        /// <summary>
        /// The three AES format ids share MultiSwitchStateParameterFactory, and both summary
        /// overload ids share LogicalOrParameterFactory. The collection initializer calls Add, so
        /// each id may be listed only once; a repeat throws when the class is first initialized.
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<DeviceParameterId, Type> Factories = new System.Collections.Generic.Dictionary<DeviceParameterId, Type>
        {
            { DeviceParameterId.AnalogueInputChannelCount, typeof(IntParameterFactory) },
            { DeviceParameterId.AnalogueInputs48V, typeof(SwitchParameterFactory) },
            { DeviceParameterId.SummaryAIChannelOverload, typeof(LogicalOrParameterFactory) },
            { DeviceParameterId.AESDigitalOutputFormat, typeof(MultiSwitchStateParameterFactory) },
            { DeviceParameterId.AESDigitalInputFormat, typeof(MultiSwitchStateParameterFactory)},
            { DeviceParameterId.SummaryAnalogueOutputSignalOverload, typeof(LogicalOrParameterFactory) },
            { DeviceParameterId.OwnerName, typeof(OwnerNameDeviceParameter.Factory) },
            { DeviceParameterId.LocalOwnershipState, typeof(LocalOwnershipStateDeviceParameter.Factory) },
            { DeviceParameterId.OwnAllUnownedDomains, typeof(OwnAllUnownedDomainsDeviceParameter.Factory) },
            { DeviceParameterId.OwnOrTakeAllDomains, typeof(OwnOrTakeAllDomainsDeviceParameter.Factory) },
            { DeviceParameterId.ReleaseAllOwnedDomains, typeof(ReleaseAllOwnedDomainsDeviceParameter.Factory) },
            { DeviceParameterId.AESDigitalOutputFormatAndPreemphasis, typeof(MultiSwitchStateParameterFactory) },
            { DeviceParameterId.OwnersOfDevice, typeof(OwnAllUnownedDomainsDeviceParameter.Factory) },
            { DeviceParameterId.DevicesOwned, typeof(OwnOrTakeAllDomainsDeviceParameter.Factory) },
            { DeviceParameterId.ReleaseOwnedDevices, typeof(ReleaseAllOwnedDomainsDeviceParameter.Factory) },
            { DeviceParameterId.AnalogueInputCompensatingTrimToggle , typeof(SwitchParameterFactory)},
            { DeviceParameterId.FactoryDefault , typeof(ResetDeviceMacroDeviceParameter.Factory)},
        };
    }
}
