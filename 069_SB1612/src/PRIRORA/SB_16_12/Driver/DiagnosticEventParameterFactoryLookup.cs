/*
 * Gives each diagnostic event one parameter, its event count, built by
 * EventCountDeviceParameter.Factory.
 */
using System;
using System.Collections.Generic;
using PRIRORA.IODevice.Control;
using PRIRORA.SB_16_12;
using PRIRORA.TempestDante.IODevice.Control;

namespace PRIRORA.SB_16_12.Driver
{
    internal sealed class DiagnosticEventParameterFactoryLookup : ParameterFactoryLookup<DiagnosticEventParameterId>
    {
        /// <summary>
        /// EventCount is the only key in this table.
        /// </summary>
        private static readonly Dictionary<DiagnosticEventParameterId, Type> map = new Dictionary<DiagnosticEventParameterId, Type>
        {
            { DiagnosticEventParameterId.EventCount, typeof(EventCountDeviceParameter.Factory) },
        };

        protected override Dictionary<DiagnosticEventParameterId, Type> ParameterFactories
        {
            get { return map; }
        }
    }
}
