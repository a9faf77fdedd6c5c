/*
 * Maps digital output parameter ids to factory types through a static table exposed by the
 * ParameterFactories override. Its six entries match the first six of the digital input table, and
 * it lists no ownership factories.
 */
using PRIRORA.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control.ResetLabelMacroDeviceParameter;
using System;
using System.Collections.Generic;
using PRIRORA.SB_32_24;

namespace SB_32_24.Driver
{
    internal sealed class XmlFileResolver : ParameterFactoryLookup<DigitalOutputParameterId>
    {
        protected override Dictionary<DigitalOutputParameterId, Type> ParameterFactories { get { return currentKeywords; } }
        public XmlFileResolver() { }
        /// <summary>
        /// Factory here resolves through the ResetLabelMacroDeviceParameter namespace import above,
        /// not through an alias as in the other tables. Every instance shares this dictionary,
        /// which is built once.
        /// </summary>
        private static readonly Dictionary<DigitalOutputParameterId, Type> currentKeywords = new Dictionary<DigitalOutputParameterId, Type>()
        {
            [DigitalOutputParameterId.Name] = typeof(StringParameterFactory),
            [DigitalOutputParameterId.Label] = typeof(StringParameterFactory),
            [DigitalOutputParameterId.ResetLabel] = typeof(Factory),
            [DigitalOutputParameterId.Meter] = typeof(MeterSlotParameterFactory),
            [DigitalOutputParameterId.SignalOverloadFlag] = typeof(SignalOverloadFlagParameterFactory),
            [DigitalOutputParameterId.LedSwitchState] = typeof(SwitchParameterFactory),
        };
    }
}
