/*
 * Maps each digital input parameter id to its factory type: name, label, label reset, meter,
 * overload flag, mute and the two ownership ids. The static map is built once and handed out by
 * the overridden ParameterFactories property.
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
    /// Keyed by DigitalInputParameterId values, which are separate from the digital input pair ids
    /// handled by their own lookup.
    /// </summary>
    internal sealed class ReferenceResolver : ParameterFactoryLookup<DigitalInputParameterId>
    {
        #region Static Fields

        /// <summary>
        /// Eight entries: the six common channel ones plus owner name and IAmOwner, without the
        /// latch entry that the analogue input map has. A repeated key would make the initializer's
        /// Add throw during type initialization.
        /// </summary>
        private static readonly Dictionary<DigitalInputParameterId, Type> parameterFactories = new Dictionary<DigitalInputParameterId, Type>
                                                             {
                                                                 { DigitalInputParameterId.ChannelName, typeof(StringParameterFactory) },
                                                                 { DigitalInputParameterId.ChannelLabel, typeof(StringParameterFactory) },
                                                                 { DigitalInputParameterId.ResetChannelLabel, typeof(ResetLabelMacroDeviceParameter.Factory) },
                                                                 { DigitalInputParameterId.ChannelMeter, typeof(MeterSlotParameterFactory) },
                                                                 { DigitalInputParameterId.OverloadFlag, typeof(SignalOverloadFlagParameterFactory) },
                                                                 { DigitalInputParameterId.Mute, typeof(SwitchParameterFactory) },
                                                                 { DigitalInputParameterId.OwnerName, typeof(OwnerNameDeviceParameter.Factory) },
                                                                 { DigitalInputParameterId.IAmOwner, typeof(LocalOwnershipStateDeviceParameter.Factory) }
                                                             };

        #endregion

        #region Instance Properties

        /// <summary>
        /// Returns the same static map for every instance.
        /// </summary>
        protected override Dictionary<DigitalInputParameterId, Type> ParameterFactories
        {
            get { return parameterFactories; }
        }

        #endregion
    }
}
