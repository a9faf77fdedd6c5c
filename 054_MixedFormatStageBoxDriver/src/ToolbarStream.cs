/*
 * Maps the parameters of a digital input pair to factory types for the ParameterFactoryLookup
 * base.
 */
using System;
using System.Collections.Generic;
using PRIRORA.MixedFormatStageBox;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.IODevice.Control;

namespace MixedFormatStageBox.Driver
{
    internal sealed class ToolbarStream : ParameterFactoryLookup<DigitalInputPairParameterId>
                
    {
        /// <summary>
        /// The only entry is OddMuteSwitch, built as a plain switch. No other pair parameter id has
        /// a factory in this table.
        /// </summary>
        private static readonly Dictionary<DigitalInputPairParameterId, Type> parameterFactories =
            new Dictionary<DigitalInputPairParameterId, Type>
            {
                { DigitalInputPairParameterId.OddMuteSwitch,                    typeof(SwitchParameterFactory) }
            };
        
        /// <summary>
        /// Returns the shared static table.
        /// </summary>
        protected override Dictionary<DigitalInputPairParameterId, Type> ParameterFactories => parameterFactories;
    }
}
