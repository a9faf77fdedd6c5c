/*
 * Maps the single GPIO input parameter id, LogicState, to the switch factory; the static map is
 * built once and returned by the overridden ParameterFactories property.
 */
using System;
using System.Collections.Generic;

using PRIRORA.IODevice.Control;
using PRIRORA.MixedFormatStageBox;
using PRIRORA.TempestDante.IODevice.Construction;

namespace MixedFormatStageBox.Driver
{
    internal sealed class PluginInvoker : ParameterFactoryLookup<GpioInputParameterId>
    {
        #region Static Fields

        /// <summary>
        /// GPIO inputs carry no ownership entries, unlike the GPIO output map, which adds owner
        /// name and IAmOwner.
        /// </summary>
        private static readonly Dictionary<GpioInputParameterId, Type> parameterFactories = new Dictionary<GpioInputParameterId, Type>
                                                             {
                                                                 { GpioInputParameterId.LogicState, typeof(SwitchParameterFactory) }
                                                             };

        #endregion

        #region Instance Properties

        protected override Dictionary<GpioInputParameterId, Type> ParameterFactories
        {
            get { return parameterFactories; }
        }

        #endregion
    }
}
