/*
 * Supplies a single factory type for diagnostic events. The Count id maps to
 * EventCountDeviceParameter.Factory, and no other id has an entry in this table.
 */
using PRIRORA.DanteStageBox;
using PRIRORA.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Control;
using System;
using System.Collections.Generic;

namespace DanteStageBox.Driver
{
    internal sealed class DiagnosticEventParameterFactoryLookup : ParameterFactoryLookup<DiagnosticEventParameterId>
    {
        private static readonly Dictionary<DiagnosticEventParameterId, Type> factories = new Dictionary<DiagnosticEventParameterId, Type>()
        {
            {DiagnosticEventParameterId.Count, typeof(EventCountDeviceParameter.Factory) }
        };

        protected override Dictionary<DiagnosticEventParameterId, Type> ParameterFactories => factories;
    }
}
