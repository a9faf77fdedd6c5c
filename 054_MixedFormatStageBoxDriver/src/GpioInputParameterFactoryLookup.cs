/*
 * Supplies the factory table for a GPIO input, whose only parameter, Value, is built by
 * SwitchParameterFactory. The table is handed to the generic ParameterFactoryLookup base through
 * the overridden ParameterFactories property.
 */
using System.Collections.Generic;
using PRIRORA.IODevice.Control;
using PRIRORA.MixedFormatStageBox;
using PRIRORA.TempestDante.IODevice.Construction;

namespace MixedFormatStageBox.Driver
{
    internal sealed class GpioInputParameterFactoryLookup : ParameterFactoryLookup<GpioInputParameterId>
    {
        
        private static readonly Dictionary<GpioInputParameterId, System.Type> s_parameterFactories =
            new Dictionary<GpioInputParameterId, System.Type>
                {
                    {GpioInputParameterId.Value, typeof (SwitchParameterFactory)}
                };

        /// <summary>
        /// Parameter Factory Lookup
        /// </summary>
        protected override Dictionary<GpioInputParameterId, System.Type> ParameterFactories
        {
            // Returns the static table created once for the type.
            get {return s_parameterFactories;}
        }
    }
}
