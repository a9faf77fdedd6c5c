/*
 * Factory table for diagnostic event parameters. Its single FIRST_TIME entry is built by
 * EventCountDeviceParameter.Factory, and the base lookup reads it through ParameterFactories.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using PRIRORA.SB_32_24;
using PRIRORA.TempestDante.IODevice.Control;

namespace SB_32_24.Driver
{
    [UsedImplicitly]
    sealed class MenuInfo : ParameterFactoryLookup< DiagnosticEventParameterId >
    {
        static readonly Dictionary< DiagnosticEventParameterId, System.Type > factories =
        new Dictionary< DiagnosticEventParameterId, System.Type > {
            { DiagnosticEventParameterId.FIRST_TIME,       typeof( EventCountDeviceParameter.Factory ) },
        };

        protected override Dictionary< DiagnosticEventParameterId, System.Type > ParameterFactories => factories;
    }
}
