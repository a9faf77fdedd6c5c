/*
 * Supplies the factory type for each digital input parameter id from a static lookup table
 * returned by the ParameterFactories override. Name and Label both resolve to
 * StringParameterFactory. The reset-label and ownership entries use nested factory types named by
 * the aliases above.
 */
using PRIRORA.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Construction;
using System;
using System.Collections.Generic;
using PRIRORA.SB_32_24;
using ResetLabelFactory = PRIRORA.TempestDante.IODevice.Control.ResetLabelMacroDeviceParameter.Factory;
using OwnerNameFactory = PRIRORA.TempestDante.IODevice.Ownership.Control.OwnerNameDeviceParameter.Factory;
using OwnershipStateFactory = PRIRORA.TempestDante.IODevice.Ownership.Control.LocalOwnershipStateDeviceParameter.Factory;

namespace SB_32_24.Driver
{
    internal sealed class DatabaseContext : ParameterFactoryLookup<DigitalInputParameterId>
    {
        protected override Dictionary<DigitalInputParameterId, Type> ParameterFactories { get { return currentKeywords; } }
        public DatabaseContext() { }
        /// <summary>
        /// Built once at type initialization. Because the entries are set through the indexer, a
        /// duplicated id would keep the last type listed rather than fail.
        /// </summary>
        private static readonly Dictionary<DigitalInputParameterId, Type> currentKeywords = new Dictionary<DigitalInputParameterId, Type>()
        {
            [DigitalInputParameterId.Name] = typeof(StringParameterFactory),
            [DigitalInputParameterId.Label] = typeof(StringParameterFactory),
            [DigitalInputParameterId.ResetLabel] = typeof(ResetLabelFactory),
            [DigitalInputParameterId.Meter] = typeof(MeterSlotParameterFactory),
            [DigitalInputParameterId.SignalOverloadFlag] = typeof(SignalOverloadFlagParameterFactory),
            [DigitalInputParameterId.LedSwitchState] = typeof(SwitchParameterFactory),
            [DigitalInputParameterId.OwnerName] = typeof(OwnerNameFactory),
            [DigitalInputParameterId.OwnershipState] = typeof(OwnershipStateFactory),
        };
    }
}
