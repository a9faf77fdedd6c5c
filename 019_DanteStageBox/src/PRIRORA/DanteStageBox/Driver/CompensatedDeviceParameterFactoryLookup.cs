/*
 * Maps each device-wide parameter id of a compensated stage box to the Type of the factory that
 * builds it. One static dictionary is returned through the ParameterFactories override of
 * ParameterFactoryLookup. Unlike the channel lookups, the class is not sealed.
 */
namespace PRIRORA.DanteStageBox.Driver
{
    using System;
    using IODevice.Control;
    using TempestDante.IODevice.Construction;
    using TempestDante.IODevice.Ownership.Control;

    internal class CompensatedDeviceParameterFactoryLookup : ParameterFactoryLookup<CompensatedDeviceParameterId>
    {
        protected override System.Collections.Generic.Dictionary<CompensatedDeviceParameterId, Type> ParameterFactories
        {
            get { return CompensatedDeviceParameterFactoryLookup.Factories; }
        }

        /// <summary>
        /// Both summary overload ids share LogicalOrParameterFactory. A repeated key here would
        /// make Add throw during type initialization, which fails every later use of the class.
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<CompensatedDeviceParameterId, Type> Factories = new System.Collections.Generic.Dictionary<CompensatedDeviceParameterId, Type>
        {
            { CompensatedDeviceParameterId.AnalogueInputChannelCount, typeof(IntParameterFactory) },
            { CompensatedDeviceParameterId.AnalogueInputsTo48V, typeof(SwitchParameterFactory) },
            { CompensatedDeviceParameterId.SummaryInputSignalOverload, typeof(LogicalOrParameterFactory) },
            { CompensatedDeviceParameterId.SummaryOutputSignalOverload, typeof(LogicalOrParameterFactory) },
            { CompensatedDeviceParameterId.OwnerName, typeof(OwnerNameDeviceParameter.Factory) },
            { CompensatedDeviceParameterId.LocalOwnershipState, typeof(LocalOwnershipStateDeviceParameter.Factory) },
            { CompensatedDeviceParameterId.VeritasGeneralSettingsNaturalPolarity , typeof(SwitchParameterFactory) },
        };
    }
}
