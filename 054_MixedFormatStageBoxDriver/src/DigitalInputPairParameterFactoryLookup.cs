/*
 * Supplies the factory table for a digital input pair, whose single parameter, Value, is built by
 * SwitchParameterFactory. The overridden ParameterFactories property hands the shared static
 * dictionary to the generic ParameterFactoryLookup base.
 */
using System.Collections.Generic;
using PRIRORA.IODevice.Control;
using PRIRORA.MixedFormatStageBox;
using PRIRORA.TempestDante.IODevice.Construction;

namespace MixedFormatStageBox.Driver
{
    internal sealed class DigitalInputPairParameterFactoryLookup : ParameterFactoryLookup<DigitalInputPairParameterId>
    {
        
        /// <summary>
        /// Created once per type and shared by every instance.
        /// </summary>
        private static readonly Dictionary<DigitalInputPairParameterId, System.Type> s_parameterFactories =
            new Dictionary<DigitalInputPairParameterId, System.Type>
                {
                    {DigitalInputPairParameterId.Value, typeof (SwitchParameterFactory)}
                };

        /// <summary>
        /// Parameter Factory Lookup
        /// </summary>
        protected override Dictionary<DigitalInputPairParameterId, System.Type> ParameterFactories
        {
            get {return s_parameterFactories;}
        }
    }
}
