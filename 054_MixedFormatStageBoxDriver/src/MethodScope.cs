/*
 * Maps the single digital input pair parameter id, RoutingSelect, to the switch factory, in a
 * static map returned by the overridden ParameterFactories property.
 */
using System;
using System.Collections.Generic;

using PRIRORA.IODevice.Control;
using PRIRORA.MixedFormatStageBox;
using PRIRORA.TempestDante.IODevice.Construction;

namespace MixedFormatStageBox.Driver
{
    internal sealed class MethodScope : ParameterFactoryLookup<DigitalInputPairParameterId>
    {
        #region Static Fields

        /// <summary>
        /// Holds one entry only. Any further id for the pair needs its own line here, and a
        /// repeated key would throw at type initialization.
        /// </summary>
        private static readonly Dictionary<DigitalInputPairParameterId, Type> parameterFactories = new Dictionary<DigitalInputPairParameterId, Type>
                                                             {
                                                                 { DigitalInputPairParameterId.RoutingSelect, typeof(SwitchParameterFactory) }
                                                             };

        #endregion

        #region Instance Properties

        protected override Dictionary<DigitalInputPairParameterId, Type> ParameterFactories
        {
            get { return parameterFactories; }
        }

        #endregion
    }
}
