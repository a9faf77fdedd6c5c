/*
 * Maps DiagnosticEventParameterId to factory types. EventCount is the only entry, and it is built
 * by the nested Factory type of EventCountDeviceParameter rather than by a standalone factory
 * class.
 */
using PRIRORA.IODevice.Control;
using PRIRORA.SB_16_12;
using PRIRORA.TempestDante.IODevice.Control;
using System;
using System.Collections.Generic;

namespace SB_16_12.Driver
{
    internal sealed class FormQueue : ParameterFactoryLookup<DiagnosticEventParameterId>
    {
        public FormQueue()
        {
        }

        protected override Dictionary<DiagnosticEventParameterId, Type> ParameterFactories => parameterFactories;

        private static readonly Dictionary<DiagnosticEventParameterId, Type> parameterFactories =
            new Dictionary<DiagnosticEventParameterId, Type>
            {
                { DiagnosticEventParameterId.EventCount, typeof(EventCountDeviceParameter.Factory) },
            };
    }
}
