/*
 * Factory lookup for Dante module parameters with a single entry: MuteEnabled is built by
 * SwitchParameterFactory. Any other DanteModuleParameterId gets no factory from this static table,
 * which every instance shares.
 */
using PRIRORA.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Construction;
using System;
using System.Collections.Generic;
using PRIRORA.SB_32_24;

namespace SB_32_24.Driver
{
    internal class SymbolLoader : ParameterFactoryLookup<DanteModuleParameterId>
    {
        protected override Dictionary<DanteModuleParameterId, Type> ParameterFactories { get { return currentKeywords; } }
        public SymbolLoader() { }
        private static readonly Dictionary<DanteModuleParameterId, Type> currentKeywords = new Dictionary<DanteModuleParameterId, Type>()
        {
            [DanteModuleParameterId.MuteEnabled] = typeof(SwitchParameterFactory),
        };
    }
}
