/*
 * Maps each digital output parameter id to its factory type: name and label as strings, label
 * reset, meter slot, overload flag and mute as a switch. The map is static, is built once, and is
 * handed out by the overridden ParameterFactories property.
 */
using System;
using System.Collections.Generic;

using PRIRORA.IODevice.Control;
using PRIRORA.MixedFormatStageBox;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;

namespace MixedFormatStageBox.Driver
{
    internal sealed class BuilderConverter : ParameterFactoryLookup<DigitalOutputParameterId>
    {
        #region Static Fields

        /// <summary>
        /// Six entries, the same set the analogue output map uses, with no ownership or latch
        /// entries. Each key may appear once, since a repeated key would make the initializer's Add
        /// throw during type initialization.
        /// </summary>
        private static readonly Dictionary<DigitalOutputParameterId, Type> parameterFactories = new Dictionary<DigitalOutputParameterId, Type>
                                                             {
                                                                 { DigitalOutputParameterId.ChannelName, typeof(StringParameterFactory) },
                                                                 { DigitalOutputParameterId.ChannelLabel, typeof(StringParameterFactory) },
                                                                 { DigitalOutputParameterId.ResetChannelLabel, typeof(ResetLabelMacroDeviceParameter.Factory) },
                                                                 { DigitalOutputParameterId.ChannelMeter, typeof(MeterSlotParameterFactory) },
                                                                 { DigitalOutputParameterId.OverloadFlag, typeof(SignalOverloadFlagParameterFactory) },
                                                                 { DigitalOutputParameterId.Mute, typeof(SwitchParameterFactory) }
                                                             };

        #endregion

        #region Instance Properties

        /// <summary>
        /// Returns the one shared static instance on every call.
        /// </summary>
        protected override Dictionary<DigitalOutputParameterId, Type> ParameterFactories
        {
            get { return parameterFactories; }
        }

        #endregion
    }
}
