/*
 * Maps each parameter of a digital input to the factory type that builds it. The
 * ParameterFactoryLookup base reads the table through the ParameterFactories override.
 */
using System;
using System.Collections.Generic;
using PRIRORA.MixedFormatStageBox;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Ownership.Control;
using PRIRORA.IODevice.Control;

namespace MixedFormatStageBox.Driver
{
    internal sealed class StubSerializer : ParameterFactoryLookup<DigitalInputParameterId>
                
    {
        /// <summary>
        /// Eight entries: MenuLayout's analogue input set without Error. It keeps the naming,
        /// metering, overload and mute entries plus the two ownership entries. There is no gain or
        /// other input-stage control, so nothing here needs a gain factory. Static, so every
        /// instance shares one table.
        /// </summary>
        private static readonly Dictionary<DigitalInputParameterId, Type> parameterFactories =
            new Dictionary<DigitalInputParameterId, Type>
            {
                { DigitalInputParameterId.Name,                 typeof(StringParameterFactory) },
                { DigitalInputParameterId.Label,                typeof(StringParameterFactory) },
                { DigitalInputParameterId.ResetLabel,           typeof(ResetLabelMacroDeviceParameter.Factory) },
                { DigitalInputParameterId.MeterSlot,            typeof(MeterSlotParameterFactory) },
                { DigitalInputParameterId.OverloadFlag,         typeof(SignalOverloadFlagParameterFactory) },
                { DigitalInputParameterId.MuteSwitch,           typeof(SwitchParameterFactory)},
                { DigitalInputParameterId.OwnerName,            typeof(OwnerNameDeviceParameter.Factory)},
                { DigitalInputParameterId.LocalOwnershipFlag,   typeof(LocalOwnershipStateDeviceParameter.Factory) }
            };
        
        /// <summary>
        /// Returns the shared static table.
        /// </summary>
        protected override Dictionary<DigitalInputParameterId, Type> ParameterFactories => parameterFactories;
    }
}
