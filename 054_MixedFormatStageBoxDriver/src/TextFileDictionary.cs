/*
 * Maps each analogue output parameter id to its factory type: name and label as strings, label
 * reset, meter slot, overload flag and mute as a switch. The static map is built once and returned
 * by the overridden ParameterFactories property.
 */
using System;
using System.Collections.Generic;

using PRIRORA.IODevice.Control;
using PRIRORA.MixedFormatStageBox;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;

namespace MixedFormatStageBox.Driver
{
    internal sealed class TextFileDictionary : ParameterFactoryLookup<AnalogueOutputParameterId>
    {
        #region Static Fields

        /// <summary>
        /// Six entries with no ownership or latch entries, matching the digital output map. A
        /// repeated key would make the initializer throw during type initialization, and the class
        /// could not then be used.
        /// </summary>
        private static readonly Dictionary<AnalogueOutputParameterId, Type> parameterFactories = new Dictionary<AnalogueOutputParameterId, Type>
                                                             {
                                                                 { AnalogueOutputParameterId.ChannelName, typeof(StringParameterFactory) },
                                                                 { AnalogueOutputParameterId.ChannelLabel, typeof(StringParameterFactory) },
                                                                 { AnalogueOutputParameterId.ResetChannelLabel, typeof(ResetLabelMacroDeviceParameter.Factory) },
                                                                 { AnalogueOutputParameterId.ChannelMeter, typeof(MeterSlotParameterFactory) },
                                                                 { AnalogueOutputParameterId.OverloadFlag, typeof(SignalOverloadFlagParameterFactory) },
                                                                 { AnalogueOutputParameterId.Mute, typeof(SwitchParameterFactory) }
                                                             };

        #endregion

        #region Instance Properties

        /// <summary>
        /// Returns the shared static instance, not a copy, so every instance reads the same six
        /// entries.
        /// </summary>
        protected override Dictionary<AnalogueOutputParameterId, Type> ParameterFactories
        {
            get { return parameterFactories; }
        }

        #endregion
    }
}
