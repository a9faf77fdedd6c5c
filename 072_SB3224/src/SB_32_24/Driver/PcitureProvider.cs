/*
 * Factory table for Dante module parameters. Its only entry, FAULTSENSE, is a switch built by
 * SwitchParameterFactory and read by the base lookup through ParameterFactories.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using PRIRORA.SB_32_24;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;

namespace SB_32_24.Driver
{
    [UsedImplicitly]
    class PcitureProvider : ParameterFactoryLookup< DanteModuleParameterId >
    {
        static readonly Dictionary< DanteModuleParameterId, System.Type > factories =
        new Dictionary< DanteModuleParameterId, System.Type > {
            { DanteModuleParameterId.FAULTSENSE, typeof( SwitchParameterFactory ) },
        };

        protected override Dictionary< DanteModuleParameterId, System.Type > ParameterFactories => factories;
    }
}
