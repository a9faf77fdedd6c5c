/*
 * Maps each CompensatedDeviceParameterId to the factory type that builds its device-level
 * parameter. The map is a static field, so every ActivatorDictionary instance returns the same
 * dictionary.
 */
using PRIRORA.IODevice.Control;
using PRIRORA.SB_16_12;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Ownership.Control;
using System;
using System.Collections.Generic;

namespace SB_16_12.Driver
{
    internal class ActivatorDictionary : ParameterFactoryLookup<CompensatedDeviceParameterId>
    {
        public ActivatorDictionary()
        {
        }

        protected override Dictionary<CompensatedDeviceParameterId, Type> ParameterFactories => parameterFactories;

        /// <summary>
        /// Unlike AssemblyHelper, this map builds GetCrestRcsAndBoostState with
        /// LogicalOrParameterFactory rather than MultiSwitchStateParameterFactory. A repeated key
        /// in this initializer would throw when the type is initialized.
        /// </summary>
        private static readonly Dictionary<CompensatedDeviceParameterId, Type> parameterFactories =
            new Dictionary<CompensatedDeviceParameterId, Type>
            {
                { CompensatedDeviceParameterId.Identify, typeof(IntParameterFactory) },
                { CompensatedDeviceParameterId.IdentifyFlags, typeof(LogicalOrParameterFactory) },
                { CompensatedDeviceParameterId.GetCrestRcsAndBoostState, typeof(LogicalOrParameterFactory) },
                { CompensatedDeviceParameterId.OwnerName, typeof(OwnerNameDeviceParameter.Factory) },
                { CompensatedDeviceParameterId.LocalOwnershipState, typeof(LocalOwnershipStateDeviceParameter.Factory) },
                { CompensatedDeviceParameterId.SetPhantomSource, typeof(SwitchParameterFactory) },
            };
    }
}
