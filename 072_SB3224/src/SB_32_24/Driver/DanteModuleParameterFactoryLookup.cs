/*
 * Pairs Dante module parameter IDs with the factory types that build them, and only the switch ID
 * has an entry.
 */
using System;
using System.Collections.Generic;
using PRIRORA.IODevice.Control;
using PRIRORA.SB_32_24;
using PRIRORA.TempestDante.IODevice.Construction;

namespace SB_32_24.Driver
{
    /// <summary>
    /// Device parameter factory lookup, used to map parameter IDs to glue objects.
    /// </summary>
    class DanteModuleParameterFactoryLookup : ParameterFactoryLookup<DanteModuleParameterId>
    {
        /// <summary>
        /// One table is shared by every instance, and a repeated key would make the initializer's
        /// Add call throw when the type first initializes.
        /// </summary>
        static readonly Dictionary<DanteModuleParameterId, Type> parameterFactories =
            new Dictionary<DanteModuleParameterId, Type>()
            {
                {DanteModuleParameterId.Switch, typeof(SwitchParameterFactory)}
            };
        protected override Dictionary<DanteModuleParameterId, Type> ParameterFactories
        {
            get { return parameterFactories; }
        }
    }
}
