/*
 * Maps each plain analogue input parameter id to its factory type, covering the common channel
 * entries, ownership and latch, with no gain or mic control. The map is static, is built once, and
 * is returned by the overridden ParameterFactories property.
 */
using System;
using System.Collections.Generic;

using PRIRORA.IODevice.Control;
using PRIRORA.MixedFormatStageBox;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Ownership.Control;

namespace MixedFormatStageBox.Driver
{
    /// <summary>
    /// Keyed by AnalogueInputParameterId values, while inputs with line gain or a mic preamp use
    /// their own enums and lookups.
    /// </summary>
    internal sealed class StreamSite : ParameterFactoryLookup<AnalogueInputParameterId>
    {
        #region Static Fields

        /// <summary>
        /// Nine entries. Latch uses the LatchingFlagDeviceParameter factory, and the two ownership
        /// ids use the owner name and local ownership state factories, the same types the other
        /// input maps use. Add throws on a repeated key, so a duplicate here stops the type from
        /// initializing.
        /// </summary>
        private static readonly Dictionary<AnalogueInputParameterId, Type> parameterFactories = new Dictionary<AnalogueInputParameterId, Type>
                                                             {
                                                                 { AnalogueInputParameterId.ChannelName, typeof(StringParameterFactory) },
                                                                 { AnalogueInputParameterId.ChannelLabel, typeof(StringParameterFactory) },
                                                                 { AnalogueInputParameterId.ResetChannelLabel, typeof(ResetLabelMacroDeviceParameter.Factory) },
                                                                 { AnalogueInputParameterId.ChannelMeter, typeof(MeterSlotParameterFactory) },
                                                                 { AnalogueInputParameterId.OverloadFlag, typeof(SignalOverloadFlagParameterFactory) },
                                                                 { AnalogueInputParameterId.Mute, typeof(SwitchParameterFactory) },
                                                                 { AnalogueInputParameterId.OwnerName, typeof(OwnerNameDeviceParameter.Factory) },
                                                                 { AnalogueInputParameterId.IAmOwner, typeof(LocalOwnershipStateDeviceParameter.Factory) },
                                                                 { AnalogueInputParameterId.Latch, typeof(LatchingFlagDeviceParameter.Factory) }
                                                             };

        #endregion

        #region Instance Properties

        protected override Dictionary<AnalogueInputParameterId, Type> ParameterFactories
        {
            get { return parameterFactories; }
        }

        #endregion
    }
}
