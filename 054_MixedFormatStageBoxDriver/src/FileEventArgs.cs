/*
 * Maps the parameters of a GPIO input to their factory types for the ParameterFactoryLookup base,
 * through the ParameterFactories override.
 */
using System;
using System.Collections.Generic;
using PRIRORA.MixedFormatStageBox;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.IODevice.Control;

namespace MixedFormatStageBox.Driver
{
    internal sealed class FileEventArgs : ParameterFactoryLookup<GpioInputParameterId>
                
    {
        /// <summary>
        /// Has a single entry: the strobe switch, built as a plain switch. No other
        /// GpioInputParameterId has a factory here.
        /// </summary>
        private static readonly Dictionary<GpioInputParameterId, Type> parameterFactories =
            new Dictionary<GpioInputParameterId, Type>
            {
                { GpioInputParameterId.StrobeSwitch,                    typeof(SwitchParameterFactory) }
            };
        
        protected override Dictionary<GpioInputParameterId, Type> ParameterFactories => parameterFactories;
    }
}
